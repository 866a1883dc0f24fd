/*
 * Turns shop and customer events into named operations for the marketing platform. Each public
 * method builds an anonymous or DTO body. Execute serializes that body with Newtonsoft.Json and
 * passes it to IMindboxPlatformSdk.ExecuteAsyncOperation without waiting for a result. A
 * preferences entry shared by LoginIfNotLogged and RegisterClientAsync records the last account
 * sent, so authorization is not repeated for the same account. Every Task-returning method
 * finishes synchronously and returns Task.CompletedTask.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanmerio.Common.Common;
using Lanmerio.Common.Ecom;
using Lanmerio.Common.Ecom.DTO;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Newtonsoft.Json;
using EcomProduct = Lanmerio.Common.Ecom.ProducModels.Product;

namespace Lanmerio.Common.Analytics.MindboxSdk;

/// <summary>
/// Builds the operation bodies and hands them to the platform SDK, which sends them on its own.
/// Customers are identified by their client account id.
/// </summary>
public class MindboxSdkAnalytics : IMindboxSdkAnalytics
{
    /// <summary>
    /// Preferences key that holds the client account id last sent by AuthorizeCustomer or
    /// RegisterCustomer; LoginIfNotLogged compares the profile's id against it.
    /// </summary>
    private const string LoggedCustomerKey = "MindboxLoggedCustomer";

    private readonly IMindboxPlatformSdk _platformSdk;
    private readonly IDeviceService _deviceService;
    private readonly IEcomContext _ecomContext;

    public MindboxSdkAnalytics(IMindboxPlatformSdk platformSdk, IDeviceService deviceService, IEcomContext ecomContext)
    {
        _platformSdk = platformSdk;
        _deviceService = deviceService;
        _ecomContext = ecomContext;
    }

    public void Init()
    {
        _platformSdk.Init(_deviceService.Udid);
    }

    public void ViewProduct(EcomProduct product)
    {
        // A product without GimaId is sent with an empty external id rather than null.
        Execute("Mobile.ViewProduct", new { viewProduct = new { product = new ProductDto { Ids = new ProductIdsDto { LanmerioExternalSystem = product.GimaId ?? string.Empty } } } });
    }

    public void ViewCategory(long categoryId)
    {
        // The numeric category id goes out as a string in the external-system id.
        Execute("Mobile.ViewCategory", new { viewProductCategory = new { productCategory = new { ids = new { lanmerioExternalSystem = categoryId.ToString() } } } });
    }

    /// <summary>
    /// Authorizes the customer once per account: the last authorized account id is remembered.
    /// </summary>
    public void LoginIfNotLogged(ProfileModel profile)
    {
        // Returns early when there is no profile or account id, or when the stored id matches. For
        // example, stored "42" with profile "42" sends nothing, while profile "43" authorizes and
        // overwrites the stored value.
        if (profile?.ClientAccountId == null
            || PreferencesEx.Get<string>(LoggedCustomerKey) == profile.ClientAccountId)
        {
            return;
        }

        Execute("Mobile.AuthorizeCustomer", new { customer = Customer(profile) });
        // Stored right after the operation is handed to the SDK, so a later call for the same
        // account is skipped.
        PreferencesEx.Set(LoggedCustomerKey, profile.ClientAccountId);
    }

    public Task RegisterClientAsync(IUserContext userContext, bool wantToReceiveSuggestions)
    {
        // userContext is dereferenced without a check; a null Profile skips both the operation and
        // the stored id.
        var profile = userContext.Profile;
        if (profile != null)
        {
            Execute("Mobile.RegisterCustomer", new
            {
                customer = Customer(profile),
                subscriptions = new[] { new { isSubscribed = wantToReceiveSuggestions } }
            });
            // Recording the registered account keeps LoginIfNotLogged from also sending
            // AuthorizeCustomer for it.
            PreferencesEx.Set(LoggedCustomerKey, profile.ClientAccountId);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Sends the profile with one subscription entry per available channel, subscribed when the
    /// profile holds a subscription of that channel.
    /// </summary>
    public Task CustomerEditProfileAsync(ProfileModel profile, IEnumerable<SubscriptionCommunicationModel> availableSubscriptions)
    {
        if (profile != null)
        {
            // Builds one entry per available channel, matched by Title. With channels "SMS" and
            // "Email" and a profile subscribed only to "SMS", the result is SMS true and Email
            // false. A null Subscribes makes every entry false, and a null channel list gives no
            // entries.
            var subscriptions = (availableSubscriptions ?? Enumerable.Empty<SubscriptionCommunicationModel>())
                .Select(channel => new
                {
                    pointOfContact = channel.Title,
                    isSubscribed = profile.Subscribes?.Any(x => x.CommunicationType?.Title == channel.Title) == true
                })
                .ToList();

            Execute("Mobile.EditCustomer", new { customer = Customer(profile), subscriptions });
        }

        return Task.CompletedTask;
    }

    public Task EditCustomerShop(IUserContext userContext)
    {
        var profile = userContext.Profile;
        // Sends nothing unless both a profile and an active store exist. The store id goes out as
        // the area's external id.
        if (profile != null && _ecomContext.ActiveStore != null)
        {
            Execute("Mobile.EditCustomerShop", new
            {
                customer = new { ids = new { lanmerioExternalSystem = profile.ClientAccountId } },
                area = new AreaDto { Ids = new AreaIdsDto { ExternalId = _ecomContext.ActiveStore.Id.ToString() } }
            });
        }

        return Task.CompletedTask;
    }

    public Task CreateOrder(IUserContext userContext, CheckoutCommitDto commitData, CheckoutDto checkoutData)
    {
        var receive = commitData?.Receive;
        // Here the customer is identified by the session id as authentication ticket, not by
        // account id. A missing receive part leaves the order id as an empty string and the
        // delivery type as 0. The delivery date falls back to the pickup date, and a missing store
        // gives an empty area id.
        var order = new OrderMindboxDto
        {
            Customer = new CustomerDto { AuthenticationTicket = userContext.SessionId },
            Order = new OrderDto
            {
                Ids = new OrderIdsDto { LanmerioDeliveryOrderId = receive?.Id.ToString() ?? string.Empty },
                Area = new AreaDto { Ids = new AreaIdsDto { ExternalId = _ecomContext.ActiveStore?.Id.ToString() ?? string.Empty } },
                CustomFields = new CustomFieldsDto
                {
                    LanmerioDeliveryAddress = receive?.DeliveryAddress?.AddressString,
                    LanmerioDeliveryDate = receive?.DeliveryDate ?? receive?.PickupDate,
                    LanmerioDeliveryType = receive?.MethodId ?? 0
                },
                Lines = new List<LineDto>(),
                Email = commitData?.Recipient?.Email,
                MobilePhone = commitData?.Recipient?.Phone
            }
        };

        Execute("Mobile.CreateOrder", order);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Shared customer shape for the authorize, register and edit operations; every caller checks
    /// profile for null first.
    /// </summary>
    private static object Customer(ProfileModel profile) => new
    {
        ids = new { lanmerioExternalSystem = profile.ClientAccountId },
        firstName = profile.FirstName,
        lastName = profile.LastName,
        email = profile.Email,
        mobilePhone = profile.Phone
    };

    private void Execute(string operation, object body)
    {
        // Uses default serializer settings, so anonymous-type property names go out exactly as
        // written, and the DTO types control their own names.
        _platformSdk.ExecuteAsyncOperation(operation, JsonConvert.SerializeObject(body));
    }
}
