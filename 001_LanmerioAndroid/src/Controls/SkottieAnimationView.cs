/*
 * Hosts a Skottie animation drawn with SkiaSharp inside a FrameLayout. XML attributes supply
 * looping, autoplay, hardware acceleration, an asset file name and a scale type. The animation is
 * loaded from an asset or from a fetched URL stream. The view keeps its own play, pause and stop
 * state and its own clock. A child drawing view is created each time the view becomes visible and
 * removed when it is hidden or detached. That child is either a GL texture view or a software
 * canvas view. On every paint the child calls Render, which picks the frame from elapsed time and
 * the draw rectangle from the scale-type delegate. Play, Pause and Stop change state at any time
 * but only reach the child when one exists.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using DryIoc;
using Microsoft.Maui.ApplicationModel;
using SkiaSharp;
using SkiaSharp.Resources;
using SkiaSharp.Skottie;
using SkiaSharp.Views.Android;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Android.Controls;

public sealed class SkottieAnimationView : FrameLayout
{
	/// <summary>
	/// Only FitCenter and CenterCrop have their own draw rectangles; all other values fall back to
	/// fit-center. Length is the count used to range-check the XML value.
	/// </summary>
	private enum ScaleType
	{
		Matrix,
		FitXY
		,
		FitStart,
		FitCenter,
		FitEnd,
		Center,
		CenterCrop,
		CenterInside,
		Length,
	}

	private enum State
	{
		Stop,
		Play,
		Pause
	}

	private delegate SKRect GetDrawRectDelegate(Animation animation, float canvasScale, SKSizeI size);

	private IAnimationView _animationView;
	private readonly ViewGroup.LayoutParams _childLayoutParams;
	private bool _loop = false;
	private bool _autoplay = false;
	private bool _hardwareAcceleration = false;
	/// <summary>
	/// Render copies this into a local, so replacing the animation cannot change it partway through
	/// a frame.
	/// </summary>
	private volatile Animation _animation;
	private DateTime _startTime;
	private DateTime _pauseTime;
	private TimeSpan _animationDuration;
	/// <summary>
	/// True exactly while a child drawing view exists.
	/// </summary>
	private bool _visible;
	private State _state;
	private ScaleType _scaleType;
	private GetDrawRectDelegate _getDrawRectDelegate;

	/// <summary>
	/// 16 ms is the canvas view's redraw interval, roughly 60 frames per second.
	/// </summary>
	static readonly TimeSpan ONE_SIXTIETH_OF_SECOND = TimeSpan.FromMilliseconds(16);

	/// <summary>
	/// The JNI constructor reads no attributes, so loop and autoplay stay false and fit-center is
	/// used.
	/// </summary>
	public SkottieAnimationView(IntPtr javaReference, JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
		_childLayoutParams = new ViewGroup.LayoutParams(0, 0);
		_getDrawRectDelegate = GetFitCenter;
	}

	public SkottieAnimationView(Context context)
		: base(context)
	{
		(_childLayoutParams, _getDrawRectDelegate) = Init(this, context, null);
	}

	public SkottieAnimationView(Context context, IAttributeSet attrs)
		: base(context, attrs)
	{
		(_childLayoutParams, _getDrawRectDelegate) = Init(this, context, attrs);
	}

	public SkottieAnimationView(Context context, IAttributeSet attrs, int defStyleAttr)
		: base(context, attrs, defStyleAttr)
	{
		(_childLayoutParams, _getDrawRectDelegate) = Init(this, context, attrs);
	}

	private SkottieAnimationView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		: base(context, attrs, defStyleAttr, defStyleRes)
	{
		(_childLayoutParams, _getDrawRectDelegate) = Init(this, context, attrs);
	}

	static (ViewGroup.LayoutParams cloudLayoutParams, GetDrawRectDelegate getDrawRect) Init(SkottieAnimationView @this, Context context, IAttributeSet attrs)
	{
		string fileName = null;

		if (attrs is not null)
		{
			var array = context.ObtainStyledAttributes(attrs, Resource.Styleable.SkottieAnimationView);

			@this._loop = array.GetBoolean(Resource.Styleable.SkottieAnimationView_loop, false);
			@this._autoplay = array.GetBoolean(Resource.Styleable.SkottieAnimationView_autoPlay, false);
			// Defaults to true when the attribute is absent.
			@this._hardwareAcceleration = array.GetBoolean(Resource.Styleable.SkottieAnimationView_hardwareAcceleration, true);
			if (@this._hardwareAcceleration && IsProbablyRunningOnEmulator)
			{
				//SKGLSurfaceView refuses to work on Android x86_64 emulator
				@this._hardwareAcceleration = false;
			}

			fileName = array.GetString(Resource.Styleable.SkottieAnimationView_fileName);

			// Returns −1 when the attribute is absent. Any out-of-range value leaves the default
			// Matrix, which maps to fit-center.
			var scaleType = array.GetInt(Resource.Styleable.SkottieAnimationView_scaleType, -1);
			if (scaleType is >= 0 and < (int)ScaleType.Length)
			{
				@this._scaleType = (ScaleType)scaleType;
			}
			array.Recycle();
		}

		var childLayoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

		// In the layout designer a text summary of the attributes replaces the animation.
		if (@this.IsInEditMode)
		{
			var tv = new TextView(context)
			{
				Text = $"{nameof(SkottieAnimationView)} in design mode, " +
					   $"loop: {@this._loop}, autoplay, {@this._autoplay}, hwa {@this._hardwareAcceleration}, " +
					   $"fileName [{fileName}]",
				LayoutParameters = childLayoutParams
			};
			@this.AddView(tv);
		}
		else
		{
			if (!string.IsNullOrEmpty(fileName))
			{
				// The asset stream is disposed when this block ends, after SetAnimation has built
				// the animation from it.
				using var stream = context.Assets?.Open(fileName);
				if (stream is not null)
				{
					// No child view exists yet, so this only stores the animation, and Play only
					// sets the state and starts the clock.
					@this.SetAnimation(stream);
					if (@this._autoplay)
					{
						@this.Play();
					}
				}
			}
		}
		// The draw-rectangle delegate is chosen once, so the scale type cannot change afterwards.
		return (childLayoutParams, @this.ScaleTypeToDelegate());
	}

	void CreateGLAnimationView(Context context, ViewGroup.LayoutParams lp)
	{
		var glView = new GLAnimationView(this, context);
		glView.LayoutParameters = lp;
		AddView(glView);
		_animationView = glView;
	}

	void CreateCanvasAnimationView(Context context, ViewGroup.LayoutParams lp)
	{
		var canvasView = new CanvasAnimationView(this, context);
		canvasView.LayoutParameters = lp;
		AddView(canvasView);
		_animationView = canvasView;
	}

	/// <summary>
	/// The kind of child depends only on _hardwareAcceleration.
	/// </summary>
	private void CreateAnimationView()
	{
		if (_hardwareAcceleration)
		{
			CreateGLAnimationView(Context, _childLayoutParams);
		}
		else
		{
			CreateCanvasAnimationView(Context, _childLayoutParams);
		}
	}

	private void RemoveAnimationView()
	{
		(_animationView as GLAnimationView)?.ReleaseLifecycle();
		RemoveView(_animationView as View);
		_animationView = null;
	}

	public double Progress { get; set; }

	public Animation Animation { get { return _animation; } }

	public void FromUrl(string url, string cacheKey = "") =>
		FromUrlAsync(url, cacheKey).SafeFireAndForget();

	public async Task FromUrlAsync(string url, string cacheKey)
	{
		// Resolves the fetcher from the container instead of taking it through the constructor.
		var fetcher = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILottieFetcher>();

		var stream = await Task.Run(() => fetcher.FetchStreamAsync(url));

		// A null stream leaves the current animation unchanged.
		if (stream == null)
		{
			return;
		}

		SetAnimation(stream);

		if (_autoplay)
		{
			Play();
		}
	}

	/// <summary>
	/// The resource provider resolves data-URI assets and caches them. If the build returns null,
	/// the previous animation stays in place.
	/// </summary>
	void SetAnimation(Stream data)
	{
		var builder = Animation.CreateBuilder();
		var resourceProvider = new CachingResourceProvider(
			new DataUriResourceProvider());
		builder.SetResourceProvider(resourceProvider);

		var animation = builder.Build(data);
		if (animation is not null)
		{
			_animationDuration = animation.Duration;
			_animationView?.SetSize(GetAnimationViewSize(animation));
			_animation = animation;
			// When the view is already playing on screen, the clock restarts so the new animation
			// begins at its first frame.
			if (_visible && _state == State.Play)
			{
				_startTime = DateTime.UtcNow;
				_animationView?.Resume();
			}
		}
	}

	protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
	{
		base.OnSizeChanged(w, h, oldw, oldh);

		// Deferred with Task.Yield instead of resizing the child inside the size-change callback.
		UpdateAnimationDimensions().SafeFireAndForget();
	}

	async Task UpdateAnimationDimensions()
	{
		await Task.Yield();
		if (_animation is not null && _animationView is not null)
		{
			View view = (View)_animationView;
			_animationView.SetSize(GetAnimationViewSize(_animation));
			view.Invalidate();
			view.RequestLayout();
		}
	}

	SKSizeI GetAnimationViewSize(Animation animation)
	{
		// 0 uses the current measured size and −1 passes MatchParent through. −2 (WrapContent) or
		// null layout params use the animation's own size converted from dp to px; any other value
		// is used as pixels.
		int CalculateLayoutDimension(int? lp, int dim, int @default)
		{
			if (lp is 0)
			{
				return dim;
			}
			else if (lp is -1)
			{
				return -1; // MatchParent or Direct
			}
			else if (lp is -2)
			{
				return @default; // WrapContent
			}
			return lp ?? @default;
		}

		var width = CalculateLayoutDimension(LayoutParameters?.Width, Width, animation.Size.Width.DpToPx());
		var height = CalculateLayoutDimension(LayoutParameters?.Height, Height, animation.Size.Height.DpToPx());

		return new SKSizeI(width, height);
	}

	public void Play()
	{
		switch (_state)
		{
			case State.Play:
				return;
			case State.Stop:
				// Only a start from Stop resets the clock. Resuming from Pause shifts the start
				// time by the paused span, so time spent paused does not count as elapsed.
				_startTime = DateTime.UtcNow;
				break;
			case State.Pause:
				// Example: started at 0 s, paused at 3 s, resumed at 5 s moves the start to 2 s,
				// so elapsed time continues from 3 s.
				_startTime += DateTime.UtcNow - _pauseTime;
				break;
		}
		_state = State.Play;
		if (_visible && _animation is not null)
		{
			_animationView?.Resume();
		}
	}

	public void Pause()
	{
		if (_state == State.Pause)
		{
			return;
		}
		// Pausing has an effect only while playing; from Stop nothing changes.
		if (_state == State.Play)
		{
			_state = State.Pause;
			_pauseTime = DateTime.UtcNow;
			_animationView?.Pause();
		}
	}

	public void Stop()
	{
		if (_state == State.Stop)
		{
			return;
		}
		// Render keeps drawing the last seeked frame, and the next Play restarts the clock from
		// zero.
		_state = State.Stop;
		_animationView?.Pause();
	}

	/// <summary>
	/// Called from the child's paint callback with the surface size in pixels.
	/// </summary>
	void Render(SKCanvas canvas, SKSizeI size)
	{
		var animation = _animation;
		if (animation is null)
		{
			return;
		}

		// Example: a 1080-pixel surface on a 540-unit view gives a scale of 2.
		var canvasScale = size.Width / (float)Width;
		var drawRect = _getDrawRectDelegate(animation, canvasScale, size);

		canvas.Clear(SKColors.Transparent);
		canvas.Scale(canvasScale);

		// No seek happens here, so paused or stopped views keep showing the last frame drawn.
		if (_state == State.Pause || _state == State.Stop)
		{
			animation.Render(canvas, drawRect);
		}
		else if (_state == State.Play)
		{
			var elapsed = DateTime.UtcNow - _startTime;
			// Example: with a 2 s animation and 5 s elapsed, the frame is at 1 s. Without looping,
			// any time past one full duration pins the animation to its last frame and then stops
			// it.
			var frame = TimeSpan.FromTicks(elapsed.Ticks % _animationDuration.Ticks);
			// Finished means at least one full duration has elapsed while looping is off.
			var finished = elapsed.Ticks / _animationDuration.Ticks > 0 && !_loop;

			animation.SeekFrameTime(finished ? animation.Duration : frame);
			animation.Render(canvas, drawRect);

			if (finished)
			{
				Stop();
			}
		}
	}

	/// <summary>
	/// Takes the smaller of the width and height ratios so the whole animation fits, then centres
	/// it in the view. Example: a 400×200 view with a 100×100 animation gives a scale of 2, drawn
	/// 200×200 at (100, 0).
	/// </summary>
	SKRect GetFitCenter(Animation animation, float canvasScale, SKSizeI size)
	{
		var windowSize = new SKSize(size.Width / canvasScale, size.Height / canvasScale);
		var scale = Math.Min(windowSize.Width / animation.Size.Width, windowSize.Height / animation.Size.Height);

		var effectiveSize = new SKSize(animation.Size.Width * scale, animation.Size.Height * scale);
		var drawRect = SKRect.Create(new SKPoint((Width / 2f) - (effectiveSize.Width / 2f), (Height / 2f) - (effectiveSize.Height / 2f)), effectiveSize);
		return drawRect;
	}

	/// <summary>
	/// Takes the larger ratio so the animation fills the view and overflows on one axis. With the
	/// same example the scale is 4, drawn 400×400 at (0, −100).
	/// </summary>
	SKRect GetCenterCrop(Animation animation, float canvasScale, SKSizeI size)
	{
		var windowSize = new SKSize(size.Width / canvasScale, size.Height / canvasScale);

		var scale = Math.Max(windowSize.Width / animation.Size.Width, windowSize.Height / animation.Size.Height);

		var effectiveSize = new SKSize(animation.Size.Width * scale, animation.Size.Height * scale);
		var drawRect = SKRect.Create(new SKPoint((Width / 2f) - (effectiveSize.Width / 2f), (Height / 2f) - (effectiveSize.Height / 2f)), effectiveSize);
		return drawRect;
	}

	GetDrawRectDelegate ScaleTypeToDelegate() =>
		_scaleType switch
		{
			ScaleType.FitCenter => GetFitCenter,
			ScaleType.CenterCrop => GetCenterCrop,
			_ => GetFitCenter,
		};

	protected override void OnVisibilityChanged(View changedView, [GeneratedEnum] ViewStates visibility)
	{
		base.OnVisibilityChanged(changedView, visibility);

		OnVisibilityChanged(visibility);
	}

	protected override void OnAttachedToWindow()
	{
		base.OnAttachedToWindow();

		OnVisibilityChanged(Visibility);
	}

	/// <summary>
	/// Detaching counts as Gone, so the child view and any GL lifecycle observer are released.
	/// </summary>
	protected override void OnDetachedFromWindow()
	{
		base.OnDetachedFromWindow();

		OnVisibilityChanged(ViewStates.Gone);
	}

	/// <summary>
	/// _visible makes both branches no-ops on repeated calls. A fresh child is built on every show
	/// and resumed at once if the view is playing.
	/// </summary>
	void OnVisibilityChanged(ViewStates visibility)
	{
		if (visibility == ViewStates.Visible && !_visible)
		{
			_visible = true;
			CreateAnimationView();
			if (_state == State.Play)
			{
				_animationView?.Resume();
			}
		}
		else if ((visibility != ViewStates.Visible) && _visible)
		{
			_visible = false;
			_animationView?.Pause();
			RemoveAnimationView();
		}
	}

	/// <summary>
	/// A heuristic over Build properties, used only to turn off hardware acceleration.
	/// </summary>
	private static bool IsProbablyRunningOnEmulator =>
		(Build.Manufacturer is "Google"
			&& Build.Brand is "google"
			&& ((Build.Fingerprint?.StartsWith("google/sdk_gphone_") == true
				&& Build.Fingerprint?.EndsWith(":user/release-keys") == true
				&& Build.Product?.StartsWith("sdk_gphone_") == true
				&& Build.Model?.StartsWith("sdk_gphone_") == true) //alternative
			|| (Build.Fingerprint?.StartsWith("google/sdk_gphone64_") == true
				&& (Build.Fingerprint?.EndsWith(":userdebug/dev-keys") == true || Build.Fingerprint?.EndsWith(":user/release-keys") == true)
				&& Build.Product?.StartsWith("sdk_gphone64_") == true
				&& Build.Model?.StartsWith("sdk_gphone64_") == true))) //alternative
		|| Build.Fingerprint?.StartsWith("generic") == true
		|| Build.Fingerprint?.StartsWith("unknown") == true
		|| Build.Model?.Contains("google_sdk") == true
		|| Build.Model?.Contains("Emulator") == true
		|| Build.Model?.Contains("Android SDK built for x86") == true
		|| ("QC_Reference_Phone" == Build.Board)
			&& !string.Equals("Xiaomi", Build.Manufacturer, StringComparison.InvariantCultureIgnoreCase)
		|| Build.Manufacturer?.Contains("Genymotion") == true
		|| Build.Host?.StartsWith("Build") == true
		|| (Build.Brand?.StartsWith("generic") == true && Build.Device?.StartsWith("generic") == true)
		|| Build.Product == "google_sdk";

	/// <summary>
	/// The GL-backed child is transparent through SetOpaque(false). Its paints are driven by the
	/// base texture view, which it pauses and resumes.
	/// </summary>
	sealed class GLAnimationView
        : SKGLTextureView, IAnimationView, ILifecycleEventObserver
    {
        private readonly SkottieAnimationView _parent;
        private readonly Lifecycle _lifecycle;

        public GLAnimationView(SkottieAnimationView parent, Context context)
            : base(context)
        {
            _parent = parent;
            SetOpaque(false);
            // Follows the current activity's lifecycle so GL rendering pauses and resumes with it.
            // The observer is removed when the parent removes this view.
            if (Platform.CurrentActivity is FragmentActivity activity)
            {
                _lifecycle = activity.Lifecycle;
                _lifecycle.AddObserver(this);
            }
        }

        public void ReleaseLifecycle()
        {
            _lifecycle?.RemoveObserver(this);
        }

        /// <summary>
        /// For this view, starting is the same as resuming.
        /// </summary>
        public void StartAnimation()
        {
            Resume();
        }

        protected override void OnPaintSurface(SKPaintGLSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            _parent.Render(e.Surface.Canvas, e.Info.Size);
        }


        /// <summary>
        /// Writes the size into the layout params, so −1 becomes MatchParent.
        /// </summary>
        public void SetSize(SKSizeI size)
        {
            var lp = LayoutParameters ?? new ViewGroup.LayoutParams(size.Width, size.Height);
            lp.Width = size.Width;
            lp.Height = size.Height;
            LayoutParameters = lp;
        }

        /// <summary>
        /// Runs the base view's OnPause on a thread-pool task; lifecycle events call it directly
        /// instead.
        /// </summary>
        public void Pause()
        {
            Task.Run(OnPause);
        }

        public void Resume()
        {
            Task.Run(OnResume);
        }

        public void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e)
        {
            if (e == Lifecycle.Event.OnPause)
            {
                OnPause();
            }
            else if (e == Lifecycle.Event.OnResume)
            {
                OnResume();
            }
        }
    }

    /// <summary>
    /// Software child that drives its own redraw loop. It posts an invalidate about every 16 ms
    /// while visible and awaits a task source while hidden.
    /// </summary>
    sealed class CanvasAnimationView : SKCanvasView, IAnimationView
    {
        private bool _visible;

        readonly SkottieAnimationView _parent;
        /// <summary>
        /// Loop generation: StartAnimation increments it, so any earlier loop exits at its next
        /// check.
        /// </summary>
        private volatile int _requestId;
        private bool _started;
        /// <summary>
        /// Completed and replaced on every Resume so waiting loops wake up.
        /// </summary>
        private TaskCompletionSource<object> _visibilityTaskSource = new();

        public CanvasAnimationView(SkottieAnimationView parent, Context context)
            : base(context)
        {
            _parent = parent;
        }

        public void StartAnimation()
        {
            _requestId++;
            _started = true;
            Task.Run(StartAnimating);
        }

        /// <summary>
        /// The first Resume starts the loop. Each Resume swaps in a fresh, unset source and
        /// completes the old one, so a later Pause makes the loop wait again.
        /// </summary>
        public void Resume()
        {
            if (!_started)
            {
                StartAnimation();
            }

            _visible = true;
            Interlocked.Exchange(ref _visibilityTaskSource, new()).TrySetResult(default);
        }

        public void Pause()
        {
            // Only clears the flag; the loop blocks at its next visibility wait.
            _visible = false;
        }

        async Task DoAnimateAsync()
        {
            var rid = _requestId;
            while (rid == _requestId)
            {
                await WaitForVisibilityAsync();
                // PostInvalidate can be called off the UI thread; the resulting paint calls the
                // parent's Render.
                PostInvalidate();
                await Task.Delay(ONE_SIXTIETH_OF_SECOND);
            }
        }

        Task WaitForVisibilityAsync()
        {
            if (!_visible)
            {
                return _visibilityTaskSource.Task.ContinueWith(_ => Task.CompletedTask).Unwrap();
            }
            else
            {
                return Task.CompletedTask;
            }
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            _parent.Render(e.Surface.Canvas, e.Info.Size);
        }

        public void SetSize(SKSizeI size)
        {
            var lp = LayoutParameters ?? new ViewGroup.LayoutParams(size.Width, size.Height);
            lp.Width = size.Width;
            lp.Height = size.Height;
            LayoutParameters = lp;
        }

        private void StartAnimating() =>
            DoAnimateAsync().SafeFireAndForget();
    }

    interface IAnimationView
	{
		void StartAnimation();
		void Pause();
		void Resume();
		void SetSize(SKSizeI size);
	}
}
