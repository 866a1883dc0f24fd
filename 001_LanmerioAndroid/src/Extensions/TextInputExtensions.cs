/*
 * Helpers for EditText and Material TextInputLayout. They attach click-and-focus or focus handlers
 * as DisposableDelegate subscriptions that remove their handler when disposed, toggle error text
 * and the end icon, and dim a layout. The lifecycle overload of OnClick disposes its subscriptions
 * when the owner is destroyed.
 */
using EBind;
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Lanmerio.Common.Extensions;
using Google.Android.Material.TextField;
using Lanmerio.Android.Base;
using AndroidX.Lifecycle;

namespace Lanmerio.Android.Extensions;

public static class TextInputExtensions {
    public static void OnClick(this EditText editText, Action callback, ILifecycleOwner owner) {
        editText
            .OnClick(callback)
            .AutoDisposeAll(owner, Lifecycle.Event.OnDestroy);
    }

    /// <summary>
    /// onClick runs on a click and also whenever the field gains focus; the returned list holds
    /// both subscriptions.
    /// </summary>
    public static ICollection<IDisposable> OnClick(this EditText editText, Action onClick) {
        var subscriptions = new List<IDisposable>(2);

        editText.Click += new DisposableDelegate<EventHandler>((_, _) => {
            onClick.Invoke();
        }, d => editText.Click -= d).AddTo(subscriptions);

        editText.FocusChange += new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>((_, e) => {
            if (e.HasFocus) {
                onClick.Invoke();
            }
        }, d => editText.FocusChange -= d).AddTo(subscriptions);

        return subscriptions;
    }

    public static void SetError(this TextInputLayout textInputLayout, string error, bool isVisible) {
        if (isVisible) {
            // If the same error is already shown, returning early leaves the layout untouched.
            if (textInputLayout.ErrorEnabled && textInputLayout.Error == error) {
                return;
            }

            textInputLayout.Error = null!;
            textInputLayout.ErrorEnabled = true;
            textInputLayout.Error = error;
        } else {
            textInputLayout.Error = null!;
            textInputLayout.ErrorEnabled = false;
        }
    }

    public static void SetEndIconVisible(this TextInputLayout textInputLayout, bool isVisible) => textInputLayout.EndIconVisible = isVisible ? true : false;


    /// <summary>
    /// Always clears the error. The end icon is shown only when str is non-empty and isCorrect is
    /// true, so str "" with isCorrect true hides it.
    /// </summary>
    public static void SetErrorOrCorrect(this TextInputLayout textInputLayout, bool isCorrect, string str) {
        textInputLayout.Error = null!;
        textInputLayout.ErrorEnabled = false;

        if (string.IsNullOrEmpty(str)) {
            textInputLayout.EndIconVisible = false;
        } else {
            textInputLayout.EndIconVisible = isCorrect ? true : false;
        }
    }

    /// <summary>
    /// Changes only opacity, to half for disabled; the layout's enabled state is not touched.
    /// </summary>
    public static void SetEnabledAlpha(this TextInputLayout textInputLayout, bool enabled) {
        textInputLayout.Alpha = enabled ? 1f : 0.5f;
    }

    /// <summary>
    /// The handler stays attached until the returned object is disposed.
    /// </summary>
    public static IDisposable OnFocus(this EditText editText, Action<bool> onFocus) {
        var disposableDelegate = new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>((_, e) => {
            onFocus(e.HasFocus);
        }, d => editText.FocusChange -= d);
        editText.FocusChange += disposableDelegate;

        return disposableDelegate;
    }

    public static void RemoveRippleFromEndIcon(this TextInputLayout inputLayout) {
        // Expects the layout to have an end icon configured, since the lookup result is used
        // without a null check.
        var toggle = inputLayout.FindViewById<ImageButton>(Resource.Id.text_input_end_icon)!;
        
        toggle.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
    }
}
