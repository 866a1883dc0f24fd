/*
 * Builds a vertical column of four child views in code, and Bind keeps them in step with the view
 * model through EBind. IsReceiveMethodSelected switches between the address line and the empty
 * prompt with its button, so only one of the two groups is shown at a time. GlobalState enables
 * the view only in its Default state. Bind is called after construction with the lifecycle owner
 * whose OnDestroy disposes the bindings.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Ecom.Address;
using EBind;

namespace Lanmerio.Android.Controls
{
    /// <summary>
    /// The chosen receive method: its address, or the prompt and button to choose one; a click on
    /// the address opens the choice, the heart opens the favorites.
    /// </summary>
    public class ReceiveMethodSelectView : LinearLayout
    {
        private readonly TextView _addressText;
        private readonly TextView _emptyText;
        private readonly Button _emptyButton;
        private readonly ImageView _favoritesIcon;

        public ReceiveMethodSelectView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The children are stacked in AddView order: address, empty text, button, heart icon.
            Orientation = Orientation.Vertical;

            _addressText = new TextView(context);
            _emptyText = new TextView(context);
            _emptyButton = new Button(context);
            _favoritesIcon = new ImageView(context);
            AddView(_addressText);
            AddView(_emptyText);
            AddView(_emptyButton);
            AddView(_favoritesIcon);
        }

        public void Bind(ReceiveMethodSelectElementViewModel viewModel, ILifecycleOwner viewLifecycleOwner)
        {
            // The button text is set once and not bound, so later changes to EmptyButtonText do
            // not show.
            _emptyButton.Text = viewModel.EmptyButtonText;

            // Each equation lambda keeps the view property on its left equal to the view model
            // expression on its right. Each braced triple sends a Click to a command. The address
            // text and the empty button both trigger the same default selection command.
            new EBinding
            {
                () => _addressText.Text == viewModel.AddressText,
                () => _addressText.Visibility == Converter.BoolToVisible(viewModel.IsReceiveMethodSelected),
                () => _emptyText.Text == viewModel.EmptyText,
                () => _emptyText.Visibility == Converter.BoolToVisible(!viewModel.IsReceiveMethodSelected),
                () => _emptyButton.Visibility == Converter.BoolToVisible(!viewModel.IsReceiveMethodSelected),
                () => _favoritesIcon.Visibility == Converter.BoolToVisible(viewModel.FavoritesIconVisible),
                () => Enabled == (viewModel.GlobalState == ReceiveMethodSelectElementViewModel.GlobalVisualState.Default),
                { _addressText, nameof(_addressText.Click), () => viewModel.OpenAddressSelectionDefaultCommand.Trigger() },
                { _emptyButton, nameof(_emptyButton.Click), () => viewModel.OpenAddressSelectionDefaultCommand.Trigger() },
                { _favoritesIcon, nameof(_favoritesIcon.Click), () => viewModel.OpenFavoritesCommand.Trigger() }
            }.AutoDispose(viewLifecycleOwner, Lifecycle.Event.OnDestroy);
        }
    }
}
