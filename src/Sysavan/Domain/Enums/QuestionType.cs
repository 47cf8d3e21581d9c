/*
 * Ten kinds of question, each given its own bit from 1 to 512.
 */
using Sysavan.Core.Attributes;

namespace Sysavan.Domain.Enums
{
    public enum QuestionType
    {
        /// <summary>
        /// Distinct bits let kinds combine into a mask, e.g. MemoryMatrix|ThreeAddends = 2|8 = 10.
        /// </summary>
        QuadrupleQuestion = 1 << 0,
        MemoryMatrix = 1 << 1,
        MemoryMatch = 1 << 2,
        ThreeAddends = 1 << 3,
        Dissimilar = 1 << 4,
        Maximum = 1 << 5,
        Symmetry = 1 << 6,
        WordsTable = 1 << 7,
        MakingWords = 1 << 8,
        MemoryWheel = 1 << 9,
    }
}
