/*
 * Shows one subround as up to two user panels, a teammate and a competitor, each built on demand
 * from one prefab through the injected DiContainer and placed under its own anchor. Set takes a
 * model: a side whose params are null loses its panel, and a side with params gets its panel
 * filled. Star clicks on a panel are passed upward as the model id paired with that side's user
 * id.
 */
using System;
using Sysavan.Core.Views;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameStatusSubroundView : MonoBehaviour, IItemView
    {
        public RectTransform competitorPosition;


        public GroupGameUserInfoView groupGameUserInfoViewPrefab;
        public RectTransform teammatePosition;
        private GroupGameUserInfoView _competitorUserView;

        private DiContainer _diContainer;

        private GroupGameUserInfoView _teammateUserView;


        [Inject]
        public void InjectServices(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }

        public void RegisterOnClick(Action onClick)
        {
        }

        public void Set(GroupGameStatusSubroundModel model, Action<(long roundId, long userId)> onStarsClick)
        {
            if (model.teammateParams == null)
            {
                if (_teammateUserView)
                    Destroy(_teammateUserView.gameObject);
            }
            else
            {
                // The panel is instantiated only when none exists, so repeated Set calls reuse it,
                // and creating it through the container lets the new view receive its own
                // injections.
                if (!_teammateUserView)
                    _teammateUserView = _diContainer
                        .InstantiatePrefab(groupGameUserInfoViewPrefab, teammatePosition).GetComponent<GroupGameUserInfoView>();

                // The lambda captures this call's model, so a click on a panel set from a model
                // with id 7 and teammate user 42 reports (7, 42).
                _teammateUserView.Set(model.teammateParams, () => { onStarsClick((model.id, model.teammateParams.userId)); });
            }

            if (model.competitorParams == null)
            {
                if (_competitorUserView)
                    Destroy(_competitorUserView.gameObject);
            }
            else
            {
                if (!_competitorUserView)
                    _competitorUserView = _diContainer
                        .InstantiatePrefab(groupGameUserInfoViewPrefab, competitorPosition).GetComponent<GroupGameUserInfoView>();

                _competitorUserView.Set(model.competitorParams, () => { onStarsClick((model.id, model.competitorParams.userId)); });
            }
        }
    }
}
