/*
 * Lets a GridLayoutManager take each item's span width from a supplied function of its adapter
 * position, which is called on every GetSpanSize request.
 */
using AndroidX.RecyclerView.Widget;
using System;

namespace ViewSparsedRecycler;

public class DelegateSpanSizeLookup : GridLayoutManager.SpanSizeLookup
{
    #region Fields

    private readonly Func<int, int> _spanForPositionDelegate;

    #endregion

    #region Constructors

    public DelegateSpanSizeLookup(Func<int, int> spanForPosition)
    {
        _spanForPositionDelegate = spanForPosition;
    }

    #endregion

    #region Methods

    public override int GetSpanSize(int position) => _spanForPositionDelegate(position);

    #endregion
}
