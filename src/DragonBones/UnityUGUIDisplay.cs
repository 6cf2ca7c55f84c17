/*
 * Displays a mesh built elsewhere, held in sharedMesh, on a uGUI canvas. Its own generated
 * geometry is empty, and sharedMesh is pushed to the CanvasRenderer on pre-render rebuilds and on
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DragonBones
{
    [DisallowMultipleComponent, RequireComponent(typeof(CanvasRenderer), typeof(RectTransform)), ExecuteInEditMode]
    public class UnityUGUIDisplay : MaskableGraphic
    {
        [HideInInspector]
        public Mesh sharedMesh;

        private Texture _texture;

        public override Texture mainTexture
        {
            get
            {
                // Without an assigned texture, the material's own texture is drawn.
                return _texture == null ? material.mainTexture : _texture;
            }
        }

        public Texture texture
        {
            set
            {
                if (_texture == value)
                {
                    return;
                }

                _texture = value;
                // Marking the material dirty makes the canvas read the new mainTexture.
                SetMaterialDirty();
            }
            get
            {
                return _texture;
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // The built-in geometry stays empty because the drawn mesh comes from sharedMesh.
            vh.Clear();
        }

        public override void Rebuild(CanvasUpdate update)
        {
            base.Rebuild(update);

            if (canvasRenderer.cull)
            {
                return;
            }

            if (update == CanvasUpdate.PreRender)
            {
                canvasRenderer.SetMesh(sharedMesh);
            }
        }

        void Update()
        {
            canvasRenderer.SetMesh(sharedMesh);
        }
    }
}
