/*
 * Scrolls one material's texture offset at a constant rate each frame while the renderer is
 * visible. The material is fetched once in Start by its index.
 */
using UnityEngine;

namespace Ixrorio
{
    public class ScrollingUVs : MonoBehaviour
    {
        public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
        public string textureName = "_MainTex";
        public int materialIndex;
        Material targetMaterial;
        Vector2 uvOffset = Vector2.zero;

        void Start()
        {
            targetMaterial = renderer.materials[materialIndex];
        }

        void LateUpdate()
        {
            if (!renderer.isVisible)
                return;

            uvOffset += (uvAnimationRate * Time.deltaTime);
            // The remainder keeps each axis within (-1, 1); for example, 1.3 becomes 0.3.
            uvOffset.x = uvOffset.x % 1;
            uvOffset.y = uvOffset.y % 1;

            if (renderer.enabled)
            {
                targetMaterial.SetTextureOffset(textureName, uvOffset);
            }
        }
    }
}
