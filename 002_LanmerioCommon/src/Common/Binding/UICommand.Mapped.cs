using System;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Common.Binding
{
	/// <summary>
	/// A command triggered with a <typeparamref name="TIn"/> that hands its subscribers the
	/// <typeparamref name="TOut"/> the mapping makes of it (e.g. a parameter pushed to the data broker).
	/// </summary>
	public class UICommand<TOut, TIn> : IObservable<TOut>
	{
		private readonly Func<TIn, TOut> _map;
		private readonly Subject<TOut> _subject = new Subject<TOut>();

		public UICommand(Func<TIn, TOut> map)
		{
			_map = map;
		}

		public void Trigger(TIn value)
		{
			_subject.OnNext(_map(value));
		}

		public IDisposable Subscribe(IObserver<TOut> observer)
		{
			return _subject.Subscribe(observer);
		}
	}
}
