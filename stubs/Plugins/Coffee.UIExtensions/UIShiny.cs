// Stand-in for UIEffect (Coffee.UIExtensions): the shiny effect keeps its play state; the shine itself is only rendering.
using UnityEngine.EventSystems;

namespace Coffee.UIExtensions
{
    public class UIShiny : UIBehaviour
    {
        public bool isPlaying { get; private set; }

        public void Play(bool reset = true) => isPlaying = true;

        public void Stop(bool reset = false) => isPlaying = false;
    }
}
