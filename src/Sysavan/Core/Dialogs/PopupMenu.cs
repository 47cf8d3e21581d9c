/*
 * A dialog of menu buttons: a click puts the clicked index in selectedIndex before closing. The
 * dim button and Escape close with -1, the value each Open resets.
 */
using UnityEngine.UI;

namespace Sysavan.Core.Dialogs
{
    public class PopupMenu : DialogBox
    {
        public Button[] menuItems;
        public Button dimButton;

        public int selectedIndex { get; private set; } = -1;

        public override DialogBox Open()
        {
            selectedIndex = -1;
            return base.Open();
        }

        public override void Escape()
        {
            base.Escape();
            Close();
        }

        protected override void Awake()
        {
            base.Awake();
            for (var i = 0; i < menuItems.Length; i++)
            {
                // Copying i gives each listener its own index; capturing the loop variable would
                // hand every listener menuItems.Length.
                var index = i;
                menuItems[i].onClick.AddListener(() => Select(index));
            }
            dimButton.onClick.AddListener(() => Close());
        }

        void Select(int index)
        {
            selectedIndex = index;
            Close();
        }
    }
}
