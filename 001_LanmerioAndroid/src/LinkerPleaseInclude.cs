/*
 * Gathers, in one class, code that subscribes to events and reads or writes properties on Android
 * widgets, data-binding interfaces, a value animator, an input-mask listener, a RecyclerView and a
 * swipe layout, so that the app's own code references those members. Each Include overload stands
 * alone and uses no shared state. Most handlers assign a value back to itself and leave it
 * unchanged.
 */
using System.Collections.Specialized;
using InputMask;
using System.ComponentModel;
using System.Windows.Input;
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.Card;
using Google.Android.Material.Tabs;
using Google.Android.Material.TextField;

using Android.App;
using Android.OS;
using Android.Widget;
using Appmetrica;
using AX = AndroidX;
using System;
using Lanmerio.Android;

namespace Lanmerio.Android;
/// <summary>
/// Linker include stuff here early
/// if not, just delete that class an his dependencies
/// </summary>
public class LinkerPleaseInclude
{
	/// <summary>
	/// Writing empty strings keeps both Console write methods referenced; WriteLine still outputs a
	/// line terminator.
	/// </summary>
	public void Include(ConsoleColor color)
	{
		Console.Write(string.Empty);
		Console.WriteLine(string.Empty);
	}

	public void Include(global::Android.Widget.Button button) 
	{
		// Appending an empty string leaves Text unchanged, so the handler only exercises the Click
		// event and the Text getter and setter.
		button.Click += (s, e) => { button.Text = button.Text + ""; };
	}

	public void Include(global::Android.Widget.CheckBox checkBox)
	{
		checkBox.CheckedChange += (sender, args) => { checkBox.Checked = !checkBox.Checked;};
	}

	public void Include(global::Android.Widget.Switch @switch)
	{
		@switch.CheckedChange += (sender, args) => { @switch.Checked = !@switch.Checked;};
	}

	public void Include(global::Android.Views.View view) 
	{
		// The Click and Touch handlers rewrite ContentDescription with its own value.
		view.Click += (s, e) => { view.ContentDescription = view.ContentDescription + string.Empty; };
		view.Touch += (s, e) => { view.ContentDescription = view.ContentDescription + string.Empty; };
		// Activated is flipped once when this method runs, so calling it changes the view's
		// activated state.
		view.Activated = !view.Activated;
	}

	public void Include(AppCompatSpinner spinner) 
	{
		// The handlers are empty; only the three event subscriptions matter.
		spinner.ItemSelected += (sender, args) => { };
		spinner.ItemClick += (sender, args) => { };
		spinner.ItemLongClick += (sender, args) => { };
	}

	public void Include(global::Android.Widget.TextView text) 
	{
		// Each handler sets Text to its current value, covering the Text getter, the setter and
		// three text events.
		text.AfterTextChanged += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.TextChanged += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.EditorAction += (sender, args) => { text.Text = string.Empty + text.Text; };
		// Hint is reassigned at once to its own value rather than inside a handler.
		text.Hint = string.Empty + text.Hint;
	}

	public void Include(TextInputEditText text) 
	{
		// Same pattern as the TextView overload, applied to the Material text field type.
		text.AfterTextChanged += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.TextChanged += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.EditorAction += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.Hint = string.Empty + text.Hint;
	}

	public void Include(global::Android.Widget.CheckedTextView text)
	{
		text.AfterTextChanged += (sender, args) => { text.Text = string.Empty + text.Text; };
		text.Hint = string.Empty + text.Hint;
	}

	public void Include(global::Android.Widget.CompoundButton cb) 
	{
		cb.CheckedChange += (sender, args) => { cb.Checked = !cb.Checked;};
	}

	public void Include(global::Android.Widget.SeekBar sb) 
	{
		sb.ProgressChanged += (sender, args) => { sb.Progress = sb.Progress + 1; };
	}

	public void Include(RadioGroup radioGroup) 
	{
		// Check is passed the id the event just reported, so the group's selection is left as it
		// is.
		radioGroup.CheckedChange += (sender, args) => { radioGroup.Check(args.CheckedId); };
	}

	public void Include(global::Android.Widget.RadioButton radioButton) 
	{
		radioButton.CheckedChange += (sender, args) => { radioButton.Checked = args.IsChecked; };
	}

	public void Include(global::Android.Widget.RatingBar ratingBar) 
	{
		ratingBar.RatingBarChange += (sender, args) => { ratingBar.Rating = 0 + ratingBar.Rating; };
	}

	public void Include(global::Android.App.Activity act) 
	{
		// The += with an empty string leaves the title text as it was but uses both the Title
		// getter and the setter.
		act.Title += string.Empty;
	}

	public void Include(INotifyCollectionChanged changed) 
	{
		// The interpolated string reads each listed event-args property and is then discarded.
		changed.CollectionChanged += (s, e) => { var _ = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}"; };
	}

	public void Include(ICommand command) 
	{
		// Runs the command with a null parameter whenever its can-execute state changes and
		// CanExecute(null) returns true.
		command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
	}

	public void Include(INotifyPropertyChanged changed) 
	{
		changed.PropertyChanged += (sender, e) => { var _ = e.PropertyName; };
	}

	public void Include(ValueAnimator animator) 
	{
		// The parameter is replaced by a new OfArgb animator, so the instance passed in is not
		// configured; the setters below apply to the new one.
		animator = ValueAnimator.OfArgb(0);
		animator.SetDuration(0);
		animator.SetInterpolator(null);
		animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
		animator.Update += (s, e) => { };
		animator.RepeatCount = -1;
	}

	public void Include(TabLayout tabLayout) 
	{
		void OnTabLayoutClick (object sender, EventArgs e)
		{
			if (e == null)
				return;
		}

		// Removing before adding keeps this handler attached at most once, even when the method
		// runs several times on the same tabLayout.
		tabLayout.Click -= OnTabLayoutClick;
		tabLayout.Click += OnTabLayoutClick;
	}

	public void Include(MaskedTextChangedListener.CompanionObject companion)
	{
		// InstallOn receives a new EditText built on the application context, an empty mask string
		// and a no-op value listener.
		companion.InstallOn(new global::Android.Widget.EditText(global::Android.App.Application.Context), "", new ValueListener((b, s, arg3) => { }));
	}

	public void Include(MaskedTextChangedListener listener)
	{
		listener.Autocomplete = false;
		listener.ValueListener = new ValueListener((b, s, arg3) => { });
	}

	public void Include(RecyclerView recyclerView)
	{
		new object();
		// Sets a linear layout manager on the list and reads it back.
		recyclerView.SetLayoutManager(new LinearLayoutManager(Application.Context));
		recyclerView.GetLayoutManager();
	}

	public void Include(AppmetricaLoaderService appmetricaLoaderService)
	{
		new AppmetricaLoaderService();
	}

	/// <summary>
	/// Built with two null arguments whenever a LinkerPleaseInclude instance is created.
	/// </summary>
	readonly Com.Zerobranch.Layout.SwipeLayout _swipeLayout = new(null, null);
}
