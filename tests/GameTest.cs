// Test base: a fresh engine, fresh game statics and an empty save folder for every test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test builds on this class. The assembly attribute runs the tests one at a time, because
/// all of them share the engine and the game's static fields.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Taken once, when the class is first used and before any test has changed the game, so each
    /// reset returns to the first-load values.
    /// </summary>
    static readonly Dictionary<FieldInfo, object> initialStatics = SnapshotStatics();
    /// <summary>
    /// A new GUID gives each test instance its own folder, and GAME_DATA_DIR points the game's
    /// saves at it.
    /// </summary>
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Engine.Reset();
        ResetStatics();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(dataDir, true);
    }

    static IEnumerable<FieldInfo> GameStatics()
    {
        // Open generic types are skipped because their static fields cannot be read. Constants and
        // readonly fields are skipped because they are never reassigned. DeclaredOnly keeps an
        // inherited field from appearing twice.
        return typeof(SaveData).Assembly.GetTypes()
            .Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
    }

    static Dictionary<FieldInfo, object> SnapshotStatics()
    {
        return GameStatics().ToDictionary(f => f, f => f.GetValue(null));
    }

    /// <summary>Puts every static field of the game back as the game starts it: collections emptied, objects dropped.</summary>
    static void ResetStatics()
    {
        foreach (var pair in initialStatics)
        {
            // The snapshot holds the collection object itself, so it is emptied in place rather
            // than replaced.
            if (pair.Value is IDictionary)
            {
                ((IDictionary)pair.Value).Clear();
            }
            else if (pair.Value is IList)
            {
                ((IList)pair.Value).Clear();
            }
            else if (!(pair.Value is UnityEngine.Object))
            {
                // Other values, including null and value types, are written back as they were
                // snapshotted. Unity objects are set to null, because the engine they belonged to
                // has been reset.
                pair.Key.SetValue(null, pair.Value);
            }
            else
            {
                pair.Key.SetValue(null, null);
            }
        }
    }

    /// <summary>Runs frames for the given seconds.</summary>
    protected static void Run(float seconds)
    {
        // One frame is stepped per 0.05 s, rounded: Run(1.1f) steps 22 frames, and Run(0.01f)
        // steps none.
        for (int frames = Mathf.RoundToInt(seconds / 0.05f); frames > 0; frames--)
        {
            Engine.Step(0.05f);
        }
    }
}
