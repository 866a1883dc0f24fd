/*
 * Declares the store-selection dialogs: an address picker, an asynchronous delivery-type question
 * and an age gate, both answered with AgreeState, plus a call to close any open dialog.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.AddressStoreSelection.ViewModels;

namespace Lanmerio.Common.Managers.Dialogs;

public interface ICurrentStoreSelectDialog
{
    void ShowSelectAddressDialog(AddressViewModel.Parameter parameter);

    Task<AgreeState> ShowAskDeliveryTypeDialogAsync(ReceivingMethod method, 
        bool selectedStoreHasOfflinePayment = true);

    Task<AgreeState> ShowAgeGateDialogAsync();

    void CloseDialogIfShown();
}
