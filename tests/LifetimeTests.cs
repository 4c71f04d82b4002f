/*
 * Checks which objects outlive Engine.LoadScene. The first Node added becomes Node.Instance and
 * survives the load. A later Node survives only until the load. SceneNode calls
 * MakeSingleton(true) in Awake, becomes its Instance and is still destroyed by the load. A second
 * DontDestroyOnLoad object is destroyed at once, along with its child.
 */
using LorreNix;
using UnityEngine;
using Xunit;

public class LifetimeTests : SceneTest
{
    class Node : Singleton<Node>
    {
    }

    class SceneNode : Singleton<SceneNode>
    {
        void Awake()
        {
            MakeSingleton(true);
        }
    }

    [Fact]
    public void FirstSingletonIsTheInstanceAndKeptAcrossSceneLoads()
    {
        Node first = Make("First").AddComponent<Node>();
        Node later = Make("Later").AddComponent<Node>();
        SceneNode scoped = Make("Scoped").AddComponent<SceneNode>();
        // The later Node is not destroyed by AddComponent itself; the asserts after the load show
        // that it is gone then.
        Assert.True(later != null);
        Assert.Same(first, Node.Instance);
        Assert.Same(scoped, SceneNode.Instance);

        Engine.LoadScene();
        Assert.True(first != null);
        Assert.True(later == null);
        Assert.True(scoped == null);
    }

    [Fact]
    public void OneDontDestroyOnLoadIsKeptAndDuplicatesAreDestroyed()
    {
        GameObject first = Make("First");
        first.AddComponent<DontDestroyOnLoad>();
        Engine.LoadScene();
        Assert.True(first != null);

        // Unlike the later Node above, this duplicate and its child are gone before any scene
        // load.
        GameObject duplicate = Make("Duplicate");
        GameObject child = Make("Child", duplicate.transform);
        duplicate.AddComponent<DontDestroyOnLoad>();
        Assert.True(duplicate == null);
        Assert.True(child == null);
    }
}
