/*
 * Checks account and menu behaviour end to end by calling the panel methods a player's taps reach,
 * named as "Panel.Method" strings with an optional string argument. After each action the tests
 * read the screen text, the Player object, saved user data and recorded side effects. Wait follows
 * every step whose result appears later, so timed UI and backend replies have landed before the
 * asserts run. Restart sits between setting a value and checking it wherever a test claims the
 * value survives a new start. Test-only calls on PlayFabClientAPI and PhotonNetwork add other
 * accounts or drop the connection.
 */
using System.Globalization;
using System.Linq;
using FenleLio.UI;
using UnityEngine;
using Xunit;
using Data = PlayFabHandler.UserDataEnum;

namespace Tests
{
    /// <summary>Account, menu and settings jobs (J2-J10, J27), each through the calls a user's taps make.</summary>
    public class AccountJobTests : GameTest
    {
        /// <summary>
        /// Shared setup: a booted account named Ann that owns the first hero, with the menu
        /// tutorial still running, unlike the chest tests' NewPlayer.
        /// </summary>
        void NewPlayer()
        {
            Boot();
            PickName("Ann");
            PickHero(0);
        }

        [Fact]
        public void J2_ASecondStartShowsTheSavedProgress()
        {
            Boot();
            PickName("Ann");
            PickHero(2);
            // Worked numbers: the screen must read 17 gems and 60 gold after +5 and -40, so the
            // account holds 12 gems and 100 gold before these changes.
            Player.hardCurrency += 5;
            Player.softCurrency -= 40;
            Player.trophies = 1620;
            ItemTemplate sword = GameData.GetInstance().allItems[0];
            Player.AddItem(sword, 3);
            int slot = PlayerData.GetFreeChestSlot();
            // chestTypes is written directly, so SaveChests is called before Restart so that the
            // Silver chest can be read back from saved data.
            Player.chestTypes[slot] = ChestController.ChestType.Silver;
            Player.SaveChests();
            Restart();
            string screen = Screen();
            Assert.Contains("Gems: 17", screen);
            Assert.Contains("Gold: 60", screen);
            Assert.Contains("Trophies: 1620", screen);
            // Hero index 2 of the starting choice is the Viking here, as index 1 is the Samurai in
            // J5.
            Assert.Equal("Viking", Player.GetSelectedHero().Id);
            // Single requires exactly one owned entry for the sword, so adding 3 must grow one
            // stack to 3 rather than create three entries.
            Assert.Equal(3, Player.ownedItems.Single(i => i.Id == sword.Id).stackCount);
            Assert.Equal(ChestController.ChestType.Silver, Player.chestTypes[slot]);
        }

        [Fact]
        public void J3_ATakenNameIsRefusedAndAFreeOneIsConfirmed()
        {
            Boot();
            // Registers another account called Bob with 1600 trophies, so the name check finds
            // "Bob" taken.
            PlayFab.PlayFabClientAPI.AddOtherPlayerForTest("Bob", 1600);
            Call("UI_Menu_SelectName.SetName", "Bob");
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            Assert.Contains("That name is taken", Screen());
            // A refused name leaves the button on "Check", so the player can try again.
            Assert.Contains("Label: Check", Screen());

            Call("UI_Menu_SelectName.SetName", "Ann");
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            // A free name turns the same button into "Confirm"; the next CheckName call on it
            // commits the name and moves on to the hero choice.
            Assert.Contains("Label: Confirm", Screen());
            Call("UI_Menu_SelectName.CheckName");
            Wait(2);
            Assert.False(Shown<UI_Menu_SelectName>());
            Assert.True(Shown<UI_Menu_StartingHero>());
            // Reading the name after Restart shows it was stored and not only held in memory.
            Restart();
            Assert.Equal("Ann", Player.playerName);
        }

