using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one static scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a test's scene from GameObjects and removes them all afterwards, kept ones included.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly List<GameObject> made = new List<GameObject>();

    protected GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        made.Add(go);
        return go;
    }

    /// <summary>
    /// What the action writes to the console output, where the Unity console goes.
    /// </summary>
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    public void Dispose()
    {
        made.ForEach(UnityEngine.Object.Destroy);
    }
}
