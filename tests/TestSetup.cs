using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine loop, the tables and the singletons are one per process, as in the game: tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    /// <summary>
    /// Before any test touches the game: an empty data folder (a new player, no setting.json), no
    /// server folder, Resources from the output.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Application.persistentDataPath = NewFolder();
        ServerStandIn.GameServer.ResponseFolder = null;
    }

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>A server folder answering each path with the given JSON.</summary>
    public static string ServerFolder(params (string path, string json)[] answers)
    {
        string folder = NewFolder();
        foreach (var (path, json) in answers)
        {
            string file = Path.Combine(folder, path + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, json);
        }
        return folder;
    }
}
