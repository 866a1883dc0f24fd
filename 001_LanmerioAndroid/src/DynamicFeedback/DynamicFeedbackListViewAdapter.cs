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
    /// <summary>
    /// Builds one view per form field, choosing the control from the field type.
    /// </summary>
    public class DynamicFeedbackListViewAdapter : VariableItemsListViewAdapter<DynamicFeedbackViewModel, FieldItemViewModel>
    {
        public DynamicFeedbackListViewAdapter(Context context, DynamicFeedbackViewModel viewModel, ICollection<FieldItemViewModel> itemViewModels, ILifecycleOwner viewLifecycleOwner) : base(context, viewModel, itemViewModels, viewLifecycleOwner)
        {
        }

        protected override View GetViewFromType(ViewGroup container, FieldItemViewModel fieldItemViewModel)
        {
            switch (fieldItemViewModel.FieldType)
            {
                // A checkbox only gets its hint as text; no value binding is set up here.
                case FieldType.BOOL:
                    return new MaterialCheckBox(_context)
                    {
                        Text = fieldItemViewModel.Hint
                    };

                // Date and time share the same control.
                case FieldType.DATE:
                case FieldType.TIME:
                    return new DateField(_context, ViewModel, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.INTEGER:
                    return new NumericField(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.DECIMAL:
                    return new NumericField(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.LIST:
                    return new ListSelectionField(_context, ViewModel, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.STRING:
                case FieldType.PHONE:
                case FieldType.EMAIL:
                case FieldType.TEXT:
                    return new TextField(_context, fieldItemViewModel, _viewLifecycleOwner);

                // The file, warning, header and submit controls get the whole view model but not
                // the field item.
                case FieldType.FILE:
                    return new FileSelectionField(_context, ViewModel, _viewLifecycleOwner);

                case FieldType.INFO:
                    return new InfoView(_context, fieldItemViewModel, _viewLifecycleOwner);

                case FieldType.WARNING:
                    return new WarningView(_context, ViewModel, _viewLifecycleOwner);
                case FieldType.HEADER_SECTION:
                    return new HeaderView(_context, ViewModel, _viewLifecycleOwner);
                case FieldType.SUBMIT:
                    return new SendButtonView(_context, ViewModel, _viewLifecycleOwner);

                // Any field type not listed here throws, so each new server type needs its own
                // case.
                default:
                    throw new Exception("Bad type");
            }
        }
    }
}
