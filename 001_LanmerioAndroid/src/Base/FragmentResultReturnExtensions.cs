using AndroidX.Fragment.App;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Расширения для возврата результата из фрагмента
    /// </summary>
    internal static class FragmentResultReturnExtensions
    {
        /// <summary>
        /// Вернуть результат из фрагмента
        /// </summary>
        public static void ReturnResult<T>(this Fragment fragment, T result)
        {
            // Any failure is swallowed, including a null or non-matching TargetFragment, so the
            // result is silently dropped when no receiver exists.
            try
            {
                ((IFragmentResultReceiver<T>) fragment.TargetFragment).OnResult(fragment.TargetRequestCode, result);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
