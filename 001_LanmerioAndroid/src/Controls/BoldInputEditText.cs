/*
 * Composite input field made of an edit text and a hint text view that shows a placeholder
 * template, with the typed characters replacing the start of the template. Configure sets the
 * input type and template, then, for phone configurations, installs an input mask on the edit
 * text. The text-changed handler is attached only while the view is in a window. On each change it
 * rebuilds the hint and switches its colour between the empty and filled colours read from
 * resources.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Controls.Configuration.Input;
using InputMask;

namespace Lanmerio.Android.Controls;

public class BoldInputEditText : FrameLayout
{
    /// <summary>
    /// Starts empty so MakePlaceHolder works before Configure: any typed text is then longer than
    /// the template, yields null and leaves the hint alone.
    /// </summary>
    private string _initialPlaceholder = string.Empty;
    private Color _emptyPlaceholderColor;
    private Color _filledPlaceholderColor;

    private TextView _placeHolderTextView;

    // ReSharper disable once MemberCanBeProtected.Global
    public AppCompatEditText Input { get; private set; }

    public BoldInputEditText(Context context) : base(context)
    {
        InitView(context, null);
    }

    public BoldInputEditText(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView(context, attrs);
    }

    public BoldInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        InitView(context, attrs);
    }

    public BoldInputEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        InitView(context, attrs);
    }
        
    public void Configure(InputConfiguration configuration)
    {
        // Input type and placeholder are applied before the type switch, so they stay set even
        // when the configuration is rejected below.
        Input.InputType = configuration.InputType;
        _initialPlaceholder = configuration.InitialPlaceHolder;
        _placeHolderTextView.Text = configuration.InitialPlaceHolder;
            
        //из-за отсутствия перегрузки в конфигурации приходится обрезать при помощи if <какой-то_формат>
        switch (configuration)
        {
            case PhoneInputConfiguration phoneInputConfiguration:
                ConfigureAsPhone(phoneInputConfiguration);
                break;
            default:
                throw new InvalidOperationException("Unknown configuration " + configuration.GetType().FullName);
        }
    }

    private void ConfigureAsPhone(PhoneInputConfiguration configuration)
    {
        var maskOption = configuration.MaskOptions;

        // Without mask options the field accepts unmasked text.
        if (maskOption != null)
        {
            MaskedTextChangedListener.Companion.InstallOn(Input, maskOption.PhoneMask, maskOption.ValueListener);
        }
    }

    private void InitView(Context context, IAttributeSet? attrs)
    {
        var view = Inflate(context, Resource.Layout.layout_bold_input_edit_text, this);

        _emptyPlaceholderColor = new Color(ContextCompat.GetColor(context, Resource.Color.silver_v2));
        _filledPlaceholderColor = new Color(ContextCompat.GetColor(context, Resource.Color.charcoalV2));
            
        _placeHolderTextView = view.FindViewById<TextView>(Resource.Id.hintTextView);
        Input = view.FindViewById<AppCompatEditText>(Resource.Id.inputEditText);
    }

    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();
        // Subscribing here and unsubscribing in OnDetachedFromWindow keeps one handler per
        // attachment and releases it when the view leaves the window.
        Input.TextChanged += OnInputTextChanged;
    }
        
    protected override void OnDetachedFromWindow()
    {
        base.OnDetachedFromWindow();
        Input.TextChanged -= OnInputTextChanged;
    }

    private void OnInputTextChanged(object? sender, TextChangedEventArgs e)
    {
        var text = e.Text?.ToString();
        var placeHolder = MakePlaceHolder(text);

        // A null result, meaning the text outgrew the template, keeps whatever hint was shown
        // last.
        if (!string.IsNullOrEmpty(placeHolder))
        {
            _placeHolderTextView.Text = placeHolder;
        }

        _placeHolderTextView.SetTextColor(string.IsNullOrEmpty(text) ? _emptyPlaceholderColor : _filledPlaceholderColor);
    }

    /// <summary>
    /// Overlays the typed text on the template. With template "ABCDEF" and text "12", typedLength
    /// is 2, the tail from index 2 is "CDEF" and the result is "12CDEF". Text of 6 characters
    /// returns itself, and text of 7 returns null.
    /// </summary>
    private string MakePlaceHolder(string text)
    {
        var typedLength = text?.Length ?? 0;
            
        if (typedLength > _initialPlaceholder.Length)
        {
            return null;
        }

        var stringToCut = _initialPlaceholder.Substring(typedLength, _initialPlaceholder.Length - typedLength);
        return text + stringToCut;
    }
}
