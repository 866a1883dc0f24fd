/*
 * Looks up views by resource id in a view, an activity or a caching view holder, and throws
 * instead of returning null. A missing id gives NotFoundException and a view of the wrong type
 * gives InvalidCastException. Each exception's message names the id, its resource entry name and
 * the searching type. The exception is written to the console before it is thrown, so the failure
 * shows in output even if a caller catches it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Views;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using DryIoc.ImTools;

namespace Lanmerio.Android.Extensions {

    public static class RequireViewExtensions {

        /// <summary>
        /// NotNull tells nullable analysis that callers never receive null.
        /// </summary>
        [return: NotNull]
        public static T RequireView<T>(this View parent, int id) where T : View {
            var view = parent.FindViewById(id);
            if (view == null)
                throw CreateAndOutputNotFoundException(id, parent.Resources?.GetResourceEntryName(id), 
                    parent.GetType().Name);
                
            // The pattern both checks the type and binds the cast result.
            if (view is not T result) 
                throw CreateAndOutputCastException(id, parent.Resources?.GetResourceEntryName(id),
                    parent.GetType().Name, typeof(T), view.GetType());

            return result;
        }

        /// <summary>
        /// With T fixed to View, only a missing view can make this throw.
        /// </summary>
        [return: NotNull]
        public static View RequireView(this View parent, int id) => parent.RequireView<View>(id);

        [return: NotNull]
        public static T RequireView<T>(this Activity parent, int id) where T : View {
            var view = parent.FindViewById(id);
            if (view == null)
                throw CreateAndOutputNotFoundException(id, parent.Resources?.GetResourceEntryName(id),
                    parent.GetType().Name);

            if (view is not T result)
                throw CreateAndOutputCastException(id, parent.Resources?.GetResourceEntryName(id),
                    parent.GetType().Name, typeof(T), view.GetType());

            return result;
        }

        /// <summary>
        /// Searches the holder's cached views, and resolves the resource name through ItemView's
        /// resources.
        /// </summary>
        [return: NotNull]
        public static T RequireCachedView<T>(this CachingViewHolder parent, int id) where T : View {
            var view = parent.FindCachedView(id);
            if (view == null)
                throw CreateAndOutputNotFoundException(id, parent.ItemView.Resources?.GetResourceEntryName(id),
                    parent.GetType().Name);

            if (view is not T result)
                throw CreateAndOutputCastException(id, parent.ItemView.Resources?.GetResourceEntryName(id),
                    parent.GetType().Name, typeof(T), view.GetType());

            return result;
        }

        private static NotFoundException CreateAndOutputNotFoundException(int id, string name, string parentName) {
            // Do runs Console.WriteLine on the exception and returns the same exception so the
            // caller can throw it.
            return new NotFoundException(GetMessage(id, name, parentName)).Do(Console.WriteLine);
        }

        private static InvalidCastException CreateAndOutputCastException(int id, string name, string parentName,
            Type expectedType, Type actualType) {
            return new InvalidCastException(GetMessage(id, name, parentName)
                + $", expected type {expectedType}, actual type {actualType}")
                .Do(Console.WriteLine);
        }

        private static string GetMessage(int id, string name, string parentName) {
            // For id 42 with Resources null inside a LinearLayout, this gives "View with resource
            // id 42, name unknown, not found in LinearLayout".
            return $"View with resource id {id}, name {name ?? "unknown"}, not found in {parentName}";
        }
    }
}
