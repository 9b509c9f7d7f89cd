/*
 * Keeps a copy of fog, ambient light, skybox, halo and flare settings in serialized fields and
 * writes them to RenderSettings each time the component is enabled. Disabling copies the live
 * RenderSettings back into the fields, and the inspector menu item on fog does the same copy on
 * demand.
 */
using UnityEngine;

namespace Ixrorio
{
    // this script is used to store the render settings in editor
    // so that they can be set at runtime in a build
    public class LoadRenderSettings : MonoBehaviour
    {
        // load the render settings from the scene
        [ContextMenuItem("Load from Scene", "LoadFromRenderSettings")]
        public bool fog;
        public Color fogColor;
        public FogMode fogMode;
        public float fogDensity;
        public float fogStartDistance;
        public float fogEndDistance;
        public Color ambientLight;
        public Material skybox;
        public float haloStrength;
        public float flareStrength;
        public float flareFadeSpeed;

        void OnDisable()
        {
            // The snapshot is taken on every disable, so any RenderSettings changes made while
            // enabled replace the stored values.
            LoadFromRenderSettings();
        }

        void OnEnable()
        {
            // Every field is applied on each enable, overriding whatever the loaded scene had set.
            RenderSettings.fog = fog;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.skybox = skybox;
            RenderSettings.haloStrength = haloStrength;
            RenderSettings.flareStrength = flareStrength;
            RenderSettings.flareFadeSpeed = flareFadeSpeed;
        }

        private void LoadFromRenderSettings()
        {
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogMode = RenderSettings.fogMode;
            fogDensity = RenderSettings.fogDensity;
            fogStartDistance = RenderSettings.fogStartDistance;
            fogEndDistance = RenderSettings.fogEndDistance;
            ambientLight = RenderSettings.ambientLight;
            skybox = RenderSettings.skybox;
            haloStrength = RenderSettings.haloStrength;
            flareStrength = RenderSettings.flareStrength;
            flareFadeSpeed = RenderSettings.flareFadeSpeed;
        }
    }
}
