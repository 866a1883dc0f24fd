using System.Linq;
using System.Reflection;
using Lanmerio.Common.Base;
using Lanmerio.Common.Navigation.Attributes;
using DryIoc;

namespace Lanmerio.Common.DependencyInjection
{
    /// <summary>
    /// Registers the view models of the screens and of their elements, which the platform views get
    /// from the container through Func factories. A new instance is made each time, except for the
    /// view models marked [RegisterSingleton].
    /// </summary>
    public static class ViewModelRegistry
    {
        public static void Register(IRegistrator registrator)
        {
            var viewModelTypes = typeof(ViewModelRegistry).Assembly.GetTypes()
                .Where(type => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                               && (typeof(ScreenViewModel).IsAssignableFrom(type) || typeof(ElementViewModel).IsAssignableFrom(type)));

            foreach (var viewModelType in viewModelTypes)
            {
                var reuse = viewModelType.GetCustomAttribute<RegisterSingletonAttribute>() != null ? Reuse.Singleton : Reuse.Transient;
                registrator.Register(viewModelType, reuse);
            }
        }
    }
}
