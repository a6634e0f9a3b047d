using System.IO;
using System.Reflection;
using FenleLio.Data;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests : GameTest
    {
        static void ForgetLoadedPrefs() =>
            typeof(BPlayerPrefs).GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

        [Fact]
        public void BPlayerPrefsSavesEncryptedAfterTheDelayAndLoadsOnNextStart()
        {
            ForgetLoadedPrefs();
            BPlayerPrefs.SetInt("gems", 42);
            BPlayerPrefs.SetString("name", "Ann");
            string file = Directory.GetFiles(SaveFolder, "gameData_*.dat").Length == 0 ? null : "early";
            Wait(4);
            Assert.Null(file);
            Assert.Empty(Directory.GetFiles(SaveFolder, "gameData_*.dat"));
            Wait(1.5f);
            string saved = Assert.Single(Directory.GetFiles(SaveFolder, "gameData_*.dat"));
            Assert.DoesNotContain("Ann", File.ReadAllText(saved));

            ForgetLoadedPrefs();
            Assert.Equal(42, BPlayerPrefs.GetInt("gems"));
            Assert.Equal("Ann", BPlayerPrefs.GetString("name"));
        }

        [Fact]
        public void BPlayerPrefsSavesAtOnceWhenTheAppPauses()
        {
            ForgetLoadedPrefs();
            BPlayerPrefs.SetBool("tutorialDone", true);
            Engine.Broadcast("OnApplicationPause", true);
            ForgetLoadedPrefs();
            Assert.True(BPlayerPrefs.GetBool("tutorialDone"));
        }

        [Fact]
        public void PersistentDataKeepsEachKindOfValueInPlayerPrefs()
        {
            new PersistentData<Pos2D>("cell", default(Pos2D)).value = new Pos2D(3, 7);
            new PersistentData<Vector3>("spot", Vector3.zero).value = new Vector3(1, 2, 3);
            new PersistentData<bool>("muted", false).value = true;

            Pos2D cell = new PersistentData<Pos2D>("cell", default(Pos2D)).value;
            Assert.Equal(3, cell.x);
            Assert.Equal(7, cell.y);
            Assert.Equal(new Vector3(1, 2, 3), new PersistentData<Vector3>("spot", Vector3.zero).value);
            Assert.True(new PersistentData<bool>("muted", false).value);
            var unset = new PersistentData<int>("never", 5);
            Assert.Equal(5, unset.value);
            unset.value = 9;
            unset.Reset();
            Assert.Equal(5, unset.value);
        }
    }
}
