/*
 * Provides a custom layout, usable from layout XML, with a category field and a topic field, each
 * an edit text inside a TextInputLayout. The constructor only inflates the layout and finds the
 * four views. Setup must then be called with the view model and a lifecycle owner: it copies the
 * hints and binds each field's text to its item view model. Tapping a field loads fresh items,
 * marks the one matching the current text as selected, and asks the view model to open a picker.
 * Text changes report the choice back, and a new category enables the topic field and clears the
 * topic.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

using AndroidX.ConstraintLayout.Widget;
using AndroidX.Lifecycle;

using Lanmerio.Android.Base;
using Lanmerio.Common.Controls.ListPicker;
using Lanmerio.Common.DynamicFeedback;

using Google.Android.Material.TextField;

using Java.Interop;

using System;
using System.Linq;

namespace Lanmerio.Android.DynamicFeedback;

// Keep the attribute for C#, add Android.Runtime.Register attribute so it can be used in AXML
[Register("lanmerio.DynamicFeedbackCategoriesWidget")]
public class CategoriesAndTopicsWidget : ConstraintLayout
{
    /// <summary>
    /// Assigned in Setup and null until then; only the click handlers created there read it.
    /// </summary>
    private DynamicFeedbackViewModel _dynamicFeedbaclViewModel;
    private readonly TextInputLayout _categoryTextInputLayout;
    private readonly TextInputEditText _categoryEditText;

    private readonly TextInputLayout _topicTextInputLayout;
    private readonly TextInputEditText _topicEditText;

    /// <summary>
    /// Used by the Android runtime when it wraps an existing Java object; no inflation runs here,
    /// so the readonly view fields stay null on this path.
    /// </summary>
    protected CategoriesAndTopicsWidget(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
        transfer)
    {
    }

    public CategoriesAndTopicsWidget(Context context) : this(context, null)
    {
    }

    public CategoriesAndTopicsWidget(Context context, IAttributeSet attrs) : this(context, attrs, 0)
    {
    }

    /// <summary>
    /// Inflates with this view as the root, so the looked-up views are children of the widget;
    /// every lookup assumes the layout defines that id.
    /// </summary>
    public CategoriesAndTopicsWidget(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        var view = View.Inflate(context, Resource.Layout.dynamic_feedback_categories_layout, this);
        
        _categoryTextInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.categoryTextInputLayout);
        _categoryEditText = view.FindViewById<TextInputEditText>(Resource.Id.categoryInput);

        _topicTextInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.topicTextInputLayout);
        _topicEditText = view.FindViewById<TextInputEditText>(Resource.Id.topicInput);

    }

    /// <summary>
    /// Call once after construction: each call creates a new EBinding and adds another set of
    /// handlers to the same views.
    /// </summary>
    public void Setup(DynamicFeedbackViewModel dynamicFeedbackViewModel, ILifecycleOwner viewLifecycleOwner)
    {
        _dynamicFeedbaclViewModel = dynamicFeedbackViewModel;
        var categoryVm = dynamicFeedbackViewModel.CategoryItemViewModel;
        var topicVm = dynamicFeedbackViewModel.TopicItemViewModel;
        
        _categoryTextInputLayout.Hint = categoryVm.Hint;
        _topicTextInputLayout.Hint = topicVm.Hint;
        // The topic field stays disabled until a category exists; the category TextChanged handler
        // below refreshes this flag.
        _topicEditText.Enabled = dynamicFeedbackViewModel.CategorySelected;
        var eBinding = new EBind.EBinding();

        eBinding.Add(() => _categoryEditText.Text == categoryVm.Text);
        eBinding.Add(() => _topicEditText.Text == topicVm.Text);
        // Items are reloaded on every tap; FirstOrDefault marks only the first item whose text
        // equals the field, and marks none when the field is empty or matches nothing.
        eBinding.Add(_categoryEditText, "Click", (() => {
            // load categories
            categoryVm.ListPickerItemViewModels = _dynamicFeedbaclViewModel.GetItemsForCategories();
            var selectedItem = categoryVm.ListPickerItemViewModels
                                         .FirstOrDefault(x => x.Text == _categoryEditText.Text);
            if(selectedItem is not null)
            {
                selectedItem.Selected = true;
            }
            dynamicFeedbackViewModel.OnListPickerClicked(categoryVm);
        }));
        eBinding.Add(_categoryEditText, "TextChanged", () => {
            // Empty text is skipped, so clearing the field never reports a category.
            if(!string.IsNullOrEmpty(_categoryEditText.Text))
            {
                dynamicFeedbackViewModel.OnCategorySelected(new ListPickerItemViewModel(_categoryEditText.Text, true));
                _topicEditText.Enabled = dynamicFeedbackViewModel.CategorySelected;
                // A new category resets the topic text to empty, and the topic handler below skips
                // empty text, so this reset reports no topic.
                topicVm.Text = string.Empty;
            }
        });

        //tema
        eBinding.Add(_topicEditText, "Click", (() => {
            // load topics
            topicVm.ListPickerItemViewModels = _dynamicFeedbaclViewModel.GetItemsForTopics();
            var selectedItem = topicVm.ListPickerItemViewModels
                                         .FirstOrDefault(x => x.Text == _topicEditText.Text);
            if(selectedItem is not null)
            {
                selectedItem.Selected = true;
            }
            dynamicFeedbackViewModel.OnListPickerClicked(topicVm);
        }));
        eBinding.Add(_topicEditText, "TextChanged", () => {
            if(!string.IsNullOrEmpty(_topicEditText.Text))
            {
                dynamicFeedbackViewModel.OnTopicSelected(new ListPickerItemViewModel(_topicEditText.Text, true));
            }
        });

        // Ties the binding's disposal to the given lifecycle owner's destruction.
        eBinding.AutoDisposeOnDestroy(viewLifecycleOwner);
    }
}
