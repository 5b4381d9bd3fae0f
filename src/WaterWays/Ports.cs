/*
 * Inspector-only setup for ports: a compute shader and a port count from 1 to 10; Start and Update
 * are empty.
 */
using UnityEngine;

namespace WaterWays{
    public class Ports : MonoBehaviour
    {
        //Cross Platform Power
        [SerializeField] private ComputeShader PortsCS;

        [Range(1,10)]
        public int maxPortCount = 3;

        void Start()
        {
            
        }

        void Update()
        {
            
        }
    }
}
