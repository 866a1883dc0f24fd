/*
 * Maps each networking Environment value to the base address of the ecom API, as the
 * IEnvironmentBaseUrlProvider implementation. Production, Test and Dev each have their own address
 * ending in an ecom path. DevOps and the fifteen numbered stage environments share one pattern
 * ending in a v1 path, differing only in the prefix. Each result is a fixed string literal with no
 * trailing slash, and nothing is read from configuration.
 */
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Ecom
{
    public class EcomBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        /// <summary>
        /// Pure lookup with no side effects, so calling it for the same environment again returns
        /// the same string.
        /// </summary>
        public string BaseUrlForEnvironment(Environment env)
        {
            switch (env)
            {
                case Environment.Production:
                    return "https://mobile.retail.example/ecom";
                case Environment.DevOps:
                    return "https://api-devops-1.feature.retail.example/v1";
                case Environment.Test:
                    return "https://test-mobile.delivery.retail.example/ecom";
                case Environment.Dev:
                    return "https://epromo.delivery.retail.example/ecom";
                // The stage prefix number matches the enum member's number, so Stage_4 gives the
                // stage-4 host. A new stage needs both an enum member and a case here.
                case Environment.Stage_1:
                    return "https://api-stage-1.feature.retail.example/v1";
                case Environment.Stage_2:
                    return "https://api-stage-2.feature.retail.example/v1";
                case Environment.Stage_3:
                    return "https://api-stage-3.feature.retail.example/v1";
                case Environment.Stage_4:
                    return "https://api-stage-4.feature.retail.example/v1";
                case Environment.Stage_5:
                    return "https://api-stage-5.feature.retail.example/v1";
                case Environment.Stage_6:
                    return "https://api-stage-6.feature.retail.example/v1";
                case Environment.Stage_7:
                    return "https://api-stage-7.feature.retail.example/v1";
                case Environment.Stage_8:
                    return "https://api-stage-8.feature.retail.example/v1";
                case Environment.Stage_9:
                    return "https://api-stage-9.feature.retail.example/v1";
                case Environment.Stage_10:
                    return "https://api-stage-10.feature.retail.example/v1";
                case Environment.Stage_11:
                    return "https://api-stage-11.feature.retail.example/v1";
                case Environment.Stage_12:
                    return "https://api-stage-12.feature.retail.example/v1";
                case Environment.Stage_13:
                    return "https://api-stage-13.feature.retail.example/v1";
                case Environment.Stage_14:
                    return "https://api-stage-14.feature.retail.example/v1";
                case Environment.Stage_15:
                    return "https://api-stage-15.feature.retail.example/v1";

                // Any Environment value without a case, including an integer cast to the enum
                // outside its defined members, throws NotSupportedException instead of returning a
                // default address.
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
