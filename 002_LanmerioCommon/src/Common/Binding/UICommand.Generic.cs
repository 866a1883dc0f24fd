using System;
using System.Reactive.Subjects;

namespace Lanmerio.Common.Common.Binding
{
	/// <summary>
	/// A command of a view model: the view triggers it with a value (or with the value it was made
	/// with), the view model or the view subscribes to it.
	/// </summary>
	public class UICommand<T> : IObservable<T>
	{
		private readonly Subject<T> _subject = new Subject<T>();
		private readonly T _value;

		public UICommand()
		{
		}

		public UICommand(T value)
		{
			_value = value;
		}

		public void Trigger()
		{
			Trigger(_value);
		}

		public void Trigger(T value)
		{
			_subject.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return _subject.Subscribe(observer);
		}
	}
}
