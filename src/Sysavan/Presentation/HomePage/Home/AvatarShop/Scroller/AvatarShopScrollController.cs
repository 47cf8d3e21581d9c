/*
 * Acts as an EnhancedScroller delegate and groups the data list into rows of numberOfCellsPerRow
 * items. Each row is shown by a reused AvatarShopCellView of fixed height.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller
{
    public class AvatarShopScrollController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public int numberOfCellsPerRow = 3;
        
        public AvatarShopCellView cellViewPrefab;
        
        public EnhancedScroller scroller;
        
        public List<AvatarShopModel> data;

        private DiContainer _diContainer;
        
        [Inject]
        public void InjectServices(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }
        
        /// <summary>
        /// Replaces the list and makes the scroller rebuild its rows from it.
        /// </summary>
        public void SetData(List<AvatarShopModel> data)
        {
            this.data = data;
            scroller.ReloadData();
        }

        private void Start()
        {
            scroller.Delegate = this;
        }

        /// <summary>
        /// Row dataIndex starts at item dataIndex * numberOfCellsPerRow: with 3 per row, row 2
        /// starts at item 6 and is named Cell 6 to 8 even if fewer items remain. If the prefab's
        /// slot count differs from numberOfCellsPerRow, rows overlap or skip items.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(cellViewPrefab) as AvatarShopCellView;
            
            cellView.Inject(_diContainer);
            
            cellView.name = "Cell " + (dataIndex * numberOfCellsPerRow) + " to " + ((dataIndex * numberOfCellsPerRow) + numberOfCellsPerRow - 1);

            cellView.SetData(data, dataIndex * numberOfCellsPerRow);

            return cellView;
        }

        /// <summary>
        /// Every row is 280 units tall.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) => 280;

        /// <summary>
        /// Number of rows, rounded up: 7 items at 3 per row give 3, and a null or empty list gives
        /// 0.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller) =>
            Mathf.CeilToInt((float) (data?.Count ?? 0) / numberOfCellsPerRow);
    }
}
