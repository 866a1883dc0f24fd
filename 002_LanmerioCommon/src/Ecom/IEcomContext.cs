/*
 * Shared e-commerce context holding the active store, receiving method, delivery address and
 * age-gate agreement. It implements INotifyPropertyChanged so views can bind to those values.
 * Initialize and the store calls report failure as a DomainError, and CanChange and SaveOnServer
 * both take a store and method pair.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Threading.Tasks;
using Lanmerio.Common.Addresses;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom.Address.DTO;
using Lanmerio.Common.Ecom.Address.Models;
using Lanmerio.Common.Ecom.AddressStoreSelection;
using Lanmerio.Common.Ecom.DTO;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Ecom
{
    public interface IEcomContext : INotifyPropertyChanged
    {
        Address.Models.Store ActiveStore { get; }
        bool Initialized { get; }
        bool ReceivingMethodNotSelected { get; }

        AgreeState AgeGateAgreement { get; set; }
        DeliveryAddress DeliveryAddress { get; set; }
        bool IsStoreSelectedManually { get; set; }

        Task<Result<Unit, DomainError>> Initialize();
        Task<Result<bool, DomainError>> CanChange(Address.Models.Store store, ReceivingMethod receivingMethod);
        Task<Result<SetShopResponse, DomainError>> SaveOnServer(Address.Models.Store store, ReceivingMethod receivingMethod);
        Task CleanDeinitialize();

        /// <summary>
        /// This is a Func&lt;Task&gt; event. Invoking the delegate directly returns only the last
        /// handler's Task, so the caller must walk the invocation list to await every handler.
        /// </summary>
        event Func<Task> AfterAddressSet;
        void UpdateDeliveryAddressWithNotify(DeliveryAddress address);
        Task RefreshCurrentStore();
        Task SyncReceiveMethodQueued(bool appSessionStarted = false);

        ReceivingMethod ReceivingMethod { get; set; }
    }
}
