/*
 * Generates a moving cloud map on the GPU each frame and shows it in a UI image. A post-process
 * material is also applied to the camera image. Awake sizes the render texture to the screen and
 * picks a random drift speed and scale. Update then advances two seeds, passes them with the fixed
 * noise settings to the compute kernel, and dispatches it. The dispersion radius and threshold are
 * read from properties that only the two setters change, so they stay 0 until a caller sets them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WaterWays
{
    public class CloudsTextureScript : MonoBehaviour
    {
        public bool enableClouds = true;
        private float noiseScale = .35f;
        private int noiseOctaves = 6;
        private float seed1 = 15000f;
        private float seed2 = 15000f;
        private float cloudsThreshold = 0.65f;
        private float cloudMoveSpeed = 2f;
        private float cloudMoveScale = 500f;
        [Range(0, 1)]
        public float Radius = 0.5f;

        [SerializeField] private ComputeShader CloudsCS;
        [SerializeField] private RawImage cloudsImage;
        public RenderTexture CloudsTexture { get; private set; }

        public float cloudsDispersionRadius { get; private set; }
        public float cloudsDispersionThreshold { get; private set; }

        private int textureSizeX;
        private int textureSizeY;

        [Header("Testing")]
        public Material cloudsMaterial;

        void Awake()
        {
            // The texture keeps this size even if the screen is resized later.
            textureSizeX = Screen.width;
            textureSizeY = Screen.height;

            if (CloudsTexture == null)
            {
                CloudsTexture = new RenderTexture(textureSizeX, textureSizeY, 4);
                CloudsTexture.filterMode = FilterMode.Point;
                CloudsTexture.wrapMode = TextureWrapMode.Repeat;
                CloudsTexture.enableRandomWrite = true;
                CloudsTexture.Create();
            }

            // These random ranges fix the drift for the life of the component.
            cloudMoveSpeed = Random.Range(1f, 20f);
            cloudMoveScale = Random.Range(10f, 40f);
        }

        private void Update()
        {
            // Left Control toggles clouds. When they are off, the image is hidden and no compute
            // work is done, but OnRenderImage still runs.
            if (Input.GetKeyDown(KeyCode.LeftControl)) enableClouds = !enableClouds;
            cloudsImage.gameObject.SetActive(enableClouds);
            if (!enableClouds) return;

            // The clamped noise term lies in 0 to 1, so the multiplier (x + 1) * 0.5 lies in 0.5
            // to 1. For example, with deltaTime 0.0167 and cloudMoveScale 20, each frame adds
            // between about 0.17 and 0.33. Both seeds use identical inputs, so they grow by the
            // same amount.
            seed1 += (Mathf.Clamp01(Mathf.PerlinNoise(Time.time, Time.time) * Time.deltaTime * 50f * cloudMoveSpeed) + 1) * .5f * Time.deltaTime * cloudMoveScale;
            seed2 += (Mathf.Clamp01(Mathf.PerlinNoise(Time.time, Time.time) * Time.deltaTime * 50f * cloudMoveSpeed) + 1) * .5f * Time.deltaTime * cloudMoveScale;

            // Wrapping keeps the seeds below 99999 however long the game runs.
            seed1 %= 99999f;
            seed2 %= 99999f;

            CloudsCS.SetTexture(0, "CloudMap", CloudsTexture);
            CloudsCS.SetFloat("resolutionWidth", CloudsTexture.width);
            CloudsCS.SetFloat("resolutionHeight", CloudsTexture.height);
            CloudsCS.SetInt("noiseOctaves", noiseOctaves);
            CloudsCS.SetFloat("noiseScale", noiseScale);
            CloudsCS.SetFloat("seed1", seed1);
            CloudsCS.SetFloat("seed2", seed2);
            CloudsCS.SetFloat("cloudsThreshold", cloudsThreshold);
            CloudsCS.SetFloat("cloudsDispersionRadius", cloudsDispersionRadius);
            CloudsCS.SetFloat("cloudsDispersionThreshold", cloudsDispersionThreshold);
            // Integer division drops any remainder. For example, a width of 1366 gives 170 groups.
            CloudsCS.Dispatch(0, CloudsTexture.width / 8, CloudsTexture.height / 8, 1);

            cloudsImage.texture = CloudsTexture;
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            cloudsMaterial.SetFloat("Radius", Radius);
            cloudsMaterial.SetInt("ScreenWidth", textureSizeX);
            cloudsMaterial.SetInt("ScreenHeight", textureSizeY);
            Graphics.Blit(source, destination, cloudsMaterial);
        }

        public void SetCloudDispersionRadius(float rad) => cloudsDispersionRadius = rad;
        public void SetCloudDispersionThreshold(float threshold) => cloudsDispersionThreshold = threshold;


    }

}
