using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test is a fresh start of the program: static state as at first load, an empty engine, fresh save and backend folders.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected string SaveFolder => Path.Combine(Folder, "save");
        protected string BackendFolder => Path.Combine(Folder, "backend");
        /// <summary>What the game wrote with Debug.Log.</summary>
        protected readonly List<string> Log = new List<string>();

        protected GameTest()
        {
            Engine.Reset();
            StaticState.Restore();
            Engine.Log = Log.Add;
            Application.persistentDataPath = SaveFolder;
            Engine.BackendFolder = BackendFolder;
            Directory.CreateDirectory(SaveFolder);
        }

        /// <summary>Starts the program from scene 0 as the host does and runs until the main menu is up.</summary>
        protected void Boot(float seconds = 8)
        {
            Engine.Reset();
            StaticState.Restore();
            Engine.Log = Log.Add;
            Host.Program.Boot(SaveFolder, BackendFolder);
            Wait(seconds);
        }

        /// <summary>Quits as a user does and starts again with the same folders.</summary>
        protected void Restart()
        {
            Wait(1);
            Host.Program.Quit();
            Boot();
        }

        /// <summary>Types a name and taps Check, then Confirm.</summary>
        protected static void PickName(string name)
        {
            Call("UI_Menu_SelectName.SetName", name);
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            Call("UI_Menu_SelectName.CheckName");
            Wait(2);
        }

        /// <summary>Chooses a starting hero on the first-start panel.</summary>
        protected static void PickHero(int id)
        {
            Call("UI_Menu_StartingHero.HeroClicked", id.ToString());
            Call("UI_Menu_StartingHero.SelectChampion");
            Wait(2);
        }

        protected static PlayerData Player => GameData.GetInstance().playerData;
        protected static string Saved(PlayFabHandler.UserDataEnum key) => PlayFabHandler.instance.GetDataFor(key);
        protected static T Panel<T>() where T : FenleLio.UI.UI_PanelBase => FenleLio.UI.CanvasController.GetPanel<T>();
        protected static bool Shown<T>() where T : FenleLio.UI.UI_PanelBase => Panel<T>() != null && Panel<T>().gameObject.activeInHierarchy;

        protected static void Wait(float seconds) => Host.Program.Wait(seconds);
        protected static string Screen() => Host.Program.Screen();
        protected static object Call(string target, params string[] args) => Host.Program.Call(target, args);

        public void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    /// <summary>The static fields of the game and the stand-ins as they were at first load, put back before each start.</summary>
    static class StaticState
    {
        static List<(FieldInfo field, object value, object[] items)> snapshot;

        public static void Restore()
        {
            if (snapshot == null)
            {
                snapshot = new List<(FieldInfo, object, object[])>();
                foreach (Type t in new[] { typeof(GameData).Assembly, typeof(Engine).Assembly }.SelectMany(a => a.GetTypes()))
                {
                    if (t.ContainsGenericParameters) continue;
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral) continue;
                        object v = f.GetValue(null);
                        snapshot.Add((f, v, v is IList l && !(v is Array) ? l.Cast<object>().ToArray() : v is IDictionary d ? d.Cast<DictionaryEntry>().Cast<object>().ToArray() : null));
                    }
                }
                return;
            }
            foreach (var (f, v, items) in snapshot)
            {
                if (items != null && v is IList list) { list.Clear(); foreach (object o in items) list.Add(o); }
                if (items != null && v is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in items) d.Add(e.Key, e.Value); }
                if (!f.IsInitOnly) f.SetValue(null, v);
            }
        }
    }
}
