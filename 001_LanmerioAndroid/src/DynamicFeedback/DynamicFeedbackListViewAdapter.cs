/*
 * Turns each feedback field item into a row view chosen by its FieldType, inside a list adapter
 * that can hold rows of different kinds. Each row view is given the context, and most also get the
 * item, the screen's view model or both, plus the lifecycle owner, so it can bind itself for as
 * long as the view exists. Integer and Float share one numeric control. Date and DateTime share
 * one date control, and all four text length types share one text control. File, Warning, Header
 * and SendButton rows are built from the screen view model alone, not from the item. Any type not
 * listed throws an exception.
 */
using Android.Content;
using Android.Views;
using AndroidX.Lifecycle;
using Lanmerio.Android.Common;
using Lanmerio.Android.DynamicFeedback.Controls;
using Lanmerio.Common.DynamicFeedback;
using Google.Android.Material.CheckBox;
using System;
using System.Collections.Generic;

namespace Lanmerio.Android.DynamicFeedback
{
    public class DynamicFeedbackListViewAdapter : VariableItemsListViewAdapter<DynamicFeedbackViewModel, FieldItemViewModel>
    {
        public DynamicFeedbackListViewAdapter(Context context, DynamicFeedbackViewModel viewModel, ICollection<FieldItemViewModel> itemViewModels, ILifecycleOwner viewLifecycleOwner) : base(context, viewModel, itemViewModels, viewLifecycleOwner)
        {
        }

        /// <summary>
        /// Called by the base adapter to create the view for one item; the item's FieldType alone
        /// chooses the control.
        /// </summary>
        protected override View GetViewFromType(ViewGroup container, FieldItemViewModel fieldItemViewModel)
        {
            switch (fieldItemViewModel.FieldType)
            {
                // A checkbox gets its hint as text, and each tick or clear is kept in the field's
                // BoolResult, which is what the form sends.
                case FieldType.Bool:
                    var checkBox = new MaterialCheckBox(_context)
                    {
                        Text = fieldItemViewModel.Hint
                    };
                    checkBox.CheckedChange += (_, e) => fieldItemViewModel.BoolResult = e.IsChecked;
                    return checkBox;

                case FieldType.Date:
                case FieldType.DateTime:
                    return new DateField(_context, ViewModel, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.Integer:
                    // Integer and Float build the same NumericField from the same arguments, so
                    // the type alone does not change which control is used here.
                    return new NumericField(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.Float:
                    return new NumericField(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.ListSelection:
                    return new ListSelectionField(_context, ViewModel, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.TextField50:
                case FieldType.TextField250:
                case FieldType.TextField500:
                case FieldType.TextFieldUnlimited:
                    return new TextField(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.File:
                    // The file picker, warning, header and send button are not given the field
                    // item, so any data they show comes from the shared view model.
                    return new FileSelectionField(_context, ViewModel, _viewLifecycleOwner);

                case FieldType.Info:
                    return new InfoView(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.Warning:
                    return new WarningView(_context, ViewModel, _viewLifecycleOwner);
                case FieldType.Header:
                    return new HeaderView(_context, ViewModel, _viewLifecycleOwner);
                case FieldType.SendButton:
                    return new SendButtonView(_context, ViewModel, _viewLifecycleOwner);

                default:
                    // Reached for any FieldType without a case above, so a new field type needs a
                    // matching case before it can appear in the list.
                    throw new Exception("Bad type");
            }
        }
    }
}
