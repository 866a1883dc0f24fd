/*
 * Immutable card record whose id, stored masked number and scheme are fixed by the constructor;
 * the mapper builds it and the list item reformats its number.
 */
#nullable disable

namespace Lanmerio.Common.Profile.UserCards
{
    public class CardModel
    {
        public CardModel(int id,string pan,CardSchemeType scheme)
        {
            Id = id;
            Pan = pan;
            Scheme = scheme;
        }
        public int Id { get; }
        public string Pan { get; }
        public CardSchemeType Scheme { get; } 
    }
}
