/*
 * Turn state whose view is the user-turn prefab, labelled differently for the left and right side;
 * subclasses reuse leftUser to lay out their own views.
 */
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates
{
    public class UserTurnState : TurnState
    {
        protected bool leftUser;
     
        public UserTurnState(bool leftUser)
        {
            this.leftUser = leftUser;
        }

        public override RectTransform CreateView(RoundListView roundListView)
        {
            var turnStateView = UnityEngine.Object.Instantiate(roundListView.prefabs.userTurnStateView, roundListView.transform).transform as RectTransform;
            // Sets the first TextMeshProUGUI found in the view to one of two fixed labels, chosen
            // by leftUser.
            turnStateView.GetComponentInChildren<TextMeshProUGUI>().text = leftUser ? "نوبت توئه" : "نوبت حریفه";
            return turnStateView;
        }
    }
}
