using System.Collections.Generic;

namespace Sysavan.Domain.Games.Questions
{
    /// <summary>
    /// Both picture lists are mutable Lists, not arrays, so callers can insert into them.
    /// </summary>
    public class MemoryWheelQuestion : Question
    {
        /// <summary>
        ///     One pictures of <see cref="primaryPictures"/> is added between each
        ///     two <see cref="totalPictures"/> .
        /// </summary>
        public List<int> totalPictures { get; set; }

        /// <summary>
        ///     The pictures which distribute (except the answer).
        /// </summary>
        public List<int> primaryPictures { get; set; }

        public float timeToShow { get; set; }
    }
}
