/*
 * A TextView that renders an AttributedText and styles every occurrence of each highlight string
 * with a text appearance taken from the view's XML attribute. Setting AttributedText rebuilds the
 * spans at once; without that attribute the text is shown plain, and blank text clears the view.
 * Show, Dismiss, ShowOrHideAuto and ShowFor all drive one shared ValueAnimator from the current
 * alpha towards 1 or 0. The view itself, as the update listener, copies each frame into Alpha and
 * Visibility. ShowFor adds a cancellable delay before fading out, and one shared token source lets
 * a newer ShowFor or DismissImmediate cancel a pending auto-hide.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Common;
using AndroidX.Core.Content.Resources;
using Java.IO;
using Typeface = Android.Graphics.Typeface;
using Paint = Android.Graphics.Paint;
using HighlightedTextView = Lanmerio.Android.Base.HighlightedTextView;

namespace Lanmerio.Android.Base
{
    /// <summary>
    /// TextView с выделением отдельных слов
    /// </summary>
    [Register("lanmerio." + nameof(HighlightedTextView))]
    public class HighlightedTextView : TextView, ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// Значение из 0
        /// </summary>
        public const int DefStyleAttr = 0;
        
        /// <summary>
        /// Значение из 0
        /// </summary>
        public const int DefStyleRes = 0;
        
        /// <summary>
        /// Значение из 0
        /// </summary>
        public const int DefTextAppearanceHighlightedId = 0;
        
        /// <summary>
        /// Значение из 0
        /// </summary>
        public const int NoFontResourceId = 0;

        /// <summary>
        /// Resource id of the highlight text appearance; it stays at the zero default when no
        /// attributes are supplied, and that turns highlighting off.
        /// </summary>
        private int textAppearanceHighlightedId;
        private AttributedText attributedText = null;

        /// <summary>
        /// Token for the pending ShowFor delay; it is cancelled and replaced with a fresh source
        /// each time a new show cycle starts or DismissImmediate runs.
        /// </summary>
        private CancellationTokenSource _autoHideDelayCancellationTokenSource = new CancellationTokenSource();
        private ValueAnimator _animator;

        /// <inheritdoc/>
        public HighlightedTextView(IntPtr ptr, JniHandleOwnership owner) : base(ptr, owner) { }
        
        /// <inheritdoc/>
        public HighlightedTextView(Context context) : this(context, null) { }
        
        /// <inheritdoc/>
        public HighlightedTextView(Context context, IAttributeSet attrs) : this(context, attrs, DefStyleAttr) { }
        
        /// <inheritdoc/>
        public HighlightedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, DefStyleRes) { }
        
        /// <inheritdoc/>
        public HighlightedTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context, attrs, defStyleAttr, defStyleRes);
        }
        
        /// <summary>
        /// Текст
        /// </summary>
        public AttributedText AttributedText
        {
            get => attributedText;
            set
            {
                attributedText = value;
                // Every assignment re-renders the text immediately, even when the same object is
                // assigned again.
                SetTextWithHighlight();
            }
        }
        
        private void Init(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            // Views created from code pass null attributes, which leaves the highlight appearance
            // unset so text renders plain.
            if (attrs != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.HighlightedTextView);
                textAppearanceHighlightedId = typedArray.GetResourceId(Resource.Styleable.HighlightedTextView_textAppearanceHighlighted, DefTextAppearanceHighlightedId);
                typedArray.Recycle();
            }

            _animator = new ValueAnimator();
            // Registering the view itself as the listener routes every animation frame to
            // OnAnimationUpdate.
            _animator.AddUpdateListener(this);
        }

        private void SetTextWithHighlight()
        {
            // A null AttributedText, a null text or a whitespace-only text all clear the view.
            if (string.IsNullOrWhiteSpace(attributedText?.Text))
            {
                Text = string.Empty;
                return;
            }

            // Если ничего не нашлось в Resource.Attributes, то отображаем как обычный текст
            if (textAppearanceHighlightedId == DefTextAppearanceHighlightedId)
            {
                Text = attributedText.Text;
                return;
            }
            
            var spannableString = new SpannableStringBuilder(attributedText.Text);

            var attrs = new int[] { Resource.Attribute.fontFamily };
            // Only fontFamily is read from the highlight appearance. When it names a font
            // resource, that font is loaded with ResourcesCompat and applied through an extra
            // TypefaceSpan next to the appearance span.
            var fontResourceId = Context.ObtainStyledAttributes(textAppearanceHighlightedId, attrs).GetResourceId(0, NoFontResourceId);

            Typeface font = null;
            if (fontResourceId != NoFontResourceId)
            {
                font = ResourcesCompat.GetFont(Context, fontResourceId);
            }
            
            foreach (var highlightedText in attributedText.Highlights)
            {
                // Matching is ordinal and case-sensitive. For example, text "ab ab" with highlight
                // "ab" gives starts 0 and 3, so spans cover 0–2 and 3–5 with an exclusive end.
                int[] allStartIndexes = AllIndexesOf(attributedText.Text, highlightedText);
                int highlightedTextLength = highlightedText.Length;

                foreach (var startIndex in allStartIndexes)
                {
                    int endIndex = startIndex + highlightedTextLength;
                    
                    // ExclusiveExclusive stops the span from growing when text is inserted at
                    // either edge; each occurrence gets its own span instances.
                    spannableString.SetSpan(new TextAppearanceSpan(Context, textAppearanceHighlightedId), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                    if (font != null)
                    {
                        spannableString.SetSpan(new TypefaceSpan(font), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            SetText(spannableString, BufferType.Spannable);
        }
        
        /// <summary>
        /// Returns the starts of non-overlapping occurrences, resuming each search at the end of
        /// the previous match. For example, "aaa" with "aa" gives only 0. An empty value returns
        /// nothing, because it would otherwise match at the same index forever.
        /// </summary>
        private int[] AllIndexesOf(string str, string value)
        {
            if (string.IsNullOrEmpty(value)) 
            {
                return new int[] { };
            }

            var result = new List<int>();

            for (int index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index, System.StringComparison.Ordinal);
                if (index == -1)
                {
                    break;
                }

                result.Add(index);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Показывает TextView с анимацией
        /// </summary>
        /// <param name="duration">Длительность анимации</param>
        /// <param name="startDelay">Задержка перед анимацией</param>
        public void Show(int duration = 250, int startDelay = 0)
        {
            ShowAnimation(1, duration, startDelay);
        }

        /// <summary>
        /// Скрывает TextView с анимацией
        /// </summary>
        /// <param name="duration">Длительность анимации</param>
        /// <param name="startDelay">Задержка перед анимацией</param>
        public void Dismiss(int duration = 250, int startDelay = 0)
        {
            ShowAnimation(0, duration, startDelay);
        }

        /// <summary>
        /// Показывает TextView без анимации
        /// </summary>
        public void ShowImmediate()
        {
            // Cancelling the fade first stops a late animation frame from overwriting the forced
            // alpha and visibility.
            _animator.Cancel();
            Visibility = ViewStates.Visible;
            Alpha = 1f;
        }

        /// <summary>
        /// Скрывает TextView без анимации
        /// </summary>
        public void DismissImmediate()
        {
            // Cancels any pending ShowFor timeout before forcing the hidden state.
            RecreateCancellationSource();
            _animator.Cancel();
            Visibility = ViewStates.Gone;
            Alpha = 0f;
        }

        /// <summary>
        /// Устанавливает текст и включает анимацию. Если передать null, то текст убирается.
        /// </summary>
        public void ShowOrHideAuto(AttributedText text)
        {
            // With null, the view fades out but keeps its previous text; otherwise the text is
            // replaced and then faded in.
            if (text == null)
            {
                Dismiss();
                return;
            }

            AttributedText = text;
            Show();
        }

        /// <inheritdoc/>
        public void OnAnimationUpdate(ValueAnimator animation)
        {
            // The animated value is the alpha itself. Visibility is driven by target > 0, so
            // during a fade-out the view counts as visible until the value reaches exactly 0.
            var target = (float)animation.AnimatedValue;
            Alpha = target;
            Visibility = Converter.BoolToVisible(target > 0);
        }

        /// <summary>
        /// Показывает TextView, затем скрывает через заданный интервал
        /// </summary>
        public void ShowFor(TimeSpan dismissAfter, int duration = 250, int startDelay = 0)
            => ShowAsync(dismissAfter, duration, startDelay).SafeFireAndForget();

        /// <summary>
        /// Calls can overlap. For example, ShowFor(3s) and then another ShowFor(3s) one second
        /// later: the second call cancels the first delay, so the view fades out about four seconds
        /// after the first call, plus the animation time.
        /// </summary>
        private async Task ShowAsync(TimeSpan dismissAfter, int animationDuration = 250, int animationStartDelay = 0)
        {
            RecreateCancellationSource();
            Show(animationDuration, animationStartDelay);
            try
            {
                // A cancelled delay throws OperationCanceledException, so Dismiss is skipped for
                // that superseded call.
                await Task.Delay(dismissAfter, _autoHideDelayCancellationTokenSource.Token);
                Dismiss(animationDuration, animationStartDelay);
            }
            catch (OperationCanceledException)
            {
                //Task.Delay отменен, пропускаем
            }
        }
        
        private void ShowAnimation(float target, int duration, int startDelay)
        {
            // Cancelling and then starting from the current Alpha makes a reversal continue
            // smoothly. For example, at alpha 0.4 during a fade-in, Dismiss animates 0.4→0 over
            // the full duration.
            _animator.Cancel();
            _animator.SetDuration(duration);
            _animator.SetFloatValues(Alpha, target);
            _animator.StartDelay = startDelay;
            _animator.Start();
        }

        private void RecreateCancellationSource()
        {
            // The old source is cancelled before disposal so any delay still awaiting it ends, and
            // the field then holds a fresh source for the next call.
            _autoHideDelayCancellationTokenSource.Cancel();
            _autoHideDelayCancellationTokenSource.Dispose();
            _autoHideDelayCancellationTokenSource = new CancellationTokenSource();
        }
        /// <summary>
        /// Sets the paint's typeface both when drawing and when measuring, so the glyph widths used
        /// for layout match the font that is drawn.
        /// </summary>
        private class TypefaceSpan : MetricAffectingSpan
        {
            private readonly Typeface _typeface;

            public TypefaceSpan(Typeface typeface)
            {
                _typeface = typeface;
            }

            public override void UpdateDrawState(TextPaint tp)
            {
                Apply(tp);
            }

            public override void UpdateMeasureState(TextPaint p)
            {
                Apply(p);
            }

            private void Apply(Paint paint)
            {
                paint.SetTypeface(_typeface);
            }
        }
    }
}
