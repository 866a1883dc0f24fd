/*
 * Supplies, for each deployment environment, the base address a checkout payment flow is sent to
 * after a failed or a successful payment. The two providers implement IEnvironmentBaseUrlProvider
 * with a switch over Networking.Environment and hold no state. Any environment value without a
 * case ends in NotSupportedException rather than a fallback address.
 */
using Lanmerio.Common.Networking;

namespace Lanmerio.Common.Ecom;

/// <summary>
/// For failure addresses, production has its own host and Dev, Test and DevOps share one
/// pre-production host. Each Stage_n environment gets a host carrying its own number, so Stage_7
/// maps to the host named with stage-7. Every value here ends in a trailing slash.
/// </summary>
public class CheckoutPaymentFailureUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Networking.Environment env)
    {
        switch (env)
        {
            // Production is the only case that uses the production web host.
            case Networking.Environment.Production: return "https://www.retailer.example/unpaid-order/";
            // These three cases repeat the identical string, so changing one leaves the others as
            // they are.
            case Networking.Environment.DevOps: return "https://pprod-front.delivery.retailer.example/unpaid-order/";
            case Networking.Environment.Test: return "https://pprod-front.delivery.retailer.example/unpaid-order/";
            case Networking.Environment.Dev: return "https://pprod-front.delivery.retailer.example/unpaid-order/";

            // The stage cases all follow one pattern. A new Stage value needs its own case here
            // and in the success provider, or it will throw.
            case Networking.Environment.Stage_1: return "https://front-stage-1.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_2: return "https://front-stage-2.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_3: return "https://front-stage-3.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_4: return "https://front-stage-4.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_5: return "https://front-stage-5.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_6: return "https://front-stage-6.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_7: return "https://front-stage-7.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_8: return "https://front-stage-8.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_9: return "https://front-stage-9.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_10: return "https://front-stage-10.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_11: return "https://front-stage-11.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_12: return "https://front-stage-12.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_13: return "https://front-stage-13.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_14: return "https://front-stage-14.feature.studio.example/unpaid-order/";
            case Networking.Environment.Stage_15: return "https://front-stage-15.feature.studio.example/unpaid-order/";
        }
        // This is reached only when no case returned, and the exception carries no message naming
        // the environment.
        throw new NotSupportedException();
    }
}

/// <summary>
/// For success addresses, only production differs, and it points at an API host rather than the web
/// front. All fifteen stage environments share the pre-production address used by Dev, Test and
/// DevOps. None of these addresses ends in a slash, while every failure address does.
/// </summary>
public class CheckoutPaymentSuccessUrlProvider : IEnvironmentBaseUrlProvider
{
    public string BaseUrlForEnvironment(Networking.Environment env)
    {
        switch (env)
        {
            // Production uses the api host with the versioned checkout path; it is the only case
            // whose host differs.
            case Networking.Environment.Production: return "https://api.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.DevOps: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Test: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Dev: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";

            // Stage environments get no per-stage hosts here, even though their failure addresses
            // do.
            case Networking.Environment.Stage_1: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_2: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_3: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_4: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_5: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_6: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_7: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_8: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_9: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_10: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_11: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_12: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_13: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_14: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
            case Networking.Environment.Stage_15: return "https://pprod-front.delivery.retailer.example/v1/checkout/thanks";
        }
        // This is the same fallback as the failure provider: any unlisted environment throws
        // NotSupportedException.
        throw new NotSupportedException();
    }
}
