using DryIoc;

namespace Lanmerio.Common.DependencyInjection
{
    /// <summary>
    /// The app's container, for the code that cannot get its dependencies through its constructor
    /// (static handlers, base classes, platform callbacks).
    /// </summary>
    public static class DI
    {
        public static IResolver ResolverBecauseConstructorInjectionIsNotPossible { get; private set; }

        public static void Setup(IContainer container)
        {
            ResolverBecauseConstructorInjectionIsNotPossible = container;
        }
    }
}
