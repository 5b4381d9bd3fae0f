/*
 * Builds a random island on the GPU and composites it every frame into render textures shown on a
 * RawImage. Start allocates the textures, sends noise settings and two random seeds to IslandCS,
 * dispatches its kernel 0 and then kernel 1, and has ShoreBakerCS bake IslandFoamMask from
 * IslandMask. OnRenderImage chains blits through the foam, shadow, shadow-extraction, shadow-stage
 * and clouds materials, ending in IslandOutput, while the camera's own image passes through
 * unchanged. Update handles keyboard toggles, rebuilds the island on R, moves the sun on a circle,
 * and samples the frame rate that OnGUI prints.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

namespace WaterWays{
    public class Island : MonoBehaviour
    {
        //Cross Platform Power
        [SerializeField] private ComputeShader IslandCS;
        [SerializeField] private ComputeShader ShoreBakerCS;
        

        #region Noise Settings 
            private float noiseScale = 0.3f;
            private int noiseOctaves = 6;
            [Range(5,15)]
            public float islandSize = 6.9f;
            private float seed1 = 15000f;
            private float seed2 = 15000f;
            [SerializeField, Range(0.01f, 10)]
            private float sunSpeed = 0.01f;
        #endregion

        #region Texture Settings
            /// <summary>
            /// Assigned in Awake with no check, so with several Island components the last one to
            /// wake holds it.
            /// </summary>
            public static Island Instance { get; private set;}

            /// <summary>
            /// These are allocated in Start at 1920x1080 and stay null until then.
            /// </summary>
            public RenderTexture IslandHeightMap { get; private set;}
            public RenderTexture IslandColorMap { get; private set;}
            public RenderTexture IslandMask { get; private set;}
            public RenderTexture IslandShadows { get; private set;}
            public RenderTexture IslandShadowStage { get; private set;}
            public RenderTexture IslandFoamMask { get; private set;}
            public RenderTexture IslandOutput { get; private set;}

            /// <summary>
            /// Every texture and dispatch uses these sizes; dispatches divide by 8 with integer
            /// division, giving 240 by 135 groups here, so a size that isn't a multiple of 8 drops
            /// the remainder.
            /// </summary>
            const int textureSizeX = 1920;
            const int textureSizeY = 1080;
            /// <summary>
            /// temp carries the shadowed image between passes and uses four 32-bit float channels,
            /// unlike the default-format textures; temp2 is a copy of temp fed to the clouds pass.
            /// </summary>
            private RenderTexture temp;
            private RenderTexture temp2;
            public RawImage IslandImage;
        #endregion
        
        #region  Scene
            [Header("Shadow Parameters")]
            public bool enableShadows;
            private Material shadowMaterial;
            private Material shadowExtractorMaterial;
            private Material shadowStageMaterial;
            [SerializeField, Range(0,1)]
            private float shadowAttenuation = 0.5f;
            /// <summary>
            /// Sun coordinates, each kept in [0,1] by Update and sent to shadowMaterial as _SunPos
            /// (u, 2, v).
            /// </summary>
            private float u, v;
            [Header("Foam Parameters")]
            public bool enableFoam;
            private Material foamMaterial;
            [SerializeField, Range(0.1f,20)]
            private float foamScale = 10f;
            [SerializeField, Range(0.1f, 20f)]
            private float foamSpeed = 2f;
            [SerializeField, Range(0.1f, 1f)]
            private float foamThickness = 0.1f;

            const int searchDimensions = 100;
            /// <summary>
            /// Sent to ShoreBakerCS as distToShore; fixed at 20 in Awake, before Start's first bake
            /// reads it.
            /// </summary>
            public float shoreDist { get; private set; }
            /// <summary>
            /// Starts as (0, 0, 1920, 1080) and is put back to that on R; SetCalculateDimensions
            /// can replace it, and a new value only reaches the shader on the next
            /// RegenerateFoamMap.
            /// </summary>
            private Vector4 calculateDimensions;

            [Header("Clouds Parameters")]
            public bool enableClouds;
            [SerializeField, Range(0,1)]
            private float horizontalAxis; // A
            [SerializeField, Range(0,1)]
            private float verticalAxis; // B
            [SerializeField, Range(0,1)]
            private float fadeDist;
            [SerializeField, Range(0.01f, 1f)]
            private float cloudsNoiseScale;
            [SerializeField, Range(0, 1f)]
            private float cloudsThreshold;
            const int cloudsOctaves = 5;
            [SerializeField, Range(0, 10)]
            private float cloudsSpeed;
            [SerializeField]
            private Color _cloudsColor; 
            private Material cloudsMaterial;
        #endregion

        [Header("Info")]
        [SerializeField, Tooltip("Toggle with U")]
        private bool enableFPSLimiter = true;
        [SerializeField, Tooltip("Toggle with I")]
        private bool enableUIInfo = true;
        /// <summary>
        /// Stays null until Update first sees a frame count divisible by 30.
        /// </summary>
        private string currentFPS;

        /// <summary>
        /// Runs before Start, so the materials and shoreDist exist before the first bake and before
        /// OnRenderImage uses them.
        /// </summary>
        private void Awake() {
            Instance = this;
            // With vSync off, the targetFrameRate set by the OnGUI buttons takes effect.
            QualitySettings.vSyncCount = 0;
            
            SetShoreDist(20);
            calculateDimensions = new Vector4(0,0,textureSizeX, textureSizeY);
            // Shaders are looked up by name; these materials are created once and reused on every
            // OnRenderImage call.
            shadowMaterial = new Material(Shader.Find("WaterWays/IslandShadowCaster"));
            shadowExtractorMaterial = new Material(Shader.Find("WaterWays/ShadowExtractor"));
            foamMaterial = new Material(Shader.Find("WaterWays/IslandFoam"));
            cloudsMaterial = new Material(Shader.Find("WaterWays/CloudsShader"));
            shadowStageMaterial = new Material(Shader.Find("Waterways/ShadowStage"));
        }

        private void Start() {
            // Each texture is created only if still null, with point filtering and clamping;
            // enableRandomWrite lets compute shaders write into it.
            if(IslandOutput == null){
                IslandOutput = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandOutput.name = "Island Output";
                IslandOutput.filterMode = FilterMode.Point;
                IslandOutput.wrapMode = TextureWrapMode.Clamp;
                IslandOutput.enableRandomWrite = true;
                IslandOutput.Create();
            }

            if(IslandHeightMap == null){
                IslandHeightMap = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandHeightMap.name = "Island Height Map";
                IslandHeightMap.filterMode = FilterMode.Point;
                IslandHeightMap.wrapMode = TextureWrapMode.Clamp;
                IslandHeightMap.enableRandomWrite = true;
                IslandHeightMap.Create();
            }

            if(IslandColorMap == null){
                IslandColorMap = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandColorMap.name = "Island Color Map";
                IslandColorMap.filterMode = FilterMode.Point;
                IslandColorMap.wrapMode = TextureWrapMode.Clamp;
                IslandColorMap.enableRandomWrite = true;
                IslandColorMap.Create();
            }

            if(IslandMask == null){
                IslandMask = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandMask.name = "Island Mask";
                IslandMask.filterMode = FilterMode.Point;
                IslandMask.wrapMode = TextureWrapMode.Clamp;
                IslandMask.enableRandomWrite = true;
                IslandMask.Create();
            }

            if(IslandShadows == null){
                IslandShadows = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandShadows.name = "Island Shadow Mask";
                IslandShadows.filterMode = FilterMode.Point;
                IslandShadows.wrapMode = TextureWrapMode.Clamp;
                IslandShadows.enableRandomWrite = true;
                IslandShadows.Create();
            }

            if(IslandShadowStage == null){
                IslandShadowStage = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandShadowStage.name = "Island Shadow Stage";
                IslandShadowStage.filterMode = FilterMode.Point;
                IslandShadowStage.wrapMode = TextureWrapMode.Clamp;
                IslandShadowStage.enableRandomWrite = true;
                IslandShadowStage.Create();
            }

            if(IslandFoamMask == null){
                IslandFoamMask = new RenderTexture(textureSizeX, textureSizeY, 4);
                IslandFoamMask.name = "Island Foam Mask";
                IslandFoamMask.filterMode = FilterMode.Point;
                IslandFoamMask.wrapMode = TextureWrapMode.Clamp;
                IslandFoamMask.enableRandomWrite = true;
                IslandFoamMask.Create();
            }

            if(temp == null){
                temp = new RenderTexture(textureSizeX, textureSizeY, 32, UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32A32_SFloat);
                temp.name = "temp";
                temp.filterMode = FilterMode.Point;
                temp.wrapMode = TextureWrapMode.Clamp;
                temp.enableRandomWrite = true;
                temp.Create(); 
            }

            if(temp2 == null){
                temp2 = new RenderTexture(textureSizeX, textureSizeY, 4);
                temp2.name = "temp2";
                temp2.filterMode = FilterMode.Point;
                temp2.wrapMode = TextureWrapMode.Clamp;
                temp2.enableRandomWrite = true;
                temp2.Create();
            }

            // Kernel 0's textures are bound once here, so the R rebuild in Update only resends the
            // values that change.
            IslandCS.SetTexture(0, "IslandMask", IslandMask);
            IslandCS.SetTexture(0, "IslandHeightMap", IslandHeightMap);
            IslandCS.SetTexture(0, "IslandColorMap", IslandColorMap);
            IslandCS.SetFloat("resolutionWidth", IslandColorMap.width);
            IslandCS.SetFloat("resolutionHeight", IslandColorMap.height);
            IslandCS.SetInt("noiseOctaves", noiseOctaves);
            IslandCS.SetFloat("noiseScale", noiseScale);
            IslandCS.SetFloat("islandSize", islandSize);
            // Random.Range with int bounds excludes the upper one, so each seed is an integer from
            // 1 to 999998, stored as a float.
            seed1 = UnityEngine.Random.Range(1,999999);
            seed2 = UnityEngine.Random.Range(1,999999);
            IslandCS.SetFloat("seed1", seed1);
            IslandCS.SetFloat("seed2", seed2);

            // 1920/8 by 1080/8 gives 240 by 135 thread groups.
            IslandCS.Dispatch(0, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);

            // Kernel 1 is given only IslandMask and runs after kernel 0 has run on the same
            // texture.
            IslandCS.SetTexture(1, "IslandMask", IslandMask);
            IslandCS.Dispatch(1, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);

            ShoreBakerCS.SetTexture(0, "IslandMask", IslandMask);
            ShoreBakerCS.SetTexture(0, "IslandShoreMask", IslandFoamMask);
            ShoreBakerCS.SetInt("searchDimensions", searchDimensions);
            ShoreBakerCS.SetFloat("distToShore", shoreDist);
            ShoreBakerCS.SetFloat("resolutionWidth", IslandColorMap.width);
            ShoreBakerCS.SetFloat("resolutionHeight", IslandColorMap.height);
            // The shore bake uses five times the island noise scale, 1.5 with the default 0.3, and
            // the same seeds as Origin; RegenerateFoamMap repeats these steps.
            ShoreBakerCS.SetFloat("noiseScale", noiseScale * 5);
            ShoreBakerCS.SetFloat("islandSize", islandSize);
            ShoreBakerCS.SetVector("Origin", new Vector2(seed1, seed2));
            ShoreBakerCS.SetVector("calculateDimensions", calculateDimensions);
            ShoreBakerCS.Dispatch(0, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);
        }        

        /// <summary>
        /// Stages: color map, foamed or not, into IslandOutput; that, shadowed or not, into temp;
        /// temp through the extractor into IslandShadows and the stage material into
        /// IslandShadowStage; last, temp, clouded through temp2 or not, back into IslandOutput,
        /// overwriting the first stage. Extraction and staging run even with shadows off.
        /// </summary>
        void OnRenderImage(RenderTexture source, RenderTexture destination) {
            shadowMaterial.SetTexture("_MainTex", IslandColorMap);
            shadowMaterial.SetTexture("_HeightMapTex", IslandMask);
            // u and v come from Update and circle in [0,1]; the sun height stays at 2.
            shadowMaterial.SetVector("_SunPos", new Vector3(u, 2, v));
            shadowMaterial.SetFloat("_ShadowAttenuation", shadowAttenuation);

            foamMaterial.SetTexture("_MainTex", IslandColorMap);
            foamMaterial.SetTexture("_ShoreMapTex", IslandFoamMask);
            foamMaterial.SetFloat("_FoamSpeed", foamSpeed);
            foamMaterial.SetFloat("_FoamScale", foamScale);
            foamMaterial.SetFloat("_FoamThickness", foamThickness);

            if(enableFoam)
                Graphics.Blit(IslandColorMap, IslandOutput, foamMaterial);
            else
                Graphics.Blit(IslandColorMap, IslandOutput);
            
            
            if(enableShadows)
                Graphics.Blit(IslandOutput, temp, shadowMaterial);
            else
                Graphics.Blit(IslandOutput, temp);
            
            Graphics.Blit(temp, IslandShadows, shadowExtractorMaterial);
            shadowStageMaterial.SetTexture("_ShadowMask", IslandShadows);
            Graphics.Blit(temp, IslandShadowStage, shadowStageMaterial);

            if(enableClouds) {
                Graphics.Blit(temp, temp2); // Needs to clear out the render first

                cloudsMaterial.SetFloat("noiseScale", cloudsNoiseScale);
                cloudsMaterial.SetFloat("cloudsThreshold", cloudsNoiseScale);
                cloudsMaterial.SetInt("noiseOctaves", cloudsOctaves);
                cloudsMaterial.SetFloat("cloudsSpeed", cloudsSpeed);

                cloudsMaterial.SetFloat("fadeDist", fadeDist);
                cloudsMaterial.SetFloat("cloudsThreshold", cloudsThreshold);
                
                cloudsMaterial.SetVector("_CloudsColor", _cloudsColor);

                cloudsMaterial.SetFloat("a", horizontalAxis);
                cloudsMaterial.SetFloat("b", verticalAxis);
                
                Graphics.Blit(temp2, IslandOutput, cloudsMaterial);
            } else
                Graphics.Blit(temp, IslandOutput);
                    
            // The camera image passes through untouched; the island is seen only through
            // IslandImage.
            Graphics.Blit(source, destination);
        }

        void Update() {
            // Each key flips its flag once per press; OnRenderImage reads the flags on the next
            // render.
            if(Input.GetKeyDown(KeyCode.Space))
                enableShadows = !enableShadows;

            if(Input.GetKeyDown(KeyCode.LeftShift))
                enableFoam = !enableFoam;
            
            if(Input.GetKeyDown(KeyCode.LeftControl))
                enableClouds = !enableClouds;
            
            // Rebuilds with fresh seeds: textures and other parameters stay bound from Start, so
            // only these values are resent, then kernels 0 and 1 rerun and the shore mask is
            // rebaked over the full-size calculateDimensions.
            if(Input.GetKeyDown(KeyCode.R)) {
                seed1 = UnityEngine.Random.Range(1,999999);
                seed2 = UnityEngine.Random.Range(1,999999);

                IslandCS.SetFloat("noiseScale", noiseScale);
                IslandCS.SetFloat("islandSize", islandSize);
                IslandCS.SetFloat("seed1", seed1);
                IslandCS.SetFloat("seed2", seed2);

                IslandCS.Dispatch(0, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);
                IslandCS.Dispatch(1, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);
                calculateDimensions = new Vector4(0,0,textureSizeX, textureSizeY);
                RegenerateFoamMap();
            }

            if(Input.GetKeyDown(KeyCode.I))
                enableUIInfo = !enableUIInfo;

            if(Input.GetKeyDown(KeyCode.U))
                enableFPSLimiter = !enableFPSLimiter;

            // Moves the sun on a circle of radius 0.5 around (0.5, 0.5); a full turn takes
            // 2π/sunSpeed seconds, about 628 s at the default 0.01.
            u = Mathf.Sin(Time.time * sunSpeed) * 0.5f + 0.5f;
            v = Mathf.Cos(Time.time * sunSpeed) * 0.5f + 0.5f;

            IslandImage.texture = IslandOutput;
            if(Time.frameCount % 30 == 0) {
                // Rate from a single frame's deltaTime, refreshed every 30 frames; 0.016 s prints
                // "62.5".
                currentFPS = (1f / Time.deltaTime).ToString("F1");
            }
        }

        private void SetShoreDist(float v) => shoreDist = v;

        /// <summary>
        /// Binds the textures created in Start, so it must run after Start; it uses the current
        /// seeds, settings and calculateDimensions.
        /// </summary>
        public void RegenerateFoamMap(){
            ShoreBakerCS.SetTexture(0, "IslandMask", IslandMask);
            ShoreBakerCS.SetTexture(0, "IslandShoreMask", IslandFoamMask);
            ShoreBakerCS.SetInt("searchDimensions", searchDimensions);
            ShoreBakerCS.SetFloat("distToShore", shoreDist);
            ShoreBakerCS.SetFloat("resolutionWidth", IslandColorMap.width);
            ShoreBakerCS.SetFloat("resolutionHeight", IslandColorMap.height);
            ShoreBakerCS.SetFloat("noiseScale", noiseScale * 5);
            ShoreBakerCS.SetFloat("islandSize", islandSize);
            ShoreBakerCS.SetVector("Origin", new Vector2(seed1, seed2));
            ShoreBakerCS.SetVector("calculateDimensions", calculateDimensions);
            ShoreBakerCS.Dispatch(0, IslandColorMap.width / 8, IslandColorMap.height / 8, 1);
        }

        /// <summary>
        /// Only stores the value; it reaches the shader on the next RegenerateFoamMap.
        /// </summary>
        public void SetCalculateDimensions(Vector4 dimensions) => calculateDimensions = dimensions;

        /// <summary>
        /// ReadPixels copies from the active render texture, so the argument is made active for the
        /// read and the previous one restored. The read is always 1920x1080 from the origin,
        /// whatever the texture's size. The PNG, named after texture.name, goes to an Output folder
        /// under Application.dataPath, which must already exist or File.WriteAllBytes throws.
        /// </summary>
        public void SaveRenderTexture(RenderTexture texture) {
            RenderTexture prevActive = RenderTexture.active;
            RenderTexture.active = texture;

            Texture2D image = new Texture2D(textureSizeX, textureSizeY, TextureFormat.RGBA32, false);
            image.ReadPixels(new Rect(0, 0, textureSizeX, textureSizeY), 0, 0);
            image.Apply();
            
            RenderTexture.active = prevActive;

            var bytes = image.EncodeToPNG();
            Debug.Log(Application.dataPath);
            File.WriteAllBytes(Application.dataPath + "/Output/" + texture.name + ".png", bytes);
            Destroy(image);
        }

        private void OnGUI() {

            if(enableFPSLimiter) {
                GUILayout.BeginHorizontal();
                GUIStyle targetFPSLabel = new GUIStyle();
                targetFPSLabel.fontSize = 30;
                // A targetFrameRate of -1 means no target and prints as Unlimited; the object cast
                // gives both branches of the conditional one type.
                GUI.Label(new Rect(0,0,100, 20), "Target FPS :" + (Application.targetFrameRate == -1 ? "Unlimited" : (object)Application.targetFrameRate) + " | FPS: " +currentFPS, targetFPSLabel);
                GUIStyle fpsSetter = new GUIStyle("button");
                fpsSetter.fontSize = 30;
                if(GUI.Button(new Rect(0,35, 100, 50), "30", fpsSetter)) Application.targetFrameRate = 30;
                if(GUI.Button(new Rect(100,35, 100, 50), "60", fpsSetter)) Application.targetFrameRate = 60;
                if(GUI.Button(new Rect(200,35, 100, 50), "120", fpsSetter)) Application.targetFrameRate = 120;
                if(GUI.Button(new Rect(300,35, 100, 50), "240", fpsSetter)) Application.targetFrameRate = 240;
                if(GUI.Button(new Rect(400,35, 200, 50), "Unlimited", fpsSetter)) Application.targetFrameRate = -1;
                GUILayout.EndHorizontal();
            }
            
            if(enableUIInfo) {
                GUIStyle infoStyle = new GUIStyle();
                infoStyle.fontSize = 30;
                infoStyle.alignment = TextAnchor.UpperLeft;
                // Placed 300 pixels above the screen bottom so it stays in the lower left at any
                // resolution.
                GUI.Label(new Rect(10, Screen.height - 300, 800, 400), "Right Click to destroy at mouse position.\nMiddle Click to destroy at scattered positions.\nScroll mouse to vary the impact radius.\nSpace to toggle shadows.\nLeftShift to toggle foam.\nLeftCtrl to toggle clouds.\nR to generate a Random Island.\nI to toggle info.", infoStyle); 
            }
        }
    }
    
    /// <summary>
    /// Plain data for one impact: color, position, radius and timing; Serializable lets Unity store
    /// it in inspector fields.
    /// </summary>
    [System.Serializable]
    public struct ImpactPoint
    {
        public Color color;
        public Vector3 position;
        public float radius;
        public float impactTime;
        public float impactDuration;
    }
}
