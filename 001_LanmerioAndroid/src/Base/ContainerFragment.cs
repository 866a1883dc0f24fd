/*
 * Base for fragments that host their own child back stack; PostRepeatedOpenEvent pops every child
 * entry, returning to the root.
 */
using Android.App;

namespace Lanmerio.Android.Base
{
    internal abstract class ContainerFragment : BaseFragment, IFragmentContainer
    {
        public void PostRepeatedOpenEvent() =>
            ChildFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);
    }
}
