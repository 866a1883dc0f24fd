/*
 * Decides whether a product may be added, judged by the current receiving method from the ecom
 * context and the product's adult flag. When the product cannot be added, CanAdd opens the
 * matching store or address dialog itself and returns false. The adult-and-delivery check runs
 * before the check for an unselected receiving method, so a delivery user adding an adult product
 * is never sent down the second path.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;
using Lanmerio.Common.Ecom.Cart;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Managers.Dialogs;

namespace Lanmerio.Common.Ecom
{
    public class CheckProductUseCase
    {
        private readonly IEcomContext _ecomContext;
        private readonly ICurrentStoreSelectDialog _currentStoreSelectDialog;

        public CheckProductUseCase(IEcomContext ecomContext,
            ICurrentStoreSelectDialog currentStoreSelectDialog)
        {
            _ecomContext = ecomContext;
            _currentStoreSelectDialog = currentStoreSelectDialog;
        }

        /// <summary>
        /// Returns true only when neither blocking case applies. Both blocking paths return false
        /// even after the user answers, so the caller must retry the add once the receiving method
        /// changes. The offer is passed to the address dialog so it stays available after
        /// selection.
        /// </summary>
        public async Task<bool> CanAdd(Product product, ProductOffer? offer = null)
        {
            if (_ecomContext.ReceivingMethod.IsDelivery() && product.IsAdult)
            {
                // Asks whether to switch to pickup; the method returns false afterwards whatever
                // the answer.
                var result = await _currentStoreSelectDialog.ShowAskDeliveryTypeDialogAsync(ReceivingMethod.Pickup, true);

                switch (result)
                {
                    // Yes opens address selection for pickup rather than switching the method
                    // directly.
                    case AgreeState.Yes:
                        _currentStoreSelectDialog.ShowSelectAddressDialog(new AddressViewModel.Parameter(
                            ReceivingMethod.Pickup, AddressViewModel.NavigatedFrom.Unknown, offer: offer));
                        break;
                    case AgreeState.No:
                        _currentStoreSelectDialog.CloseDialogIfShown();
                        break;
                    // None is handled like No, and any other AgreeState value does nothing.
                    case AgreeState.None:
                        _currentStoreSelectDialog.CloseDialogIfShown();
                        break;
                }

                return false;
            }

            // Reached only for non-adult products or non-delivery methods.
            if (_ecomContext.ReceivingMethodNotSelected)
            {
                _currentStoreSelectDialog.ShowSelectAddressDialog(new AddressViewModel.Parameter(
                    ReceivingMethod.RegionDefault, AddressViewModel.NavigatedFrom.Unknown, offer: offer));

                return false;
            }

            return true;
        }
    }
}
