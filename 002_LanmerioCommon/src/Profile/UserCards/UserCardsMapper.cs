/*
 * Converts a token list response into card models, one per card and in the same order, keeping id,
 * masked number and scheme unchanged.
 */
#nullable disable
using Lanmerio.Common.Profile.UserCards.DTO;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanmerio.Common.Profile.UserCards
{
    public static class UserCardsMapper
    {
        public static List<CardModel> ToModel(TokenListResponseDto dto)
        {
            // A missing card array gives an empty list rather than null.
            if (dto.Cards == null) return new List<CardModel>();

            return dto.Cards
                .Select(x => new CardModel(x.Id, x.Pan, x.Scheme))
                .ToList();
        }
    }
}
