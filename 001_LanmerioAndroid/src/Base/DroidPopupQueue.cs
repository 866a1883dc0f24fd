/*
 * Shows queued dialog fragments one at a time for the owning fragment. Items carry a dialog type
 * and an optional argument; OnPopupRequested creates the dialog with a random tag and observes its
 * lifecycle, so its destruction clears IsShowing and raises the queue again. CanShow holds dialogs
 * back while paused, while the manager is missing, saved or destroyed, or while a universal link
 * is navigating. The owner calls OnCreate with its manager, disposes the result on destroy, and
 * forwards OnResume and OnPause.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using AndroidX.Fragment.App;
using Lanmerio.Android.Common;
using Lanmerio.Android.Extensions;
using AndroidX.Lifecycle;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.UniversalLinks;
using DryIoc;

namespace Lanmerio.Android.Base
{
	public class PopupQueueItem
	{
		public PopupQueueItem(Type type, object parameter)
		{
			ScreenType = type;
			Parameter = parameter;
		}

		public Type ScreenType { get; }

		public object Parameter { get; }

		/// <summary>
		/// Equality uses ScreenType only, so items of the same type with different parameters are
		/// equal.
		/// </summary>
		public static bool operator ==(PopupQueueItem a, PopupQueueItem b)
		{
			return a.ScreenType == b.ScreenType;
		}

		public static bool operator !=(PopupQueueItem a, PopupQueueItem b)
		{
			return a.ScreenType != b.ScreenType;
		}

		public override bool Equals(object obj)
		{
			return obj is PopupQueueItem b && EqualityComparer<Type>.Default.Equals(ScreenType, b.ScreenType);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(ScreenType);
		}
	}
	
	public class DroidPopupQueue : AbstractPopupQueue<PopupQueueItem>, IDisposable
	{
		public DroidPopupQueue(IUniversalLinksService universalLinksService)
		{
			_universalLinksService = universalLinksService;
		}

		private FragmentManager _fragmentManager;
		private string _lastTag;
		private bool _isVisible;
		private readonly IUniversalLinksService _universalLinksService;

		protected override bool CanShow => _isVisible
			&& _fragmentManager is { IsStateSaved: false, IsDestroyed: false }
			&& !_universalLinksService.IsNavigating;

		public IDisposable OnCreate(FragmentManager manager)
		{
			_fragmentManager = manager;
			// After recreation, a dialog that is still open is found by its tag and observed
			// again, so closing it advances the queue; if it is gone, the tag is dropped.
			if (!string.IsNullOrWhiteSpace(_lastTag)) {
				var fragment = manager.FindFragmentByTag(_lastTag);
				if (fragment != null)
					AttachObserver(fragment);
				else
					_lastTag = null;
			}

			return Disposable.Create(OnDestroy);
		}

		private void OnDestroy()
		{
			_fragmentManager = null;
		}

		public void OnResume()
		{
			_isVisible = true;
			RaiseQueue();
		}

		public void OnPause()
		{
			_isVisible = false;
		}

		public void Show<T>(object arg = null) where T : DialogFragment
		{
			Enqueue(new PopupQueueItem(typeof(T), arg));
		}
		
		public void RemoveFromQueue<T>() where T : DialogFragment
		{
			// The null parameter does not matter, since matching is by type alone.
			var t = new PopupQueueItem(typeof(T), null);
			if(Contains(t))
				RemoveFromQueue(t);
		}

		protected override void OnPopupRequested(PopupQueueItem item)
		{
			var tag = Guid.NewGuid().ToString("N");
			var fragment = (DialogFragment) _fragmentManager.FragmentFactory.Instantiate(item.ScreenType);
			var arg = item.Parameter;
			if (arg != null) {
				// A Bundle is used as is; any other value goes through ToNavBundle.
				fragment.Arguments = arg is global::Android.OS.Bundle b
					? b
					: arg.ToNavBundle();
			}

			_lastTag = tag;
			AttachObserver(fragment);
			fragment.Show(_fragmentManager, tag);
		}

		public void Dispose()
		{
			// Unlike the OnCreate disposable, this also forgets the tag of the shown dialog.
			_lastTag = null;
			_fragmentManager = null;
		}

		private void AttachObserver(ILifecycleOwner owner)
		{
			IsShowing = true;
			owner.Lifecycle.AddObserver(new LifecycleCallback(() =>
				{
					IsShowing = false;
					RaiseQueue();
				},
				Lifecycle.Event.OnDestroy));
		}

		public static DroidPopupQueue CreateFor(Fragment fragment)
		{
			return fragment.Retain("DroidPopupQueue",
				() => Lanmerio.Common.DependencyInjection.DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<DroidPopupQueue>(),
				q =>
				{
					q.Dispose();
				});
		}
	}
}
