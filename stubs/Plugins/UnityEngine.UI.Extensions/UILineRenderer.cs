// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the UI line renderer keeps its points; drawing is only rendering.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];

        public Vector2[] Points { get => m_points; set => m_points = value; }
    }
}
