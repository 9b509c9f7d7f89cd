using UnityEngine;

namespace ValroVio
{
    /// <summary>
    /// Scales the field of view up on screens narrower than the reference aspect so the horizontal
    /// view is kept.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class ScreenAspectRatioFOV : MonoBehaviour
    {
        public float defaultScreenWidth = 16f;
        public float defaultScreenHeight = 9f;
        public float scaleRate = 1f;
        public bool onlyScaleDown = true;

        void Awake()
        {
            // rescale field of view for aspect ratios narrower than the default
            float defaultAspectRatio = defaultScreenWidth / defaultScreenHeight;
            float aspectRatio = ((float)camera.pixelWidth) / ((float)camera.pixelHeight);

            if (!onlyScaleDown || defaultAspectRatio > aspectRatio)
            {
                // The tangent of half the view is scaled, which keeps the horizontal view. Example:
                // 60 degrees with a 16:9 default on a 4:3 screen gives 2 × atan(tan 30 × 1.778 /
                // 1.333) = 75.2 degrees.
                camera.fieldOfView = 2f * Mathf.Rad2Deg * Mathf.Atan(Mathf.Tan(0.5f * Mathf.Deg2Rad * camera.fieldOfView) * scaleRate * defaultAspectRatio / aspectRatio);
            }
        }
    }
}
