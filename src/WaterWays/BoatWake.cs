/*
 * Runs a compute shader each rendered frame to update a fixed 1920x1080 wake texture, then shows
 * that texture in place of the camera image. The texture is created in Start when none is
 * assigned, so Start must run before the first render.
 */
using UnityEngine;

namespace WaterWays
{
    public class BoatWake : MonoBehaviour
    {

        public ComputeShader boatWakeShader;
        public RenderTexture wakeTex;

        void Start()
        {
            if (wakeTex == null)
            {
                // Random writes must be enabled before Create so the compute kernel can write to
                // the texture.
                wakeTex = new RenderTexture(1920, 1080, 4);
                wakeTex.filterMode = FilterMode.Point;
                wakeTex.wrapMode = TextureWrapMode.Repeat;
                wakeTex.enableRandomWrite = true;
                wakeTex.Create();
            }
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            boatWakeShader.SetVector("_Time", Shader.GetGlobalVector("_Time"));
            boatWakeShader.SetTexture(0, "BoatWakeMap", wakeTex);
            // Integer division gives 240 by 135 thread groups.
            boatWakeShader.Dispatch(0, 1920 / 8, 1080 / 8, 1);
            // The source image is not used, so the wake texture fully replaces the camera output.
            Graphics.Blit(wakeTex, destination);
        }

    }
}
