using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game built through the host, with its profiles in a folder of its own.</summary>
public sealed class Play : IDisposable
{
    public readonly string folder = Path.Combine(Path.GetTempPath(), "puzzle-tests-" + Guid.NewGuid().ToString("N"));
    public GameScene scene;

    public Play(string profile = "Tester", bool easy = true)
    {
        Application.persistentDataPath = folder;
        scene = GameScene.Build(profile, easy);
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands)
            scene.Run(command);
    }

    public GameObject Get(string name) => scene.Find(name);
    public T Get<T>(string name) => Get(name).GetComponent<T>();
    public Vector3 At(string name) => Get(name).transform.position;
    public bool Shown(string name) => Get(name).activeInHierarchy;

    /// <summary>Opens the profile, then the level, and waits until the character stands at the entry.</summary>
    public void Open(string level)
    {
        Do("click ProfileButton", "wait 0.5", "click " + level, "wait 4");
    }

    public void Drag(float fromX, float fromY, float toX, float toY)
    {
        Do($"press {fromX} {fromY}", "wait 0.2", $"move {toX} {toY}", "release");
    }

    /// <summary>Cell (x, y) of the level's grid, in world units.</summary>
    public static Vector3 Cell(float x, float y) => new Vector3(-45 + 10 * x, -65 - 10 * y, 0);

    public void Dispose()
    {
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }
}
