/*
 * Tests two VR helpers. ScreenMode, driven by the "screenMode" parameter, copies the main camera
 * onto a second display and turns off XR, vSync and the original audio listener. SteamVR_Recenter
 * moves its rig so that the main camera stands over a base transform, or over the origin, and
 * faces the same way. The ScreenMode test builds state in steps: parameter off, parameter missing,
 * one display, two displays, then a repeat. This matters because the setup runs only once per run,
 * held in a static flag.
 */
using System;
using System.Reflection;
using LorreNix.Parameters;
using Solvira;
using Solvira.Utility.VR;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

public class VRTests : SceneTest
{
    /// <summary>
    /// Adds a manager with only the "screenMode" entry, set to the given value.
    /// </summary>
    void MakeManager(bool screenMode)
    {
        Make("Parameters").AddComponent<ParametersManager>().parameters.Add(new Parameter { parameterID = "screenMode", valueBool = screenMode });
    }

    Transform MakeCamera(Transform rig)
    {
        GameObject camera = Make("Main Camera", rig);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        return camera.transform;
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }

    /// <summary>
    /// True while no ScreenMode setup has happened: XR enabled, the last display inactive and vSync
    /// at 1.
    /// </summary>
    static bool Unchanged() => XRSettings.enabled && !Display.displays[Display.displays.Length - 1].active && QualitySettings.vSyncCount == 1;

    [Fact]
    public void ScreenModeSetsUpTheSecondDisplayOnceWhenOn()
    {
        Display.displays = new[] { new Display() };
        Transform camera = MakeCamera(Make("Rig").transform);

        MakeManager(false);
        Make("Off").AddComponent<ScreenMode>();
        Engine.Frame();
        Assert.True(Unchanged());

        // Renaming the entry makes "screenMode" missing, which the next ScreenMode reports with a
        // console warning.
        ParametersManager.GetParameter("screenMode").parameterID = "other";
        Make("Missing").AddComponent<ScreenMode>();
        Assert.StartsWith("Warning: ", Output(() => Engine.Frame()));
        Assert.True(Unchanged());

        // Sets the renamed entry to true and then renames it back, so "screenMode" is on while
        // only one display exists, which produces the logged error.
        ParametersManager.SetParameter("other", true);
        ParametersManager.GetParameter("other").parameterID = "screenMode";
        Make("One display").AddComponent<ScreenMode>();
        Assert.Contains("Error: <b>[SecondScreenDisplay]</b> Can't enable second screen mode", Output(() => Engine.Frame()));
        Assert.True(Unchanged());

        // The second display is activated at its system size, 1280 by 1024, and the copied camera,
        // a child of the main camera, renders to it with no stereo eye and takes over the audio
        // listener.
        Display.displays = new[] { new Display(), new Display { systemWidth = 1280, systemHeight = 1024 } };
        Make("Two displays").AddComponent<ScreenMode>();
        Engine.Frame();
        Assert.Equal((true, 1280, 1024), (Display.displays[1].active, Display.displays[1].renderingWidth, Display.displays[1].renderingHeight));
        Assert.False(XRSettings.enabled);
        Camera copy = camera.Find("[ScreenMode] SecondScreenCamera").GetComponent<Camera>();
        Assert.Equal((1, StereoTargetEyeMask.None), (copy.targetDisplay, copy.stereoTargetEye));
        Assert.True(copy.GetComponent<AudioListener>().enabled);
        Assert.False(camera.GetComponent<AudioListener>().enabled);
        Assert.Equal((0, 90), (QualitySettings.vSyncCount, Application.targetFrameRate));

        // Because of the once-a-run guard, this ScreenMode leaves XR on and adds no second camera
        // copy.
        XRSettings.enabled = true;
        Make("Again").AddComponent<ScreenMode>();
        Engine.Frame();
        Assert.True(XRSettings.enabled);
        Assert.Equal(1, camera.childCount);

        // A main camera with no audio listener; the once-a-run guard is reset for this case.
        typeof(ScreenMode).GetField("s_isScreenModeEnabled", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // The setup also works with no audio listener; the new copy is the camera's second child.
        UnityEngine.Object.Destroy(camera.GetComponent<AudioListener>());
        Make("No listener").AddComponent<ScreenMode>();
        Engine.Frame();
        Assert.Equal(1, camera.GetChild(1).GetComponent<Camera>().targetDisplay);
    }

    /// <summary>
    /// The rig is recentered on the second frame, not the first. In this example the camera ends at
    /// (2, 1.6, 3): it is above the target horizontally, keeps its own 1.6 height rather than the
    /// target's 0.5, and faces +X, the target's 90 degree yaw. The rig stays at y 0.
    /// </summary>
    [Fact]
    public void RigIsRecenteredOverTheTargetTwoFramesAfterStart()
    {
        GameObject target = Make("Target");
        target.transform.localPosition = new Vector3(2, 0.5f, 3);
        target.transform.localEulerAngles = new Vector3(0, 90, 0);
        GameObject rig = Make("Rig");
        Transform camera = MakeCamera(rig.transform);
        camera.localPosition = new Vector3(0.5f, 1.6f, 0.3f);
        camera.localEulerAngles = new Vector3(0, 40, 0);
        rig.AddComponent<SteamVR_Recenter>().basePosition = target.transform;

        Engine.Frame();
        AssertNear(new Vector3(0.5f, 1.6f, 0.3f), camera.position);
        Engine.Frame();
        AssertNear(new Vector3(2, 1.6f, 3), camera.position);
        AssertNear(new Vector3(1, 0, 0), camera.forward);
        Assert.Equal(0f, rig.transform.position.y);
        Assert.Equal(1.6f, SteamVR_Recenter.CurrentRecenteredHeight, 3);
    }

    [Fact]
    public void KeysAndThePatientManagerRecenterOnTheOrigin()
    {
        // With no basePosition, every recenter puts the camera at the origin facing +Z.
        GameObject rig = Make("Rig");
        Transform camera = MakeCamera(rig.transform);
        rig.AddComponent<SteamVR_Recenter>();
        Engine.Frame();
        Engine.Frame();

        Action[] recenters =
        {
            () => Engine.Frame("C"),
            () => Engine.Frame("joystick button 7"),
            () => PatientManager.Communication.OnRecenter.Invoke()
        };
        foreach (Action recenter in recenters)
        {
            // Moving and turning the camera before each recenter proves that each trigger resets
            // both position and direction.
            camera.localPosition += new Vector3(0.4f, 0, -0.2f);
            camera.localEulerAngles += new Vector3(0, 70, 0);
            Engine.Frame();
            Assert.NotEqual(0f, camera.position.x, 3);
            recenter();
            AssertNear(new Vector3(0, 0, 0), camera.position);
            AssertNear(Vector3.forward, camera.forward);
        }

        // With screenMode on, a recenter lifts the rig to ScreenMode.CameraHeight.
        MakeManager(true);
        Engine.Frame("C");
        Assert.Equal(ScreenMode.CameraHeight, rig.transform.position.y);

        GameObject other = Make("Other");
        other.AddComponent<SteamVR_Recenter>();
        // A second SteamVR_Recenter is removed as soon as it is added.
        Assert.Null(other.GetComponent<SteamVR_Recenter>());
    }
}
