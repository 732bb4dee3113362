// Stand-in for the Unity engine's CanvasGroup: alpha and the interactable/blocksRaycasts flags
// that Selectable.IsInteractable reads.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        [SerializeField] public bool interactable = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
