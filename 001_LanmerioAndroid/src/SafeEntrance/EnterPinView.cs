/*
 * Builds a numeric keypad in code and only reports taps through its three events, holding no PIN
 * itself. Listeners keep the entered digits. The constructor makes three horizontal rows for 1 to
 * 9, then a last row of biometry, 0 and delete. BiometryButtonVisibility shows or hides the
 * biometry button.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Lanmerio.Android.SafeEntrance;

/// <summary>
/// The PIN keypad: digits 1-9 and 0, delete, and the biometry button shown when biometry can be
/// used.
/// </summary>
public class EnterPinView : LinearLayout
{
    private readonly Button _biometryButton;

    public EnterPinView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Orientation = Orientation.Vertical;

        LinearLayout row = null;
        for (var i = 1; i <= 9; i++)
        {
            // A new row starts at i = 1, 4 and 7, so row is set before its first AddView and each
            // row holds three digits.
            if ((i - 1) % 3 == 0)
            {
                row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
                AddView(row);
            }
            row.AddView(NumberButton(context, i));
        }

        var lastRow = new LinearLayout(context) { Orientation = Orientation.Horizontal };
        // Invisible, not Gone, keeps the button's space, so 0 stays in the middle column whether
        // biometry is shown or not.
        _biometryButton = new Button(context) { Visibility = ViewStates.Invisible };
        _biometryButton.Click += (_, _) => BiometryButtonPressed?.Invoke(this, EventArgs.Empty);
        var removeButton = new Button(context) { Text = "⌫" };
        removeButton.Click += (_, _) => RemoveButtonPressed?.Invoke(this, EventArgs.Empty);
        lastRow.AddView(_biometryButton);
        lastRow.AddView(NumberButton(context, 0));
        lastRow.AddView(removeButton);
        AddView(lastRow);
    }

    public event EventHandler<int> NumberButtonPressed;

    public event EventHandler RemoveButtonPressed;

    public event EventHandler BiometryButtonPressed;

    public bool BiometryButtonVisibility
    {
        get => _biometryButton.Visibility == ViewStates.Visible;
        set => _biometryButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
    }

    private Button NumberButton(Context context, int number)
    {
        var button = new Button(context) { Text = number.ToString() };
        // Each lambda captures its own number, so a tap on the 7 button raises NumberButtonPressed
        // with 7.
        button.Click += (_, _) => NumberButtonPressed?.Invoke(this, number);
        return button;
    }
}
