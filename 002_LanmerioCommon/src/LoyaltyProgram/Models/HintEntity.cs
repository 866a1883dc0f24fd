/*
 * Holds a hint's attributed text, its position index, and whether it is the last hint.
 */
using Lanmerio.Common.Common;

namespace Lanmerio.Common.LoyaltyProgram.Models
{
    public class HintEntity
    {
        public AttributedText Text { get; set; }
        public bool IsLast { get; set; }
        public int Index { get; set; }
    }
}
