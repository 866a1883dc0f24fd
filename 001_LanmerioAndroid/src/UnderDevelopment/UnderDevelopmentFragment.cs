/*
 * Fragment that only shows the under-development layout.
 */
using Lanmerio.Android.Base;

namespace Lanmerio.Android.UnderDevelopment
{
    internal class UnderDevelopmentFragment : BaseFragment
    {
        protected override int LayoutId => Resource.Layout.fragment_under_development;
    }
}
