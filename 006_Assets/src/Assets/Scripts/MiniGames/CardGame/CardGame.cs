using System.Collections.Generic;

namespace Sysavan.MiniGames.CardGames
{
    public abstract class CardGame : Controller
    {
        protected override void Start()
        {
            base.Start();
        }

        public class AnswerModel : QuestionAnswerModel
        {
            #region Properties

            public int Index { get; set; }

            #endregion
        }

        public class AnswersIndexModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Indexes { get; set; }

            #endregion
        }

        public class AnswersIdModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Ids { get; set; }
            public List<int> WrongIdexes { get; set; }

            #endregion
        }

        public class AnswerIdModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Ids { get; set; }

            #endregion
        }
    }
}
