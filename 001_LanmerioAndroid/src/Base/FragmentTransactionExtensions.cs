using Android.OS;
using AndroidX.Fragment.App;
using Java.Lang;
using System;
using DryIoc;
using Lanmerio.Common.DependencyInjection;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// Расширения для удобного создания фрагментов и транзакций фрагментов
    /// </summary>
    internal static class FragmentTransactionExtensions
    {
        /// <summary>
        /// Эквивалентно <see cref="FragmentTransaction.Add(int, Fragment)"/> но позволяет указать тип фрагмента и не требует самостоятельно его создавать 
        /// </summary>
        public static FragmentTransaction Add<T>(this FragmentTransaction transaction, Fragment parentFragment, Bundle args = null, int? requestCode = null, int? containerViewId = null, int? popEnterResId = null) where T : Fragment
        {
            // The animation plays when this fragment comes back into view on a back press.
            if (popEnterResId.HasValue)
            {
                transaction.SetCustomAnimations(0, 0, popEnterResId.Value, 0);
            }

            // When no containerViewId is given, the parent fragment's own Id is used as the
            // container.
            return transaction.Add(containerViewId ?? parentFragment.Id, CreateFragment<T>(parentFragment, args, requestCode));
        }
        
        /// <summary>
        /// Эквивалентно <see cref="FragmentTransaction.Replace(int, Fragment)"/> но позволяет указать тип фрагмента и не требует самостоятельно его создавать 
        /// </summary>
        public static FragmentTransaction Replace<T>(this FragmentTransaction transaction, Fragment parentFragment, Bundle args = null, int? requestCode = null, int? containerViewId = null) where T : Fragment
        {
            return transaction.Replace(containerViewId ?? parentFragment.Id, CreateFragment<T>(parentFragment, args, requestCode));
        }

        private static Fragment CreateFragment<T>(Fragment parentFragment, Bundle args, int? requestCode) where T : Fragment
        {
            // The fragment is built through the FragmentFactory by its Java class name, so the
            // same path serves creation and restore after process death.
            var fragment = parentFragment.ParentFragmentManager.FragmentFactory.Instantiate(parentFragment.Context.ClassLoader, Class.FromType(typeof(T)).Name);
            
            // When args is null the fragment's Arguments are left untouched, so whatever the
            // factory set is kept.
            if (args != null)
            {
                fragment.Arguments = args;
            }
            
            // A target fragment is set only when a request code is supplied; ReturnResult depends
            // on this link.
            if (requestCode.HasValue)
            {
                fragment.SetTargetFragment(parentFragment, requestCode.Value);
            }

            return fragment;
        }
        
        /// <summary>
        /// Эквивалентно <see cref="FragmentTransaction.Replace(int, Fragment)"/> но позволяет указать тип фрагмента и не требует самостоятельно его создавать 
        /// </summary>
        public static FragmentTransaction Replace<T>(this FragmentManager manager, int containerViewId, Bundle args = null) where T : Fragment
        {
            var transaction = manager.BeginTransaction();
            
            var javaClass = Class.FromType(typeof(T));
            // Unlike CreateFragment, this overload uses the Java class's own ClassLoader because
            // there is no parent fragment Context here.
            var fragment = manager.FragmentFactory.Instantiate(javaClass.ClassLoader, javaClass.Name);

            if (args != null)
            {
                fragment.Arguments = args;
            }
            
            return transaction.Replace(containerViewId, fragment);
        }
    }
}
