using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Com.Journeyapps.Barcodescanner;

namespace Lanmerio.Android.Common.Scanner;

/// <summary>
/// The camera scanner of the app's scanner screens: decodes continuously between Start and Stop,
/// draws the scan area (the focus frame) over the preview, and switches the torch.
/// </summary>
public class LanmerioBarcodeView : BarcodeView
{
    public LanmerioBarcodeView(Context context) : base(context)
    {
        Init(context);
    }

    public LanmerioBarcodeView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Init(context);
    }

    public LanmerioBarcodeView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        Init(context);
    }

    protected LanmerioBarcodeView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// The frame drawn around the scan area.
    /// </summary>
    public ScannerViewFinder ViewFinder { get; private set; }

    public bool TorchEnabled { get; private set; }

    private void Init(Context context)
    {
        ViewFinder = new ScannerViewFinder(context);
        AddView(ViewFinder, new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
    }

    /// <summary>
    /// Decodes every barcode that comes into view and hands it to the callback, until Stop.
    /// </summary>
    public void Start(IBarcodeCallback callback)
    {
        DecodeContinuous(callback);
    }

    public void Stop()
    {
        StopDecoding();
    }

    /// <summary>
    /// The part of the preview that is scanned, in this view's coordinates.
    /// </summary>
    public void SetRect(Rect rect)
    {
        ViewFinder.ScanArea = rect;
    }

    public void ToggleTorch()
    {
        TorchEnabled = !TorchEnabled;
        SetTorch(TorchEnabled);
    }
}
