/*
 * Lets the user pick one cancellation reason from a fixed list and add a commentary, then packs
 * both into a Result. OnItemSelected marks the chosen row, stores it in SelectedItem and triggers
 * OnItemSelectedCommand. SelectedItem and ReasonDescription both raise IsCanProceed changes, and
 * GetResult returns a Result only while IsCanProceed holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Profile.Orders.Dto;

namespace Lanmerio.Common.Profile.Orders
{
    [RequiresAuthorization]
    public sealed class AskForOrderCancellationReasonViewModel : ScreenViewModel
    {
        /// <summary>
        /// Backing field for SelectedItem; it stays null until an item is picked, so IsCanProceed
        /// starts false.
        /// </summary>
        private SelectionItemViewModel<CancellationReasonDto>? _selectedItem;
        public readonly UICommand OnItemSelectedCommand = new UICommand();

        public AskForOrderCancellationReasonViewModel(PossibleOrderCancellationReasonsDto reasons)
        {
            // Every reason becomes a row that starts unselected, kept in the DTO's order, so an
            // index passed to OnItemSelected maps straight onto Reasons.
            Items = reasons.Reasons
                .Select(r => new SelectionItemViewModel<CancellationReasonDto>(item: r, selected: false))
                .ToList();
        }

        public string ScreenTitle => "Укажите, пожалуйста, причину отмены";

        public string TextEditHint => "Напишите комментарий";

        public string ProceedButtonText => "Отменить заказ";

        public int MaxTextLength => 255;

        public IReadOnlyList<SelectionItemViewModel<CancellationReasonDto>> Items { get; }

        public SelectionItemViewModel<CancellationReasonDto>? SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                _selectedItem = value;
                // SelectedIndex and IsCanProceed are computed from this field and have no setters
                // of their own, so their changes are announced here.
                RaisePropertyChanged(nameof(SelectedIndex));
                RaisePropertyChanged(nameof(IsCanProceed));
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        public int SelectedIndex => Items.IndexOf(SelectedItem);

        /// <summary>
        /// Needs a selection and, when that reason demands commentary, a non-empty
        /// ReasonDescription, where whitespace counts. Example: an obligatory reason with empty
        /// text gives false, and typing one character makes it true; a non-obligatory reason is
        /// true at once.
        /// </summary>
        public bool IsCanProceed => SelectedItem is { } selection &&
                                    (!selection.Item.IsCommentaryObligatory || ReasonDescription.Length > 0);

        private string _reasonDescription = string.Empty;

        public string ReasonDescription
        {
            get => _reasonDescription;
            set
            {
                if (string.Equals(_reasonDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _reasonDescription = value;
                RaisePropertyChanged(nameof(IsCanProceed));
                RaisePropertyChanged(nameof(ReasonDescription));
            }
        }

        public void OnItemSelected(int index)
        {
            // Precondition: index must lie within Items; otherwise the loop still clears every row
            // and Items[index] then throws.
            for (var i = 0; i < Items.Count; i++)
            {
                Items[i].Selected = index == i;
            }

            SelectedItem = Items[index];
            OnItemSelectedCommand.Trigger();
        }

        public Result? GetResult()
        {
            if (!IsCanProceed)
            {
                return null;
            }

            return new Result(SelectedItem!.Item, ReasonDescription);
        }

        public sealed class Result
        {
            public Result(CancellationReasonDto cancellationReason, string commentary)
            {
                CancellationReason = cancellationReason;
                Commentary = commentary;
            }

            public CancellationReasonDto CancellationReason { get; }

            public string Commentary { get; }
        }
    }
}
