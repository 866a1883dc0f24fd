/*
 * Extension methods that keep the loyalty card stored in IUserContext in step with newly fetched
 * card data. If no card is stored yet, the given entity is stored as it is. Otherwise selected
 * fields are copied onto the existing object, which is then assigned back, so its other fields
 * survive. A card is judged virtual by its first three characters.
 */
using System;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.LoyaltyProgram.Extensions;

using Lanmerio.Common.LoyaltyProgram.Models;

public static class LoyaltyUserContextHelpers
{
    public const string VirtualCardPrefix = "202";

    public static void SetLoyaltyCardProperties(this IUserContext userContext, LoyaltyCardEntity cardEntity, bool UpdateTime = false)
    {
        var currentCard = userContext.LoyaltyCard;

        if (UpdateTime)
        {
            // Uses local time, and stamps the incoming entity, so that stamp is what gets copied
            // or stored below.
            cardEntity.LastBalanceUpdateTime = DateTime.Now;
        }

        if (currentCard == null)
        {
            userContext.LoyaltyCard = cardEntity;
        }
        else
        {
            currentCard.CardNumber = cardEntity.CardNumber;
            currentCard.CardStatus = cardEntity.CardStatus;
            currentCard.EPointsAmount = cardEntity.EPointsAmount;
            currentCard.PointsAmount = cardEntity.PointsAmount;
            currentCard.StampsAmount = cardEntity.StampsAmount;
            currentCard.LastBalanceUpdateTime = cardEntity.LastBalanceUpdateTime;

            userContext.LoyaltyCard = currentCard;
        }
    }

    public static bool GetIsLoyaltyCardVirtual(this IUserContext userContext)
    {
        var cardNumber = userContext.LoyaltyCard;
        if (cardNumber == null)
            throw new ArgumentException("User context doesn't contain loyalty card!");

        // A null card number makes the comparison false. A number shorter than three characters
        // throws from Substring.
        return cardNumber.CardNumber?.Substring(0, 3) == VirtualCardPrefix;
    }

    public static void SetLoyaltyCard(this IUserContext userContext, LoyaltyCardEntity result)
    {
        if (userContext.LoyaltyCard == null)
        {
            userContext.LoyaltyCard = result;
        }
        else
        {
            // Only the QR code is copied here; the stored number, status and balances stay as they
            // were.
            var card = userContext.LoyaltyCard;
            card.QrCode = result.QrCode;
            userContext.LoyaltyCard = card;
        }
    }
}
