// Stand-in for the Mindbox Android SDK (cloud.mindbox.mobile_sdk), a marketing and push service: it takes
// its configuration and accepts operations and push clicks; nothing is sent.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Cloud.Mindbox.Mobile_sdk.Pushes;

namespace Cloud.Mindbox.Mobile_sdk
{
    [Register("cloud/mindbox/mobile_sdk/Mindbox")]
    public sealed class Mindbox : Java.Lang.Object
    {
        private Mindbox()
        {
        }

        public static Mindbox Instance { get; } = new Mindbox();

        public MindboxConfiguration Configuration { get; private set; }

        public Logger.Level LogLevel { get; private set; }

        public void SetLogLevel(Logger.Level level) => LogLevel = level;

        public void Init(Context context, MindboxConfiguration configuration, IList<IMindboxPushService> pushServices) => Configuration = configuration;

        /// <summary>
        /// This does nothing, whereas the SDK queues the operation and sends it to its server.
        /// </summary>
        public void ExecuteAsyncOperation(Context context, string operationSystemName, string operationBodyJson)
        {
        }

        /// <summary>
        /// This does nothing, whereas the SDK reports the push click.
        /// </summary>
        public void OnPushClicked(Context context, string uniqKey, string buttonUniqKey = null)
        {
        }
    }

    /// <summary>The SDK's logger settings: its log levels.</summary>
    public static class Logger
    {
        [Register("cloud/mindbox/mobile_sdk/logger/Level")]
        public sealed class Level : Java.Lang.Object
        {
            public static readonly Level Verbose = new Level();
            public static readonly Level Debug = new Level();
            public static readonly Level Info = new Level();
            public static readonly Level Warn = new Level();
            public static readonly Level Error = new Level();
            public static readonly Level None = new Level();

            private Level()
            {
            }
        }
    }

    [Register("cloud/mindbox/mobile_sdk/MindboxConfiguration")]
    public class MindboxConfiguration : Java.Lang.Object
    {
        public MindboxConfiguration(Builder builder)
        {
            Domain = builder.Domain;
            EndpointId = builder.EndpointId;
            ShouldCreateCustomer = builder.CreateCustomer;
            SubscribeCustomerIfCreated = builder.SubscribeIfCreated;
        }

        public string Domain { get; }

        public string EndpointId { get; }

        public bool ShouldCreateCustomer { get; }

        public bool SubscribeCustomerIfCreated { get; }

        [Register("cloud/mindbox/mobile_sdk/MindboxConfiguration$Builder")]
        public class Builder : Java.Lang.Object
        {
            public Builder(Context context, string domain, string endpointId)
            {
                Domain = domain;
                EndpointId = endpointId;
            }

            internal string Domain { get; }

            internal string EndpointId { get; }

            internal bool CreateCustomer { get; private set; } = true;

            internal bool SubscribeIfCreated { get; private set; }

            public Builder ShouldCreateCustomer(bool shouldCreateCustomer)
            {
                CreateCustomer = shouldCreateCustomer;
                return this;
            }

            public Builder SubscribeCustomerIfCreated(bool subscribe)
            {
                SubscribeIfCreated = subscribe;
                return this;
            }

            public MindboxConfiguration Build() => new MindboxConfiguration(this);
        }
    }
}

namespace Cloud.Mindbox.Mobile_sdk.Pushes
{
    [Register("cloud/mindbox/mobile_sdk/pushes/MindboxPushService")]
    public interface IMindboxPushService : IJavaObject
    {
    }
}
