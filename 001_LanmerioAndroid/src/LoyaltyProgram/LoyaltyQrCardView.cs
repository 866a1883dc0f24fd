using Android.Content;
using Android.Util;
using Android.Widget;

namespace Lanmerio.Android.LoyaltyProgram
{
    /// <summary>
    /// The loyalty card: its title, its number and the button that saves it to the wallet; a
    /// blocked card is shown dimmed.
    /// </summary>
    public class LoyaltyQrCardView : LinearLayout
    {
        private bool _isBlocked;

        public LoyaltyQrCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;

            TitleLabel = new TextView(context);
            CardNumberLabel = new TextView(context);
            AddToGooglePayButton = new ImageButton(context);
            AddView(TitleLabel);
            AddView(CardNumberLabel);
            AddView(AddToGooglePayButton);
        }

        public TextView TitleLabel { get; }

        public TextView CardNumberLabel { get; }

        public ImageButton AddToGooglePayButton { get; }

        public bool IsBlocked
        {
            get => _isBlocked;
            set
            {
                _isBlocked = value;
                CardNumberLabel.Alpha = value ? 0.4f : 1f;
            }
        }
    }
}
