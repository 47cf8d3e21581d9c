/*
 * A Symmetry-game object that holds a RowColumn position; SetActive shows or hides its GameObject.
 */
using UnityEngine;

namespace Sysavan.MiniGames.Symmetry
{
    public class Mirror : MonoBehaviour
    {
        public Point.RowColumnClass RowColumn;

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
