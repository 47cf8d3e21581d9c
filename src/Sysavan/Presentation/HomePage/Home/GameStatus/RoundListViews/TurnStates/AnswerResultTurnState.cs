/*
 * Turn-state view showing one indicator per answer result for one side of a round; each indicator
 * can report a click with its side and answer index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates
{
    public class AnswerResultTurnState : UserTurnState
    {
        bool[] _answerResult;
        Action<bool, int> _onClickCircle;

        public AnswerResultTurnState(bool leftUser, bool[] answerResult, Action<bool, int> onClickCircle) : base(leftUser)
        {
            _answerResult = answerResult;
            _onClickCircle = onClickCircle;
        }

        public override RectTransform CreateView(RoundListView roundListView)
        {
            var turnStateView = UnityEngine.Object.Instantiate(roundListView.prefabs.answerResultTurnStateView, roundListView.transform).GetComponent<RectTransform>();

            // A null result array makes the comparison false, so the loop is skipped and an empty
            // view is returned.
            for (int i = 0; i < _answerResult?.Length; ++i)
            {
                // Right-side results fill the children in reverse: result 0 goes to child 2 and
                // result 2 to child 0, while the left side puts result i in child i.
                var parentView = turnStateView.GetChild(leftUser ? i : (2 - i));
                var indicator = UnityEngine.Object.Instantiate(roundListView.prefabs.answerResultIndicator, parentView)
                    .GetComponent<AnswerResultIndicator>();

                indicator.DisplayAs(_answerResult[i]);

                // A copy of i gives each click handler its own index instead of the loop
                // variable's final value.
                var index = i;
                if (_onClickCircle != null)
                {
                    indicator.onClick = () => _onClickCircle(leftUser, index);
                }
            }

            return turnStateView;
        }
    }
}
