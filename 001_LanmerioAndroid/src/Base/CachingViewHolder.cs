using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Lanmerio.Android.Base;

public class CachingViewHolder : RecyclerView.ViewHolder
{
    /// <summary>
    /// Keyed by view id. Entries stay valid across rebinds because a holder keeps the same item
    /// view.
    /// </summary>
    private readonly Dictionary<int, View> _cachedSubViews = new Dictionary<int, View>();

    public CachingViewHolder(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public CachingViewHolder(View itemView) : base(itemView)
    {
    }

    /// <summary>
    /// Метод для получения связанной с ViewHolder'ом View по идентификатору. Так как метод поиска View по идентификатору FindViewById (и аналогичный ему для ViewHolder,
    /// FindCachedViewById) является достаточно дорогостоящими операциями, результаты этого метода кэшируются. Так как в методыы ViewHolder'ов должны передаваться конктретные типы View, метод является обобщенным.
    /// </summary>
    /// <typeparam name="TView">Тип View, который должен возвращаться</typeparam>
    /// <param name="viewId">Id View, которая должнабыть возвращена</param>
    /// <returns>Объект типа TView - либо ранее закэшированный, либо найденный</returns>
    public TView FindCachedView<TView>(int viewId) where TView : View
    {
        // если значение содержится в кэше, возвращем его
        if (_cachedSubViews.ContainsKey(viewId))
        {
            // The view is returned as first found. Requesting the same id with an incompatible
            // TView makes this cast throw.
            return (TView) _cachedSubViews[viewId];
        }

        // если содержимого в кэше нет - ищем его
        var view = ItemView.FindViewById<TView>(viewId);

        // если найдено - помещаем в кэш и возвращаем
        if (view != null)
        {
            // Misses are not cached, so an id absent from the item view is searched again on every
            // call and yields null.
            _cachedSubViews.Add(viewId, view);
        }

        return view;
    }

    /// <summary>
    /// Метод для получения связанной с ViewHolder'ом View по идентификатору. Так как метод поиска View по идентификатору FindViewById (и аналогичный ему для ViewHolder,
    /// FindCachedViewById) является достаточно дорогостоящими операциями, результаты этого метода кэшируются.
    /// </summary>
    /// <param name="viewId">Id View, которая должнабыть возвращена</param>
    /// <returns>Объект типа View - либо ранее закэшированный, либо найденный</returns>
    public View FindCachedView(int viewId)
    {
        return FindCachedView<View>(viewId);
    }
}
