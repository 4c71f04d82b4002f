/*
 * Switches the app from XR rendering to a flat view on a second monitor when a screen-mode flag
 * reads true. Start launches a coroutine that disables XR, activates the second display, clones
 * the main camera by reflection into a child camera aimed at that display, and raises the
 * frame-rate target. A static flag keeps the setup from completing twice in one process, and
 * SteamVR_Recenter reads CameraHeight for the rig height in this mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.XR;
using Solvira.Utility;

namespace Solvira.Utility.VR
{
    public class ScreenMode : Singleton<ScreenMode>
    {
        public float cameraHeight = 1.7f;

        static bool s_isScreenModeEnabled = false;
        public static bool ScreenModeEnabled
        {
            get
            {
                try
                {
                    // Any failure while reading the flag is logged as a warning and treated as
                    // off.
                    return PatientManager.GPv3.GetValue<bool>("screenMode");
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogWarning(e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Falls back to 1.7 when no ScreenMode instance exists.
        /// </summary>
        public static float CameraHeight => Instance?.cameraHeight ?? 1.7f;

        // Start is called before the first frame update
        void Start()
        {
            if (ScreenModeEnabled)
                StartCoroutine(EnableSecondScreenDisplay());
        }

        static IEnumerator EnableSecondScreenDisplay()
        {
            if (s_isScreenModeEnabled)
                yield break;

            // At least two displays are needed, because index 1 is the second screen used below.
            if (Display.displays.Length <= 1)
            {
                GameConsole.LogError("[SecondScreenDisplay] Can't enable second screen mode", "Not enought display detected");
                yield break;
            }

            GameConsole.Log("[ScreenMode] Screen mode activation");
            GameConsole.LogWarning("[ScreenMode] Can't enable screen mode in Editor", "Please select Display2 in the Game view");
            #region Setup VR
            XRSettings.enabled = false;
            #endregion

            #region Settup display
            // Activates display 1 at its native resolution with a 60 Hz refresh rate.
            Display.displays[1].Activate(Display.displays[1].systemWidth, Display.displays[1].systemHeight, 60);
            #endregion

            #region Duplicate camera
            if (Camera.main == null)
            {
                GameConsole.LogError("[ScreenMode] Can't enable screen mode", "Can't access the main camera");
                yield break;
            }

            // Create a temp camera for 2nd monitor
            GameObject go = new GameObject("[ScreenMode] SecondScreenCamera");
            // Parenting with zero local offset makes the new camera follow the main camera's pose
            // every frame.
            go.transform.SetParent(Camera.main.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;

            DuplicateAllComponents(Camera.main.gameObject, go);

            // Disable the main camera's audio listener
            AudioListener audioListener = Camera.main.GetComponent<AudioListener>();
            // The clone gets its own AudioListener when the main camera has one, so the original
            // is turned off to leave a single active listener.
            if (audioListener) audioListener.enabled = false;

            // Setup 2nd camera
            Camera screenCamera = go.GetComponent<Camera>();
            screenCamera.targetDisplay = 1;
            // Renders to the second display with no stereo eye, so it draws a single flat image.
            screenCamera.stereoTargetEye = StereoTargetEyeMask.None;
            #endregion

            #region Setup application
            // Unity ignores targetFrameRate while vSync is on, so vSync is turned off for the 90
            // fps target to apply.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 90;
            #endregion

            s_isScreenModeEnabled = true;
        }

        #region Utilities
        static void DuplicateAllComponents(GameObject source, GameObject destination)
        {
            Component[] components = source.GetComponents<Component>();
            foreach (Component component in components)
            {
                // Transform is skipped because every GameObject already has one and AddComponent
                // cannot add a second.
                if(component.GetType() == typeof(Transform))
                {
                    continue;
                }
                CopyComponent(component, destination);
            }
        }
        static T CopyComponent<T>(T component, GameObject destination) where T : Component
        {
            System.Type type = component.GetType();
            // The listed names are left alone. Every other public property is copied inside its
            // own try, so one that throws or is read-only does not stop the rest.
            List<string> ignoreKey = new() { "name", "transform", "gameObject", "rigidbody", "camera", "scene" };
            Component copy = destination.AddComponent(type);
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                try
                {
                    if (ignoreKey.Contains(property.Name)) continue;
                    property.SetValue(copy, property.GetValue(component));
                }
                catch (System.Exception)
                {
                }
            }
            return copy as T;
        }
        #endregion
    }
}
