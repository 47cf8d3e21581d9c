/*
 * Base for turn states, each of which builds its own view under the given RoundListView.
 */
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates
{
    public abstract class TurnState
    {
        public abstract RectTransform CreateView(RoundListView roundListView);
    }
}
