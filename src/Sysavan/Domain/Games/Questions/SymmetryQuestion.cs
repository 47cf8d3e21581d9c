/*
 * Question built from RowColumn x/y pairs: points, answers, and horizontal and vertical symmetry
 * arrays, each null until assigned.
 */
namespace Sysavan.Domain.Games.Questions
{
    public class SymmetryQuestion : Question
    {
        public RowColumn[] answers { get; set; }
        public RowColumn[] horizontalSymmetries { get; set; }
        public RowColumn[] points { get; set; }
        public RowColumn[] verticalSymmetries { get; set; }

        public class RowColumn
        {
            public int x { get; set; }
            public int y { get; set; }
        }
    }
}
