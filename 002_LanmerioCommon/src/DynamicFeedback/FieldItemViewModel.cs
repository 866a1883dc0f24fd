/*
 * Holds the state of one input field of a dynamic feedback form, built from a FeedbackFieldDto and
 * a FieldType. The constructor sets the length limit, the input mask and the email or phone flags
 * once, and Mask and FieldType do not change after that. Property setters do nothing when the
 * value is unchanged, and they also notify dependent properties such as Hint and the validity
 * flags. An EBinding runs the input check as Text changes. Outside code can also set Error and
 * ErrorText through the Show methods and RemoveError.
 */
using EBind;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Controls.ListPicker;
using Lanmerio.Common.DynamicFeedback.Responses;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;

namespace Lanmerio.Common.DynamicFeedback
{
    public class FieldItemViewModel : BaseItemViewModel
    {
        public readonly FieldType FieldType;
        private string _hint;
        public bool? BoolResult;
        
        public bool HasEmailMask;
        public bool HasPhoneMask;
        private string _text = string.Empty;
        /// <summary>
        /// Used as the limit for any field type that the constructor's switch does not list.
        /// </summary>
        private int _maxLength = 5000;
        private List<ListPickerItemViewModel> _datePickerItems  = new List<ListPickerItemViewModel>();
        private string _errorText = string.Empty;
        
        public FieldItemViewModel(FieldType fieldType, FeedbackFieldDto fieldDto)
        {
            FieldType = fieldType;
            _hint = fieldDto.NameFos ?? "";
            EnglishName = fieldDto.EnglishName ?? "";
            Position = fieldDto.Position;
            Binding = fieldDto.Binding;
            Display = fieldDto.Display;
            
            // Only the three sized text types override the 5000 default. For example, TextField250
            // gives 250, and every other type keeps the current value.
            MaxLength = fieldType switch
            {
                FieldType.TextField50 => 50,
                FieldType.TextField250 => 250,
                FieldType.TextField500 => 500,
                _ => MaxLength
            };
            
            // Date types get their date masks here, but a phone mask from the DTO then replaces
            // whatever was chosen.
            Mask = fieldType switch
            {
                FieldType.Date => PersonalCabinetConstants.DateFeedbackMask,
                FieldType.DateTime => PersonalCabinetConstants.DateTimeFeedbackMask,
                _ => string.Empty
            };
            
            // A null DTO mask matches neither pattern, so the field keeps its type-based mask and
            // both flags stay false.
            if (fieldDto.Mask is Responses.Mask.PhoneMask)
            {
                Mask = PersonalCabinetConstants.PhoneMask;
                HasPhoneMask = true;
            }
            
            // Email fields get no input mask, so HasAnyMask stays false for them. The flag only
            // turns on the format check in CheckForErrorsOnInputText.
            if (fieldDto.Mask is Responses.Mask.EmailMask)
            {
                HasEmailMask = true;   
            }
            
            // Calls CheckForErrorsOnInputText with the current Text when Text changes. The binding
            // is kept in Disposables together with the view model's other subscriptions.
            new EBinding()
                .Add(() => CheckForErrorsOnInputText(Text))
                .AddTo(Disposables);
        }
        /// <summary>
        /// Required fields show an asterisk after the hint: with Binding true, a stored hint "Name"
        /// reads back as "Name*". The stored value stays without the asterisk.
        /// </summary>
        public string Hint
        {
            get => Binding ? _hint + "*" : _hint;
            set
            {
                if (string.Equals(_hint, value))
                {
                    return;
                }

                _hint = value;
                RaisePropertyChanged();
            }
        }
        
        public long Position { get; }
        
