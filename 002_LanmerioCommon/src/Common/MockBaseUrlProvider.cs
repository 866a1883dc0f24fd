/*
 * Maps each networking environment to a base URL, and every case here returns the same mock
 * backend address. Switching between Production, Dev, Test, DevOps or any Stage environment
 * therefore leaves the host unchanged; only the set of accepted environment values matters.
 */
using System;
using Lanmerio.Common.Networking;
using Environment = Lanmerio.Common.Networking.Environment;

namespace Lanmerio.Common.Common
{
    
    public class MockBaseUrlProvider : IEnvironmentBaseUrlProvider
    {
        public string BaseUrlForEnvironment(Environment env)
        {
            // Production, DevOps, Test, Dev and Stage_1 through Stage_15 all return the identical
            // mock base URL. An Environment member added later gets no URL until a case for it is
            // written here.
            switch (env)
            {
                case Environment.Production:
                    return "https://mock-api.example/mock";
                case Environment.DevOps:
                    return "https://mock-api.example/mock";                
                case Environment.Test:
                    return "https://mock-api.example/mock";
                case Environment.Dev:
                    return "https://mock-api.example/mock";
                case Environment.Stage_1:
                    return "https://mock-api.example/mock";
                case Environment.Stage_2:
                    return "https://mock-api.example/mock";
                case Environment.Stage_3:
                    return "https://mock-api.example/mock";
                case Environment.Stage_4:
                    return "https://mock-api.example/mock";
                case Environment.Stage_5:
                    return "https://mock-api.example/mock";
                case Environment.Stage_6:
                    return "https://mock-api.example/mock";
                case Environment.Stage_7:
                    return "https://mock-api.example/mock";
                case Environment.Stage_8:
                    return "https://mock-api.example/mock";
                case Environment.Stage_9:
                    return "https://mock-api.example/mock";

                case Environment.Stage_10:
                    return "https://mock-api.example/mock";
                case Environment.Stage_11:
                    return "https://mock-api.example/mock";
                case Environment.Stage_12:
                    return "https://mock-api.example/mock";
                case Environment.Stage_13:
                    return "https://mock-api.example/mock";
                case Environment.Stage_14:
                    return "https://mock-api.example/mock";
                case Environment.Stage_15:
                    return "https://mock-api.example/mock";
                // Any Environment value without a case, whether a new enum member or an
                // out-of-range integer cast to Environment, throws NotSupportedException rather
                // than falling back to the mock URL.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
