/*
 * Steps through Cameras on each press of the Switch key. The current camera is disabled, and the
 * next one is enabled and made the ocean renderer's viewpoint.
 */
using Crest;
using System.Collections.Generic;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class CameraSwitcher : MonoBehaviour
    { 
        private Camera currentCamera;
        private int cameraIdx = 0;

        public List<Camera> Cameras;
        public KeyCode Switch;
        public OceanRenderer OceanRenderer;

        void Start() { 
            currentCamera = Camera.main;        
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(Switch)) {
                // The index wraps before indexing, so with three cameras the presses pick 0, 1, 2,
                // 0. The first press moves from Camera.main to Cameras[0].
                if(cameraIdx >= Cameras.Count)
                {
                    cameraIdx = 0;
                }
                
                currentCamera.enabled = false;
            
                currentCamera = Cameras[cameraIdx];
            
                OceanRenderer.Viewpoint = currentCamera.transform;
                currentCamera.enabled = true;


                            cameraIdx++;

            }
        }
    }
}
