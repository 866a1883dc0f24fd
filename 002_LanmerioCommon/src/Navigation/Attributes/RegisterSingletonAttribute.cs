using System;

namespace Lanmerio.Common.Navigation.Attributes
{
    /// <summary>
    /// Marks a class that the container keeps as one instance (under the given service types).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegisterSingletonAttribute : Attribute
    {
        public RegisterSingletonAttribute(params Type[] serviceTypes)
        {
            ServiceTypes = serviceTypes;
        }

        public Type[] ServiceTypes { get; }
    }
}
