/*
 * Shows a pickable list of group badges and reports which one the user pressed. The list is built
 * when Zenject injects the dialog, with one item per entry in the descriptor's groupBadges array,
 * so InjectServices must run before Open. Open can pre-mark one badge as selected before showing
 * the dialog. Pressing an item only raises onSelect with its badge id. The cancel button and
 * Escape both go through OnButtonClick, which plays a click, records BTN_CANCEL and closes.
 */
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.GroupViews;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class GroupBadgeDialogBox : DialogBox
    {
        /// <summary>
        /// The only values selectedButton is assigned in this class are BTN_CANCEL and BTN_NONE.
        /// </summary>
        public const int BTN_ALL_BUTTONS = 0x0008;
        public const int BTN_CANCEL = 0x0004;
        public const int BTN_NONE = 0x0000;

        /// <summary>
        /// Event to be fired with the id of the selected badge.
        /// </summary>
        public event Action<int> onSelect;

        /// <summary>
        /// Awake attaches a click listener to this button only when it is assigned, and Escape
        /// routes through it as well.
        /// </summary>
        public Button                   cancelButton;
        private DiContainer             _diContainer;
        private GroupBadgeDescriptor    _groupBadgeDescriptor;

        [Header("ListView")]
        public GroupBadgeItemView       groupBadgeItemViewPrefab;
        public Transform                groupBadgeListViewContainer;
        private ListView<GroupBadgeItem, GroupBadgeItemView> _groupBadgeListView;

        /// <summary>
        /// Pressed button
        /// </summary>
        public int selectedButton { get; protected set; }

        /// <summary>
        /// The equivalent of a back button or an Escape key.
        /// </summary>
        public override void Escape()
        {
            base.Escape();

            // Passing cancelButton makes Escape behave exactly like a cancel click: click sound,
            // BTN_CANCEL, then Close.
            OnButtonClick(cancelButton);
        }

        [Inject]
        public void InjectServices(DiContainer diContainer, GroupBadgeDescriptor groupBadgeDescriptor)
        {
            this._diContainer = diContainer;
            this._groupBadgeDescriptor = groupBadgeDescriptor;

            // _groupBadgeListView is created here, so Open before injection has no list to search.
            InitializeListView();
        }

        /// <summary>
        /// Open the dialog
        /// </summary>
        /// <param name="selectedBadgeId">badge id to be selected</param>
        /// <returns>The current dialog.</returns>
        public GroupBadgeDialogBox Open(int selectedBadgeId = -1)
        {
            // The default of -1 means no preselection. Because item ids equal array indices,
            // selectedBadgeId 3 finds index 3, marks it, and re-renders that view so it shows the
            // select color.
            if (selectedBadgeId > -1)
            {
                var index = _groupBadgeListView.items.FindIndex(groupBadgeItem => groupBadgeItem.badgeId == selectedBadgeId);
                _groupBadgeListView[index].selected = true;
                _groupBadgeListView.InvalidateItemViewAt(index);
            }

            base.Open();

            return this;
        }

        protected override void Awake()
        {
            base.Awake();

            // Skipping null buttons lets an unassigned inspector field pass without throwing.
            void AddButtonClickCallback(Button button)
            {
                if (button != null)
                {
                    button.onClick.AddListener(() => OnButtonClick(button));
                }
            }

            AddButtonClickCallback(cancelButton);
        }

        protected virtual void OnButtonClick(Button sender)
        {
            AudioPlayer.instance.Play("AudioClick");

            // Only the cancel button yields BTN_CANCEL; any other sender records BTN_NONE. Both
            // paths close the dialog.
            if (sender == cancelButton)
            {
                selectedButton = BTN_CANCEL;
            }
            else
            {
                selectedButton = BTN_NONE;
            }

            Close();
        }

        private void InitializeListView()
        {
            // Badge ids are the array positions, so a descriptor with 5 badges gives items with
            // ids 0 to 4.
            var groupBadges = new GroupBadgeItem[_groupBadgeDescriptor.groupBadges.Length];
            for (int badgeId = 0; badgeId < groupBadges.Length; badgeId++)
            {
                groupBadges[badgeId] = new GroupBadgeItem { badgeId = badgeId };
            }
            _groupBadgeListView = new ListView<GroupBadgeItem, GroupBadgeItemView>
            (
                items: groupBadges,
                renderItem: (item, view) =>
                {
                    // An existing view is reused. Otherwise the prefab is instantiated through the
                    // DiContainer under the list container so its injections run, and the item's
                    // id and selected flag are then copied into it.
                    view = view ?? _diContainer.InstantiatePrefab(groupBadgeItemViewPrefab, groupBadgeListViewContainer).GetComponent<GroupBadgeItemView>();
                    view.Set(item.badgeId, item.selected);

                    return view;
                },
                disposeItem: (item, view) =>
                {
                    // Disposing an item destroys its whole view GameObject.
                    Destroy(view.gameObject);
                },
                onPress: (item) =>
                {
                    // A press does not close the dialog; whoever subscribes to onSelect decides
                    // that.
                    onSelect?.Invoke(item.badgeId);
                }
            );

            _groupBadgeListView.Refresh();
        }

        /// <summary>
        /// Holds per-item state; selected is kept here and pushed to the view each time the item
        /// renders.
        /// </summary>
        private class GroupBadgeItem
        {
            public int badgeId;
            public bool selected;
        }
    }
}
