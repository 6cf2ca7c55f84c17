// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems): graphics, texts,
// images and controls keep their state; the canvas renderer keeps the mesh it was given.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        public bool cull;
        public Mesh mesh;

        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }
}

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    public class VertexHelper
    {
        /// <summary>
        /// Holds no vertices, so Clear does nothing; Unity's VertexHelper empties its vertex and
        /// index lists.
        /// </summary>
        public void Clear() { }
    }

    public class Graphic : UIBehaviour
    {
        static readonly Material _defaultMaterial = new Material("Default UI Material");
        public Color color = Color.white;
        public Material m_Material;
        public bool materialDirty;

        public virtual Material material { get => m_Material ?? _defaultMaterial; set { m_Material = value; SetMaterialDirty(); } }
        public virtual Texture mainTexture => material.mainTexture;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        public virtual void SetMaterialDirty() => materialDirty = true;

        // The pre-render pass rebuilds the geometry and takes the material as it now is.
        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update == CanvasUpdate.PreRender)
            {
                OnPopulateMesh(new VertexHelper());
                materialDirty = false;
            }
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        /// <summary>
        /// A plain field: Unity clamps the value to the slider's range and raises onValueChanged
        /// when it changes.
        /// </summary>
        public float value;
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Dropdown : Selectable
    {
        public Text captionText;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject;

        void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
