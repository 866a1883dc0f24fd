using Android.Text;
using Java.Lang;

namespace Lanmerio.Android.Common.UiUtils;

public class SearchSpaceInputFilter : Java.Lang.Object, IInputFilter
{
    #region Implemented interfaces

    /// <summary>
    /// Rejects an edit if the text it would produce starts with a space or has two spaces in a row.
    /// For example, typing a space after "shoe " gives "shoe  ", which is dropped.
    /// </summary>
    public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
    {
        var newContent = dest.ToString().Remove(dstart, dend - dstart).Insert(dstart, source.ToString().Substring(start, end - start));

        var isNeedToFilter = newContent.StartsWith(" ") || newContent.Contains("  ");

        // Returning the replaced text cancels the edit, and null keeps the source as typed.
        return isNeedToFilter ? dest.SubSequenceFormatted(dstart, dend) : null;
    }

    #endregion
}
