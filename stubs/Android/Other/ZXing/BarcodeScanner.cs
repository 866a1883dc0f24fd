// Stand-in for ZXing's Android scanner (com.google.zxing.BarcodeFormat and the zxing-android-embedded
// library, com.journeyapps.barcodescanner): the barcode formats, the decoder factory, the scan result and
// callback, and the camera preview view that decodes. The camera is a device this host does not have: the
// view keeps its decoder and callback and decodes while started, but no frame ever arrives, so a result
// comes only from DeliverResult (stand-in-only, as a decoded frame would).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Com.Google.Zxing;

namespace Com.Google.Zxing
{
    [Register("com/google/zxing/BarcodeFormat")]
    public sealed class BarcodeFormat : Java.Lang.Object
    {
        public static readonly BarcodeFormat Aztec = new BarcodeFormat("AZTEC");
        public static readonly BarcodeFormat Codabar = new BarcodeFormat("CODABAR");
        public static readonly BarcodeFormat Code39 = new BarcodeFormat("CODE_39");
        public static readonly BarcodeFormat Code93 = new BarcodeFormat("CODE_93");
        public static readonly BarcodeFormat Code128 = new BarcodeFormat("CODE_128");
        public static readonly BarcodeFormat DataMatrix = new BarcodeFormat("DATA_MATRIX");
        public static readonly BarcodeFormat Ean8 = new BarcodeFormat("EAN_8");
        public static readonly BarcodeFormat Ean13 = new BarcodeFormat("EAN_13");
        public static readonly BarcodeFormat Itf = new BarcodeFormat("ITF");
        public static readonly BarcodeFormat Pdf417 = new BarcodeFormat("PDF_417");
        public static readonly BarcodeFormat QrCode = new BarcodeFormat("QR_CODE");
        public static readonly BarcodeFormat UpcA = new BarcodeFormat("UPC_A");
        public static readonly BarcodeFormat UpcE = new BarcodeFormat("UPC_E");

        private readonly string _name;

        private BarcodeFormat(string name) => _name = name;

        public override string ToString() => _name;
    }
}

namespace Com.Journeyapps.Barcodescanner
{
    [Register("com/journeyapps/barcodescanner/DecoderFactory")]
    public interface IDecoderFactory : IJavaObject
    {
    }

    /// <summary>Decodes the given formats.</summary>
    [Register("com/journeyapps/barcodescanner/DefaultDecoderFactory")]
    public class DefaultDecoderFactory : Java.Lang.Object, IDecoderFactory
    {
        /// <summary>
        /// This stub only keeps the formats, while the real factory builds a decoder for them.
        /// </summary>
        public DefaultDecoderFactory(ICollection<BarcodeFormat> decodeFormats) => DecodeFormats = decodeFormats;

        public ICollection<BarcodeFormat> DecodeFormats { get; }
    }

    [Register("com/journeyapps/barcodescanner/BarcodeResult")]
    public class BarcodeResult : Java.Lang.Object
    {
        public BarcodeResult(string text, BarcodeFormat barcodeFormat)
        {
            Text = text;
            BarcodeFormat = barcodeFormat;
        }

        public string Text { get; }

        public BarcodeFormat BarcodeFormat { get; }

        public override string ToString() => Text;
    }

    [Register("com/journeyapps/barcodescanner/BarcodeCallback")]
    public interface IBarcodeCallback : IJavaObject
    {
        void BarcodeResult(BarcodeResult result);
    }

    /// <summary>The camera preview that decodes barcodes: once (DecodeSingle) or until stopped (DecodeContinuous).</summary>
    [Register("com/journeyapps/barcodescanner/BarcodeView")]
    public class BarcodeView : FrameLayout
    {
        private IBarcodeCallback _callback;
        private bool _continuous;

        public BarcodeView(Context context) : base(context)
        {
        }

        public BarcodeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public BarcodeView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected BarcodeView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IDecoderFactory DecoderFactory { get; private set; }

        public bool IsPreviewActive { get; private set; }

        public bool Torch { get; private set; }

        public void SetDecoderFactory(IDecoderFactory decoderFactory) => DecoderFactory = decoderFactory;

        /// <summary>
        /// This only sets the flag; the real view opens the camera and starts its preview here.
        /// </summary>
        public void Resume() => IsPreviewActive = true;

        public void Pause() => IsPreviewActive = false;

        /// <summary>
        /// This only records the setting; the real view switches the camera's torch.
        /// </summary>
        public void SetTorch(bool on) => Torch = on;

        public void DecodeSingle(IBarcodeCallback callback)
        {
            _callback = callback;
            _continuous = false;
        }

        public void DecodeContinuous(IBarcodeCallback callback)
        {
            _callback = callback;
            _continuous = true;
        }

        public void StopDecoding() => _callback = null;

        /// <summary>Stand-in-only: a frame in which a barcode was decoded.</summary>
        public void DeliverResult(BarcodeResult result)
        {
            var callback = _callback;
            if (callback == null || !IsPreviewActive)
                return;
            if (!_continuous)
                _callback = null;
            callback.BarcodeResult(result);
        }
    }
}
