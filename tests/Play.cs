using System;
using System.IO;
using BuildingCraftingAndSurvivalSystem;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state (singletons, the frame loop), so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Boots a scene of the start with its own save folder, and drives it with the start's
    /// commands, as a person would.
    /// </summary>
    public abstract class Play : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "bcss-test-" + Guid.NewGuid().ToString("N"));

        protected Play()
        {
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
        }

        protected static void Boot(string scene, bool mobile = false) => Game.Boot(scene, mobile);

        /// <summary>
        /// Runs each command line in turn and returns the last screen print.
        /// </summary>
        protected static string Do(params string[] lines)
        {
            string output = "";
            foreach (string line in lines) output = Game.Do(line);
            return output;
        }

        protected static string Screen() => Game.Screen();

        public void Dispose()
        {
            Host.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The game scene and what its tests reach for.
    /// </summary>
    public abstract class BcssPlay : Play
    {
        protected const string G = "EvmeniaSurvivalTutorialBase";
        protected static InventorySystem Inv => InventorySystem.Instance;
        protected static PlayerEquipment Eq => PlayerEquipment.Instance;
        protected static PlayerStats St => PlayerStats.Instance;

        // Walks back over the coin bag, apple and axe lying behind the spawn, and returns.
        protected static void Collect() => Do("run 1", "hold S", "run 0.4", "release S", "run 1", "hold W", "run 0.4", "release W", "run 1");
    }
}