        public string EnglishName { get; }

        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value))
                {
                    return;
                }

                _text = value;
                // Both validity flags are computed from Text, so they are announced together with
                // Text itself.
                RaisePropertyChanged(nameof(IsEmailValid));
                RaisePropertyChanged(nameof(IsPhoneValid));
                RaisePropertyChanged();
            }
        }
        
        public int MaxLength
        {
            get => _maxLength;
            set
            {
                if (_maxLength == value)
                {
                    return;
                }

                _maxLength = value;
                RaisePropertyChanged();
            }
        }
        
        public string Mask { get; }

        public bool HasAnyMask => !string.IsNullOrEmpty(Mask);

        /// <summary>
        /// Empty text counts as valid, so a missing value is left to the separate required check
        /// and is not reported as an email error.
        /// </summary>
        public bool IsEmailValid => string.IsNullOrEmpty(Text) || Text.IsValidEmail();
        
        public bool IsPhoneValid => string.IsNullOrEmpty(Text) || Text.IsValidPhone();
        
        /// <summary>
        /// Compared by reference. Assigning a different list that holds the same items still raises
        /// changes, including for HasSelectedItemInListPicker.
        /// </summary>
        public List<ListPickerItemViewModel> ListPickerItemViewModels
        {
            get => _datePickerItems;
            set
            {
                if (Equals(_datePickerItems, value))
                {
                    return;
                }

                _datePickerItems = value;
                RaisePropertyChanged(nameof(HasSelectedItemInListPicker));
                RaisePropertyChanged();
            }
        }
        
        public bool HasSelectedItemInListPicker => ListPickerItemViewModels.Any(x => x.Selected);
        private bool binding;
        
        /// <summary>
        /// Marks the field as required. The setter also notifies Hint, because the asterisk depends
        /// on this value.
        /// </summary>
        public bool Binding
        {
            get => binding;
            set
            {
                if (binding == value)
                {
                    return;
                }

                binding = value;
                RaisePropertyChanged(nameof(Hint));
                RaisePropertyChanged();
            }
        }

        private bool display;
        
        public bool Display
        {
            get => display;
            set
            {
                if (display == value)
                {
                    return;
                }

                display = value;
                RaisePropertyChanged();
            }
        }
        
        private bool error;
        /// <summary>
        /// Both setters are private, so Error and ErrorText change only in pairs, through the Show
        /// methods and RemoveError.
        /// </summary>
        public bool Error
        {
            get => error;
            private set
            {
                if (error == value)
                {
                    return;
                }

                error = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorText
        {
            get => _errorText;
            private set
            {
                if (string.Equals(_errorText, value))
                {
                    return;
                }

                _errorText = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Copies the chosen text into Text, which runs the input check. It then clears Selected on
        /// every item and marks the first item whose text matches. If several items share that
        /// text, only the first is marked; if none match, no item stays selected.
        /// </summary>
        public void OnListItemSelected(ListPickerItemViewModel selectedListPickerItemViewModel)
        {
            Text = selectedListPickerItemViewModel.Text;
            
            ListPickerItemViewModels.ForEach(j => j.Selected = false);
            var selected = ListPickerItemViewModels.FirstOrDefault(x => x.Text == selectedListPickerItemViewModel.Text);
            if (selected != null)
            {
                selected.Selected = true;
            }
        }

        public void ShowNotFillError()
        {
            Error = true;
            ErrorText = "Поле не заполнено полностью";
        }
        public void ShowRequiredError()
        {
            Error = true;
            ErrorText = "Поле обязательное";
        }

        public void ShowMaxLenghtReachedError()
        {
            Error = true;
            // The message ends with the current limit, for example 50 for a TextField50 field.
            ErrorText = $"Предел символов: {MaxLength}";
        }

        public void ShowEmailError()
        {
            Error = true;
            ErrorText = "Проверьте формат почты";
        }

        public void RemoveError()
        {
            Error = false;
            ErrorText = string.Empty;
        }
        
        /// <summary>
        /// Clears any previous error first, so an error set earlier through the Show methods also
        /// disappears on the next edit. Text exactly at MaxLength reports the limit and skips the
        /// email check. For example, 250 characters in a TextField250 field show the limit error
        /// even when an email mask is set.
        /// </summary>
        private void CheckForErrorsOnInputText(string text)
        {
            RemoveError();
            if (text.Length == MaxLength)
            {
                ShowMaxLenghtReachedError();
                return;
            }
            
            if (HasEmailMask && !IsEmailValid)
            {
                ShowEmailError();
            }
        }
    }
}
