/*
 * Opens the product modifications popup for a product on the current AppCompat activity. The popup
 * is created through the injected FragmentFactory and receives the product as a bundled parameter.
 * When no AppCompat activity is current, nothing happens.
 */
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products.Modifications;
using Lanmerio.Common.Managers.Dialogs;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Dialogs
{
    public class ModificationsDialogService : IModificationsDialogService
    {
        private readonly FragmentFactory _fragmentFactory;

        public ModificationsDialogService(FragmentFactory fragmentFactory)
        {
            _fragmentFactory = fragmentFactory;
        }

        public void ShowModificationsPopup(Product product)
        {
            if (Platform.CurrentActivity is not AppCompatActivity { } activity)
            {
                return;
            }

            var fragment = _fragmentFactory.Instantiate<PopupProductModifications>();

            fragment.Arguments = new PopupModificationsViewModel.Parameter(product).ToNavBundle();

            // No result is returned, and the fragment is shown without a tag and without waiting
            // for the activity to be resumed.
            fragment.Show(activity.SupportFragmentManager, null);
        }
    }
}