        [Fact]
        public void J4_AClientBelowTheLiveVersionIsSentToTheStore()
        {
            GameData.CURRENT_VERSION = "1.3"; // the backend's LiveVersion is 1.301
            // The version is set before this boot, so the first check compares 1.3 with 1.301 and
            // must stop at UpdateNeeded without any logged exception.
            Host.Program.Boot(SaveFolder, BackendFolder);
            Wait(8);
            Assert.True(Shown<UI_Menu_UpdateNeeded>());
            Assert.False(Shown<UI_Menu_SelectName>());
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
            Call("UI_Menu_UpdateNeeded.ClickedUpdate");
            // The update tap must open a Play Store market link.
            Assert.StartsWith("market://details?id=", Application.LastOpenedUrl);

            // A phone that writes decimals with a comma, at a client newer than the live version.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the dot is a group separator, so a culture-dependent parse would read
            // 1.301 as 1301 and 1.4 as 14, and the newer client would wrongly look outdated.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The finally block puts the previous culture back even if an assert fails, so later
            // tests run under their usual culture.
            try
            {
                Boot(0);
                GameData.CURRENT_VERSION = "1.4";
                Wait(8);
                Assert.False(Shown<UI_Menu_UpdateNeeded>());
                Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void J5_ClosingTheStartingHeroPanelGivesNoHeroAndItIsOfferedAgain()
        {
            Boot();
            PickName("Ann");
            // Closing the panel without picking must leave the account with no hero at all.
            Call("UI_Menu_StartingHero.ClickedClose");
            Wait(2);
            Assert.Empty(Player.boughtHeroes);

            Restart();
            PickName("Anna");
            // With no hero owned, the starting hero panel is offered again after the restart.
            Assert.True(Shown<UI_Menu_StartingHero>());
            PickHero(1);
            Assert.Equal("Samurai", Player.GetSelectedHero().Id);
            // With a single owned hero, both saved values are just that hero's id.
            Assert.Equal("Samurai", Saved(Data.OWNED_HEROES));
            Assert.Equal("Samurai", Saved(Data.SELECTED_HERO));
        }

        [Fact]
        public void J6_SettingsToggleSoundShowVersionsAndChangeTheName()
        {
            NewPlayer();
            Call("UI_Game_Main.ShowSettings");
            Wait(1);
            // Both lines show 1.301, so this client's version matches the backend's live version.
            Assert.Contains("Client Version: 1.301", Screen());
            Assert.Contains("Server Version: 1.301", Screen());
            Call("UI_Menu_Settings.ToggleMusic");
            Call("UI_Menu_Settings.ToggleSFX");
            Assert.True(FenleLio.Audio.SoundManager.MusicMuted && FenleLio.Audio.SoundManager.SoundMuted);
            Call("UI_Menu_Settings.UnlockAll");
            // UnlockAll sets gems to exactly 1000 and buys every hero in the catalog.
            Assert.Equal(1000, Player.hardCurrency);
            Assert.Equal(GameData.GetInstance().allHeroes.Count, Player.boughtHeroes.Count);
            Call("UI_Menu_Settings.OpenChangeName");
            Wait(1);
            Assert.True(Shown<UI_Menu_SelectName>());
            Call("UI_Menu_SelectName.SetName", "Ann"); // types the name the backend already holds
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            // The player's own current name is accepted for confirmation and not refused as taken.
            Assert.Contains("Label: Confirm", Screen());
            Restart();
            // The Music child's AudioSource is still muted after the restart, so the toggle is
            // persisted.
            Assert.True(FenleLio.Audio.SoundManager.Instance.transform.Find("Music").GetComponent<AudioSource>().mute);
        }

        [Fact]
        public void J7_TheLeaderboardRanksThePlayerAmongOthersByTrophies()
        {
            Boot();
            PlayFab.PlayFabClientAPI.AddOtherPlayerForTest("Bob", 1600);
            PlayFab.PlayFabClientAPI.AddOtherPlayerForTest("Cid", 1400);
            PickName("Ann");
            PickHero(0);
            Call("UI_Game_Main.ShowLeaderboard");
            Wait(1);
            // Only rows active in the hierarchy are read, so hidden rows do not count as ranks.
            string[] rows = Engine.Behaviours<LeaderboardItem>().Where(r => r.gameObject.activeInHierarchy)
                .Select(r => r.rankText.text + " " + r.nameText.text + " " + r.trophyText.text).ToArray();
            // Ann's 1500 trophies fall between Bob's 1600 and Cid's 1400, giving rank 2; the
            // player's own name is tinted green and the others are tinted white.
            Assert.Equal(new[] { "1 <color=#FFFFFFFF>Bob</color> 1600", "2 <color=#00FF00FF>Ann</color> 1500", "3 <color=#FFFFFFFF>Cid</color> 1400" }, rows);
        }

        [Fact]
        public void J8_ArenasAndTheirHeroesUnlockAtTheirTrophies()
        {
            NewPlayer();
            Call("UI_Game_Main.ShowArenas");
            Wait(1);
            Assert.Contains("Name: <b>Temple</b>", Screen());
            // A new player has 1500 trophies, so the Temple arena still shows its 1800 lock badge.
            Assert.Contains("Text: 1800", Screen()); // Temple's lock badge
            Call("UI_Menu_Arenas.SelectArena", "1");
            UI_Menu_Arenas arenas = Panel<UI_Menu_Arenas>();
            // The first hero tile of arena 1 uses the locked material while the arena is out of
            // reach.
            Assert.Same(arenas.heroLockedMaterial, arenas.heroGrid.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().material);

            Call("UI_Menu_Arenas.ClickedClose");
            Wait(1);
            // Exactly 1800 trophies unlocks the arena, so the threshold is inclusive.
            Player.trophies = 1800;
            Call("UI_Game_Main.ShowArenas");
            Wait(1);
            Assert.DoesNotContain("Text: 1800", Screen());
            Call("UI_Menu_Arenas.SelectArena", "1");
            // arenas is the reference taken before closing, so this check relies on reopening
            // showing that same panel object.
            Assert.NotSame(arenas.heroLockedMaterial, arenas.heroGrid.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().material);
        }

        [Fact]
        public void J9_PushStartsOnTheStartAfterThePlayerIsAskedAndPausingSchedulesReminders()
        {
            NewPlayer();
            Call("UI_Menu_Settings.UnlockAll");
            // Marks the tutorial as done so the restart goes straight to the main screen.
            PlayFabHandler.instance.SetDataFor(Data.LAST_TUTORIAL, "Completed");
            Restart();
            // No push setup has been recorded on this start yet.
            Assert.Empty(OneSignal.Recorded);
            Call("UI_Game_Main.ShowItems");
            Call("UI_Game_Hero.ClickedItem", "0");
            Call("UI_Game_Hero.InfoItemClicked");
            Wait(1);
            Call("UI_Menu_Item.UseClicked");
            Wait(1);
            // Using an item does not start push in the running session.
            Assert.Empty(OneSignal.Recorded);
            Restart();
            // Push is initialised only on the next start.
            Assert.Contains("EndInit YOUR_ONESIGNAL_APP_ID", OneSignal.Recorded);

            LocalNotification.Recorded.Clear();
            Engine.Broadcast("OnApplicationPause", true);
            // Pausing schedules local notification 0 for the free chest time, written with the "u"
            // sortable format.
            Assert.Contains(LocalNotification.Recorded, l => l.StartsWith("Send 0 at " + Player.freeChest.ToString("u")));
            Engine.Broadcast("OnApplicationPause", false);
            // Resuming cancels every scheduled notification, and this is the last recorded entry.
            Assert.Equal("CancelAll", LocalNotification.Recorded.Last());
            NotificationController.HandleNotificationOpened(new OSNotificationOpenedResult { action = new OSNotificationAction(), notification = new OSNotification { payload = new OSNotificationPayload { body = "Your chest is ready" } } });
            // Opening a notification reports a Notifications:Opened analytics event.
            Assert.Contains(GameAnalyticsSDK.GameAnalytics.RecordedEvents, e => e.Contains("Notifications:Opened"));
        }

        [Fact]
        public void J10_ALostConnectionShowsThePanelUntilReconnected()
        {
            NewPlayer();
            Assert.False(Shown<UI_Menu_NoConnection>());
            PhotonNetwork.DisconnectForTest();
            Wait(0.5f);
            // Half a second after the drop the NoConnection panel is already up.
            Assert.True(Shown<UI_Menu_NoConnection>());
            Wait(3);
            Assert.False(Shown<UI_Menu_NoConnection>());
            // Within three more seconds the connection is back and the panel is gone.
            Assert.Equal(ConnectionState.Connected, PhotonNetwork.connectionState);
        }

        [Fact]
        public void J27_AFreshAccountRunsTheMenuTutorialAndARestartDoesNotRepeatIt()
        {
            Boot();
            Assert.True(Shown<UI_Menu_SelectName>());
            // The first name choice hides its close button, so a fresh account cannot skip naming,
            // unlike the change-name path in J6.
            Assert.False(Panel<UI_Menu_SelectName>().closeButton.gameObject.activeSelf);
            PickName("Ann");
            PickHero(0);
            // Picking the first hero starts the menu tutorial at its chest step.
            Assert.Contains("Tap your chest to see how to open it.", Screen());

            Restart();
            Assert.False(Player.IsShowingTutorial);
            Assert.False(Shown<UI_Menu_SelectName>() || Shown<UI_Menu_StartingHero>());
            // Exactly one hero is owned, which shows the restart repeated neither the name nor the
            // hero choice.
            Assert.Single(Player.boughtHeroes);
            Assert.DoesNotContain("Tap your chest", Screen());
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        }
    }
}
