using System.Collections.Generic;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Device;
using Lanmerio.Common.Ecom.ProducModels;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Platforms.Resources;
using Lanmerio.Common.Utils;

namespace Lanmerio.Common.Ecom.Products.ViewModels;

public class AvailableShopsPopupViewModel : ScreenViewModel
{
    /// <summary>
    /// The command has a default instance from construction, so binding to it never sees null.
    /// </summary>
    private UICommand closeCommand = new();

    public AvailableShopsPopupViewModel(Parameter parameter)
    {
        AvailableShops = parameter.AvailableShops;
    }

    public UICommand CloseCommand 
    { 
        get => closeCommand;
        private set
        {
            if (Equals(closeCommand, value))
            {
                return;
            }
            closeCommand = value;
            RaisePropertyChanged(nameof(CloseCommand));
        }
    }

    public List<AvailableShop> AvailableShops { get; }

    public string Title => "Список магазинов";

    /// <summary>
    /// AvailableShops has no setter or constructor here, so it keeps its default unless set some
    /// other way.
    /// </summary>
    public class Parameter
    {
        public List<AvailableShop> AvailableShops { get; }
    }
}
