/*
 * Declares the customer, catalogue and order events sent to the marketing platform. The
 * Task-returning members let callers await them, although MindboxSdkAnalytics completes them
 * synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using EcomProduct = Lanmerio.Common.Ecom.ProducModels.Product;

namespace Lanmerio.Common.Analytics.MindboxSdk;

/// <summary>
/// Customer and shop events for the marketing platform.
/// </summary>
public interface IMindboxSdkAnalytics
{
    /// <summary>
    /// MindboxSdkAnalytics implements this by passing the device udid to the platform SDK's Init as
    /// previousDeviceUuid.
    /// </summary>
    void Init();
    void ViewProduct(EcomProduct product);
    void ViewCategory(long categoryId);
    void LoginIfNotLogged(ProfileModel profile);
    Task RegisterClientAsync(IUserContext userContext, bool wantToReceiveSuggestions);
    Task CustomerEditProfileAsync(ProfileModel profile, IEnumerable<SubscriptionCommunicationModel> availableSubscriptions);
    Task EditCustomerShop(IUserContext userContext);
    Task CreateOrder(IUserContext userContext, CheckoutCommitDto commitData, CheckoutDto checkoutData);
}
