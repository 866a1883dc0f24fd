/*
 * Host that a fragment can ask to post a repeated-open event.
 */
namespace Lanmerio.Android.Base;

internal interface IFragmentContainer
{
    void PostRepeatedOpenEvent();
}
