// Stand-in for the DryIoc package (not served by the registry): names a registration in Validate's result.
using System;

namespace DryIoc
{
    public sealed class ServiceInfo
    {
        public ServiceInfo(Type serviceType, object serviceKey)
        {
            ServiceType = serviceType;
            ServiceKey = serviceKey;
        }

        public Type ServiceType { get; }

        /// <summary>Null for a default (not keyed) registration.</summary>
        public object ServiceKey { get; }

        public override string ToString() =>
            ServiceKey == null ? ServiceType.ToString() : $"{ServiceType} {{ServiceKey={ServiceKey}}}";
    }
}
