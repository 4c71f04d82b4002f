/*
 * Recenters the VR rig this component sits on, so the head camera ends up at basePosition (or the
 * origin) facing its forward direction. The rig sits at floor height, or at ScreenMode's camera
 * height in screen mode. It recenters once two frames after start, whenever C or joystick button 7
 * is pressed, and whenever PatientManager.Communication raises OnRecenter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Solvira.Utility.VR
{
    public class SteamVR_Recenter : MonoBehaviour
    {
        [Tooltip("If this field is not set, the script will use the defauts Unity position and rotation.")]
        public Transform basePosition;

        private Camera _mainCamera;
        Camera MainCamera { get { return _mainCamera ?? (_mainCamera = Camera.main); } }
        Transform _cameraRig;
        Transform CameraRig { get { return _cameraRig ?? (_cameraRig = transform); } }

        public static float CurrentRecenteredHeight;
        static SteamVR_Recenter _instance;

        private void Awake()
        {
            // Make sure we are the single instance of this behaviour
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                // Destroys only this component, not the GameObject, so a duplicate leaves the rest
                // of its object intact.
                Destroy(this);
                return;
            }
        }

        private IEnumerator Start()
        {
            PatientManager.Communication.OnRecenter.AddListener(Recenter);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            Recenter();
        }

        void Update()
        {
            // Recenter manually by pressing C or the right joystick
            if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
                Recenter();
        }

        public void Recenter()
        {
            if (MainCamera == null)
            {
                Debug.LogError("[Recenter] Can't find main camera");
                return;
            }
            if (CameraRig == null)
            {
                Debug.LogError("[Recenter] Can't find camera rig");
                return;
            }
            
            // Calculate the correct positions of target and camera
            Vector3 realTargetPos = basePosition != null ? basePosition.position : Vector3.zero;
            Vector3 realTargetDir = basePosition != null ? basePosition.forward : Vector3.forward;
            // The yaw from the camera's horizontal forward to the target's. Example: a camera
            // facing +x and a target facing +z give 90, and subtracting it turns the rig so the
            // camera faces +z.
            float angle = Vector2.SignedAngle(new Vector2(MainCamera.transform.forward.x, MainCamera.transform.forward.z), new Vector2(realTargetDir.x, realTargetDir.z));
            CameraRig.localEulerAngles = new Vector3(0, CameraRig.localEulerAngles.y - angle, 0);

            // Computed after the rotation, so the offset uses the camera's rotated position.
            // Moving the rig by this offset puts the camera over the target in x and z.
            Vector3 realCamPos = realTargetPos - (MainCamera.transform.position - CameraRig.position);

            CameraRig.position = new Vector3(realCamPos.x, ScreenMode.ScreenModeEnabled ? ScreenMode.CameraHeight : 0, realCamPos.z);

            // Stores the camera's world height after the move.
            CurrentRecenteredHeight = MainCamera.transform.position.y;
        }
    }
}
