/*
 * Maps a card scheme to its brand icon. The two Mastercard schemes, the five Mir schemes and VISA
 * each get a drawable, and any other scheme gives 0, which the card list passes to
 * SetImageResource as is.
 */
using Lanmerio.Common.Profile.UserCards;

namespace Lanmerio.Android.Profile.UserCards
{
    public static class UserCardsConverter
    {
        public static int FromSchemeToResourceId(CardSchemeType scheme)
        {
            switch (scheme)
            {
                case CardSchemeType.MCRD:
                case CardSchemeType.MastercardElectron:
                    return Resource.Drawable.ic_bank_card_mastercard;

                case CardSchemeType.MirPay:
                case CardSchemeType.MIRC:
                case CardSchemeType.Mir2:
                case CardSchemeType.Mir3:
                case CardSchemeType.Mir4:
                    return Resource.Drawable.ic_bank_card_mir;

                case CardSchemeType.VISA:
                    return Resource.Drawable.ic_bank_card_visa;

                default: return 0;
            }
        }
    }
}
