/*
 * Shows a row of circular pin indicators, one per entry in Pins, each drawn as an outline, a
 * filled circle or an error outline according to its CodeStates value. Setting Pins reuses the
 * existing indicator views, then appends or removes views so the count matches the array. An
 * optional numeric keypad is built the first time a handler subscribes to either keypad event, and
 * it raises those events for digit and delete presses.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.SafeEntrance.Enums;

namespace Lanmerio.Android.Controls;

public class PinArea : LinearLayout
{
    /// <summary>
    /// Built once by the static constructor, and every instance and pin view in the process shares
    /// these same drawable objects.
    /// </summary>
    private static readonly Drawable _defaultDrawable;
    private static readonly GradientDrawable _errorDrawable;
    private static readonly GradientDrawable _pinDrawable;

    private CodeStates[] _pins = null!;
    private LinearLayout _container = null!;
    private FrameLayout _wrapper = null!;
    private LinearLayout? _keypad;
    /// <summary>
    /// Backing delegates for the custom events. The key click lambdas read them at click time, so
    /// handlers added after the keypad exists still fire.
    /// </summary>
    private EventHandler<int>? _numberClicked;
    private EventHandler? _deleteNumberClicked;

    static PinArea()
    {
        _defaultDrawable = GetDefaultView();
        _errorDrawable = GetErrorView();
        _pinDrawable = GetFillCircle();
    }

    protected PinArea(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) => Initialize();
    public PinArea(Context context) : base(context) => Initialize();
    public PinArea(Context context, IAttributeSet? attrs) : base(context, attrs) => Initialize();
    public PinArea(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) => Initialize();
    public PinArea(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) => Initialize();

    private void Initialize()
    {
        // -1 is MATCH_PARENT and -2 is WRAP_CONTENT, so the wrapper fills the control and the pin
        // row keeps its natural size, centred inside it.
        var wrapper = _wrapper = new FrameLayout(Context!) { LayoutParameters = new LayoutParams(-1, -1) };

        _container = new LinearLayout(Context!)
        {
            Orientation = Orientation.Horizontal,
            LayoutParameters = new FrameLayout.LayoutParams(-2, -2) { Gravity = GravityFlags.Center }
        };
        wrapper.AddView(_container);

        this.AddView(wrapper);
    }

    /// <summary>
    /// A digit pressed on the keypad. The keypad shows below the pins once something listens to
    /// it or to OnDeleteNumberClicked.
    /// </summary>
    public event EventHandler<int> OnNumberClicked
    {
        add
        {
            // The keypad is built before the handler is stored. Removing a handler never removes
            // the keypad.
            EnsureKeypad();
            _numberClicked += value;
        }
        remove => _numberClicked -= value;
    }

    /// <summary>
    /// The keypad's delete key, which removes the last digit.
    /// </summary>
    public event EventHandler OnDeleteNumberClicked
    {
        add
        {
            EnsureKeypad();
            _deleteNumberClicked += value;
        }
        remove => _deleteNumberClicked -= value;
    }

    /// <summary>
    /// Digits 1 to 9 in three rows, then 0 and the delete key.
    /// </summary>
    private void EnsureKeypad()
    {
        // Keeps the keypad to a single copy when both events, or several handlers, subscribe.
        if (_keypad != null)
            return;

        // Switching to vertical stacks the keypad under the pins. The wrapper drops from full
        // height to wrap content so the keypad has room.
        Orientation = Orientation.Vertical;
        _wrapper.LayoutParameters = new LayoutParams(-1, -2);
        _keypad = new LinearLayout(Context!) { Orientation = Orientation.Vertical };
        for (var row = 0; row < 3; row++)
        {
            var rowLayout = AddKeypadRow();
            // row * 3 + column gives 1, 2, 3 on row 0, then 4 to 6, then 7 to 9 on row 2.
            for (var column = 1; column <= 3; column++)
                AddDigitKey(rowLayout, row * 3 + column);
        }

        var lastRow = AddKeypadRow();
        // An empty weighted cell takes the first third of the row, so 0 sits under 8 and delete
        // sits under 9.
        lastRow.AddView(new Space(Context!), new LayoutParams(0, -2, 1f));
        AddDigitKey(lastRow, 0);
        var deleteKey = new Button(Context!) { Text = "\u232B" };
        deleteKey.Click += (_, _) => _deleteNumberClicked?.Invoke(this, EventArgs.Empty);
        lastRow.AddView(deleteKey, new LayoutParams(0, -2, 1f));

        this.AddView(_keypad, new LayoutParams(-1, -2));
    }

    private LinearLayout AddKeypadRow()
    {
        var rowLayout = new LinearLayout(Context!) { Orientation = Orientation.Horizontal };
        _keypad!.AddView(rowLayout, new LayoutParams(-1, -2));
        return rowLayout;
    }

    private void AddDigitKey(LinearLayout rowLayout, int digit)
    {
        var key = new Button(Context!) { Text = digit.ToString() };
        key.Click += (_, _) => _numberClicked?.Invoke(this, digit);
        // A width of 0 with weight 1 gives each of a row's three cells an equal share of its
        // width.
        rowLayout.AddView(key, new LayoutParams(0, -2, 1f));
    }

    public CodeStates[] Pins
    {
        get => _pins;
        set
        {
            _pins = value;
            UpdateChildren(value);
        }
    }

    private void UpdateChildren(CodeStates[] value)
    {
        // An empty array clears every view. The count check below then finds 0 == 0 and refreshes
        // nothing.
        if (value.Length == 0)
            _container.RemoveAllViews();

        int childrenCount = _container.ChildCount;
        int pinsValueLength = value.Length;

        if(childrenCount == pinsValueLength)
        {
            RefreshPins(value, pinsValueLength);
            return;
        }

        if(childrenCount < pinsValueLength)
        {
            // More pins than views: the existing views are updated and new ones are appended.
            RefreshAndTrimPins(value, childrenCount, pinsValueLength);
            return;
        }

        if (childrenCount > pinsValueLength)
        {
            // Fewer pins than views: the kept views are updated and the extra ones are dropped.
            RefreshEndExpandPins(value, childrenCount, pinsValueLength);
        }
    }

    private void RefreshPins(CodeStates[] value, int pinsValueLength)
    {
        for (int i = 0; i < pinsValueLength; i++)
            ChangeItemDrawable(value, i);
    }

    private void RefreshEndExpandPins(CodeStates[] value, int childrenCount, int pinsValueLength)
    {
        for (int i = 0; i < childrenCount; i++)
        {
            if (i < pinsValueLength)
                ChangeItemDrawable(value, i);
            else
                _container.RemoveViewAt(pinsValueLength);
        }
    }

    private void RefreshAndTrimPins(CodeStates[] value, int childrenCount, int pinsValueLength)
    {
        for (int i = 0; i < pinsValueLength; i++)
        {
            if (i < childrenCount)
            {
                ChangeItemDrawable(value, i);
            }
            else
            {
                // With 2 children and 4 pins, indices 0 and 1 are updated and views for 2 and 3
                // are created and appended in order.
                var imageView = CreatePinImage(value[i]);
                _container.AddView(imageView);
            }
        }
    }

    private void ChangeItemDrawable(CodeStates[] value, int i)
    {
        // The container is expected to hold only the ImageViews made by CreatePinImage, and any
        // other child type stops the update.
        if (_container.GetChildAt(i) is not ImageView imageView)
            throw new InvalidOperationException("View of unexpected type in hierarchy");

        imageView.SetImageDrawable(GetDrawableForState(value[i]));
    }

    private ImageView CreatePinImage(CodeStates state)
    {
        var imageView = new ImageView(Context);
        imageView.SetImageDrawable(GetDrawableForState(state));

        // Each pin is a 16 by 16 square with 14 on each side, all passed through Converter.DpToPx,
        // so one pin takes 44 of those units of row width.
        imageView.LayoutParameters = new LayoutParams(Converter.DpToPx(16), Converter.DpToPx(16))
        {
            LeftMargin = Converter.DpToPx(14),
            RightMargin = Converter.DpToPx(14),
        };

        return imageView;
    }

    private static Drawable GetDrawableForState(CodeStates state)
    {
        // A CodeStates value outside these three cases throws instead of leaving a pin blank.
        return state switch
        {
            CodeStates.Default => _defaultDrawable,
            CodeStates.Full => _pinDrawable,
            CodeStates.Error => _errorDrawable,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, null),
        };
    }

    private static GradientDrawable GetDefaultView()
    {
        return GetStrokeCircleForColor(new Color(240, 243, 247));
    }

    private static GradientDrawable GetErrorView()
    {
        return GetStrokeCircleForColor(new Color(255, 59, 47));
    }

    private static GradientDrawable GetStrokeCircleForColor(Color color)
    {
        var view = new GradientDrawable();
        view.SetShape(ShapeType.Oval);
        // The stroke width is 3 pixels with no fill, which draws a hollow ring.
        view.SetStroke(3, color);
        return view;
    }

    private static GradientDrawable GetFillCircle()
    {
        var view = new GradientDrawable();
        view.SetShape(ShapeType.Oval);
        // A solid fill with no stroke marks an entered digit.
        view.SetColor(new Color(255, 5, 34));
        return view;
    }
}
