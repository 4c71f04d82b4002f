/*
 * Tests ProjectData's build and setup folder maps, keyed by machine name, where the current
 * machine is SystemInfo.deviceName. With nothing stored, the build folder defaults to Build beside
 * Application.dataPath. A machine with no entry gets the last stored path, and the setters store
 * values under the current machine.
 */
using Solvira.Tools;
using UnityEngine;
using Xunit;

public class ProjectDataTests
{
    [Fact]
    public void FoldersAreStoredPerMachine()
    {
        ProjectData data = new ProjectData();
        Assert.Equal(Application.dataPath + "/../Build", data.GetBuildFolder());
        data.SetBuildFolder("/builds");
        Assert.Equal("/builds", data.GetBuildFolder());

        data.setupFolder.Add("other-machine", "/s");
        Assert.Equal("/s", data.GetSetupFolder());
        data.SetSetupFolder("/setup");
        Assert.Equal("/setup", data.GetSetupFolder());
    }

    [Fact]
    public void NewMachineInheritsTheLastPathAndKeysStayUnique()
    {
        ProjectData data = new ProjectData();
        data.buildFolder.Add("first-machine", "/a");
        data.buildFolder.Add("other-machine", "/b");
        Assert.Equal("/b", data.GetBuildFolder());

        // Adding an existing key replaces its value without adding a second key. The indexer
        // appends a new key. The current machine's key appears third because GetBuildFolder above
        // inserted it.
        data.buildFolder.Add("first-machine", "/c");
        data.buildFolder["new-machine"] = "/d";
        Assert.Equal(new[] { "first-machine", "other-machine", SystemInfo.deviceName, "new-machine" }, data.buildFolder.Keys);
        Assert.Equal("/c", data.buildFolder.Get("first-machine"));
        Assert.Equal("", data.buildFolder.Get("missing"));
    }
}
