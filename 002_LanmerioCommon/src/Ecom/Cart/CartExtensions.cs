/*
 * Subscribes an action to the cart's ItemCountChanged event and returns a disposable. The
 * disposable carries a callback that removes the same handler from that event.
 */
using System;
using Lanmerio.Common.Ecom.Cart;
using EBind;

namespace Lanmerio.Common.Ecom.Cart
{
    internal static class CartExtensions
    {
        public static IDisposable SubscribeCountChanged(this Cart cart, Action<ProductOffer> offer)
        {
            var disposable = new DisposableDelegate<Action<ProductOffer>>(offer, h => cart.ItemCountChanged -= h);
            cart.ItemCountChanged += disposable;
            return disposable;
        }
    }
}
