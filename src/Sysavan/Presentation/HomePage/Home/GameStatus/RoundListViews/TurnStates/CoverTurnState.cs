/*
 * Turn state whose view is the cover prefab, instantiated under the round list's transform for
 * RoundListView to move into a row.
 */
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates
{
    public class CoverTurnState : UserTurnState
    {
        public CoverTurnState(bool leftUser = false) : base(leftUser)
        {
        }

        public override RectTransform CreateView(RoundListView roundListView)
        {
            var turnStateView = UnityEngine.Object.Instantiate(roundListView.prefabs.coverTurnStateView, roundListView.transform).GetComponent<RectTransform>();
            return turnStateView;
        }
    }
}
