using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts in a new, empty world with its own save folder.</summary>
public abstract class World
{
    protected World()
    {
        Engine.LoadScene(true);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString()));
    }

    protected static T Make<T>(string name = "Test") where T : Component, new() => new GameObject(name).AddComponent<T>();
}
