/*
 * Checks BPlayerPrefs storage: writes are held in memory and saved to an encrypted gameData_*.dat
 * file after a delay, or at once when the app pauses. A fresh start reads the values back.
 * ForgetLoadedPrefs clears the class's private static isInit flag through reflection, so the next
 * read loads from disk as a restart would.
 */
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
            // Records whether a save file already existed right after the writes. The assert after
            // the wait checks it.
            string file = Directory.GetFiles(SaveFolder, "gameData_*.dat").Length == 0 ? null : "early";
            Wait(4);
            Assert.Null(file);
            // Still nothing on disk after 4 s. By 5.5 s exactly one file exists.
            Assert.Empty(Directory.GetFiles(SaveFolder, "gameData_*.dat"));
            Wait(1.5f);
            string saved = Assert.Single(Directory.GetFiles(SaveFolder, "gameData_*.dat"));
            // The file's text does not contain the stored string, so values are not saved as plain
            // text.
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
            // The pause message makes the save synchronous, so the values can be reread at once.
            Engine.Broadcast("OnApplicationPause", true);
            ForgetLoadedPrefs();
            Assert.True(BPlayerPrefs.GetBool("tutorialDone"));
        }
    }
}
