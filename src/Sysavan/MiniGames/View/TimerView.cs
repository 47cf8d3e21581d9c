/*
 * Publishes the most recently awoken instance statically, so game views can toggle its time-over
 * indicator.
 */
using UnityEngine;

namespace Sysavan.MiniGames.View
{
    public class TimerView : MonoBehaviour
    {
        public GameObject TimeIsOverObject;
        public static TimerView Instance;

        private void Awake()
        {
            Instance = this;
        }

        public bool TimeIsOver
        {
            set { TimeIsOverObject.SetActive(value); }
        }
    }
}
