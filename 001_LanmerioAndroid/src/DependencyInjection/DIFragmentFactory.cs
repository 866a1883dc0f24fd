/*
 * Lets Android's fragment creation use the container: fragments registered under their Java class
 * name are resolved from it, and any other name falls back to the base factory.
 */
using AndroidX.Fragment.App;
using Lanmerio.Common.DependencyInjection;
using DryIoc;
using Java.Lang;

namespace Lanmerio.Android.DependencyInjection
{
    class DIFragmentFactory : FragmentFactory
    {
        public override Fragment Instantiate(ClassLoader classLoader, string className)
        {
            var fragment = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<Fragment>(className, IfUnresolved.ReturnDefault);

            fragment ??= base.Instantiate(classLoader, className);

            return fragment;
        }
    }
}
