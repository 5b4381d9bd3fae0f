/*
 * Lets the player stamp circular impacts onto an island's mask and color map with the mouse.
 * Update tracks the clamped cursor and a scroll-adjusted radius. Right click adds one impact, and
 * middle click adds a random cluster. ImpactsAroundPosition snapshots the current mask and uploads
 * the points to a compute buffer. It dispatches the kernel, then hands the island a padded
 * bounding box of the impacts before asking it to regenerate foam. The static instance is set in
 * Awake, so the last component to awake wins.
 */
using System.Collections.Generic;
using UnityEngine;
namespace WaterWays
{
    public class ImpactPoints : MonoBehaviour
    {
        public static ImpactPoints instance;

        [Range(10f, 100f)]
        public float impactRadius = 50f;
        [SerializeField] private Island island;
        [SerializeField] private ComputeShader impactPointsShader;
        private const int textureSizeX = 1920, textureSizeY = 1080;

        private Vector2 impactPosition;
        public List<ImpactPoint> impactPoints;
        public ComputeBuffer impactPointsBuffer;

        public RenderTexture refIslandMap { get; private set; }

        void Awake()
        {
            instance = this;
            // Start repeats this lookup, so an Island on the same object is found in either
            // method.
            if (island == null) island = GetComponent<Island>();
        }

        void Start()
        {
            if (island == null) island = GetComponent<Island>();

            if (refIslandMap == null)
            {
                refIslandMap = new RenderTexture(textureSizeX, textureSizeY, 4);
                refIslandMap.filterMode = FilterMode.Point;
                refIslandMap.wrapMode = TextureWrapMode.Repeat;
                refIslandMap.enableRandomWrite = true;
                refIslandMap.Create();
            }
        }

        void Update()
        {
            impactPosition = Input.mousePosition;
            impactPosition.x = Mathf.Clamp(impactPosition.x, 0, Screen.width);
            impactPosition.y = Mathf.Clamp(impactPosition.y, 0, Screen.height);
            // Each scroll step changes the radius by 2, and the next lines clamp it to 10 to 100.
            impactRadius += Input.mouseScrollDelta.y * 2;
            if (impactRadius < 10f) impactRadius = 10f;
            if (impactRadius > 100f) impactRadius = 100f;

            if (Input.GetMouseButtonDown(1)) ImpactsAroundPosition(1, 0, 0);
            // The int overload of Random.Range excludes the maximum, so a cluster has 4 to 9
            // impacts. They sit within 100 pixels of the cursor and vary by up to 25 in radius.
            if (Input.GetMouseButtonDown(2)) ImpactsAroundPosition(Random.Range(4, 10), 100f, 25f);
            
        }

        public void ImpactsAroundPosition(int max = 5, float spread = 0f, float sizeVariation = 0f)
        {
            
            // This copy is made before the dispatch, so the kernel receives the pre-impact mask
            // alongside the live one.
            Graphics.Blit(island.IslandMask, refIslandMap); //Set the reference of the current island map

            impactPoints = new List<ImpactPoint>();
            for (int i = 0; i < max; i++)
            {
                ImpactPoint impactPoint = new ImpactPoint();
                impactPoint.position = impactPosition + Random.insideUnitCircle * spread;
                impactPoint.radius = impactRadius + Random.Range(-sizeVariation, sizeVariation);
                impactPoints.Add(impactPoint);
            }

            // A new buffer is made on every call and released at the end of the method.
            impactPointsBuffer = new ComputeBuffer(impactPoints.Count, 40);
            impactPointsBuffer.SetData(impactPoints);

            impactPointsShader.SetTexture(0, "IslandMask", island.IslandMask);
            impactPointsShader.SetTexture(0, "refIslandMask", refIslandMap);
            impactPointsShader.SetTexture(0, "IslandColorMap", island.IslandColorMap);
            impactPointsShader.SetBuffer(0, "impactPoints", impactPointsBuffer);
            impactPointsShader.SetInt("numPoints", impactPoints.Count);
            // Thread groups are sized from the color map, not from the fixed 1920x1080 reference
            // texture.
            impactPointsShader.Dispatch(0, island.IslandColorMap.width / 8, island.IslandColorMap.height / 8, 1);

            //compute calculate dimentions whenever we impact an island
            island.SetCalculateDimensions(ComputeCalculateDimensions(impactPoints)); 
            
            //Recalculate the foam of the island
            island.RegenerateFoamMap(); 

            impactPointsBuffer.Release();
        }

        /// <summary>
        /// Returns the calculation of the area to calculate the island
        /// </summary>
        private Vector4 ComputeCalculateDimensions(List<ImpactPoint> pos)
        {
            // Min starts at the texture size and max at 0, so an empty list yields (1920, 1080, 0,
            // 0).
            float minX = textureSizeX, minY = textureSizeY;
            float maxX = 0, maxY = 0;

            for (int i = 0; i < pos.Count; i++)
            {
                // Each point's radius plus twice the island's shoreDist pads the box, and the
                // result is not clamped to the texture. For example, a point at (500, 300) with
                // radius 50 and shoreDist 10 gives (430, 230, 570, 370).
                if (pos[i].position.x - pos[i].radius - island.shoreDist * 2 < minX) minX = pos[i].position.x - pos[i].radius - island.shoreDist * 2;
                if (pos[i].position.y - pos[i].radius - island.shoreDist * 2 < minY) minY = pos[i].position.y - pos[i].radius - island.shoreDist * 2;
                if (pos[i].position.x + pos[i].radius + island.shoreDist * 2 > maxX) maxX = pos[i].position.x + pos[i].radius + island.shoreDist * 2;
                if (pos[i].position.y + pos[i].radius + island.shoreDist * 2 > maxY) maxY = pos[i].position.y + pos[i].radius + island.shoreDist * 2;
            }

            return new Vector4(minX, minY, maxX, maxY);
        }

    }

}
