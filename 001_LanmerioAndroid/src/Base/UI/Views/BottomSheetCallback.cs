/*
 * Turns the Material bottom sheet's callbacks into Rx streams: each offset reported to OnSlide
 * goes to Slide, and each state passed to OnStateChanged goes to State. The subjects are hot, so
 * subscribers only see events raised after they subscribe.
 */
using System;
using Google.Android.Material.BottomSheet;
using System.Reactive.Subjects;
using Android.Runtime;
using Android.Views;
using View = Android.Views.View;

namespace Lanmerio.Android.Base.UI.Views;

public class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
{
    private readonly Subject<float> _slideSubject = new();
    private readonly Subject<int> _stateSubject = new();
    public IObservable<float> Slide => _slideSubject;
    public IObservable<int> State => _stateSubject;
    

	public BottomSheetCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
	{
	}

    public BottomSheetCallback()
    {
    }

    /// <summary>
    /// The float here is the slide offset, forwarded unchanged to Slide.
    /// </summary>
    public override void OnSlide(View bottomSheet, float newState)
    {
        _slideSubject.OnNext(newState);
    }

    public override void OnStateChanged(View view, [GeneratedEnum] int state)
    {
        _stateSubject.OnNext(state);
    }
}
