using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine and fresh save and backend folders for each test.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected string SaveFolder => Path.Combine(Folder, "save");
        protected string BackendFolder => Path.Combine(Folder, "backend");

        protected GameTest()
        {
            Engine.Reset();
            Application.persistentDataPath = SaveFolder;
            Engine.BackendFolder = BackendFolder;
            Directory.CreateDirectory(SaveFolder);
        }

        protected static void Wait(float seconds) => Host.Program.Wait(seconds);

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
