/*
 * Covers chest slots, timers, the daily gift and daily challenge, the Facebook chest, fight
 * payouts and video boosts by calling the panel methods a player's taps reach. The helpers build
 * on each other. NewPlayer creates an account with the tutorial off, and EndFight opens the reward
 * panel and feeds it a fight result. Win closes that result with a skip, while OpenReadyChest and
 * TapThroughRewards drive the chest-opening screens. Timers are tested by writing
 * Player.chestCompleted and Player.freeChest to move deadlines instead of waiting hours.
 * Assertions read the Player object, saved user data strings, screen text and recorded analytics
 * events.
 */
using System;
using System.Globalization;
using System.Linq;
using FenleLio.UI;
using UnityEngine;
using Xunit;
using Data = PlayFabHandler.UserDataEnum;

namespace Tests
{
    /// <summary>Chests, rewards and ads (J11-J18), each through the calls a user's taps make.</summary>
    public class ChestJobTests : GameTest
    {
        /// <summary>A new player: boot, pick a name and the first hero; the tutorial is left to the account tests.</summary>
        void NewPlayer()
        {
            Boot();
            PickName("Kimi");
            PickHero(0);
            // The tutorial flag is cleared in memory so the chest flows run without tutorial
            // prompts.
            Player.IsShowingTutorial = false;
        }

        /// <summary>A fight's end: the reward panel with InGameManager's ShowWin call.</summary>
        static UI_Menu_Reward EndFight(bool won = true)
        {
            CanvasController.OpenPanel(Panels.Menu.Reward);
            Panel<UI_Menu_Reward>().ShowWin(won, 1500, 1500, "JackieChan");
            Wait(1);
            // The panel is looked up again after the wait and returned, so callers can call
            // ShowWin on it for further fight results.
            return Panel<UI_Menu_Reward>();
        }

        static void Win()
        {
            EndFight();
            Call("UI_Menu_Reward.ClickedSkip");
            // Each Win leaves one earned chest in the next free slot, filling slots 0, 1 and 2 in
            // order, as J11 to J13 rely on.
            Wait(1);
        }

        /// <summary>Taps the reward screen until it closes.</summary>
        static void TapThroughRewards()
        {
            // The cap of 15 taps keeps a stuck reward screen from looping forever; the assert
            // below then fails instead.
            for (int i = 0; i < 15 && Shown<UI_Menu_RewardOpen>(); i++)
            {
                Call("UI_Menu_RewardOpen.ClickedOpenChest");
                Wait(1.5f);
            }
            Assert.False(Shown<UI_Menu_RewardOpen>());
        }

        /// <summary>Makes the first slot's chest ready, opens it and shows its first reward.</summary>
        static void OpenReadyChest()
        {
            // A completion time of now makes slot 0's chest ready on the next update, so the main
            // screen's tap opens it rather than its options.
            Player.chestCompleted[0] = DateTime.Now;
            Wait(1);
            Call("UI_Game_Main.TappedChest0");
            Wait(1);
            Call("UI_Menu_RewardOpen.ClickedOpenChest");
            Wait(2);
            Call("UI_Menu_RewardOpen.ClickedOpenChest");
            // The screen is left on the first reward so callers can inspect the RewardItem rows
            // before tapping on.
            Wait(4);
        }

        /// <summary>
        /// includeInactive is true, so hidden chests count too; the last one in hierarchy order is
        /// taken as the chest being opened.
        /// </summary>
        static ChestController.ChestType RewardChest() =>
            Panel<UI_Menu_RewardOpen>().chestPosition.GetComponentsInChildren<ChestController>(true).Last().chestType;

        [Fact]
        public void J11_ChestInASlotStartsItsTimerAndOpensWhenReady()
        {
            NewPlayer();
            // 1900 trophies makes won chests level 1, as the checks below confirm.
            Player.trophies = 1900; // the second arena
            Win();
            Win();
            Call("UI_Game_Main.TappedChest0");
            Wait(1);
            Call("UI_Menu_ChestOptions.ClickedStartTimer");
            Wait(1);
            DateTime end = Player.chestCompleted[0];
            // A 15-minute timer is 900 seconds; the lower bound allows for time spent in the
            // waits.
            Assert.InRange((end - DateTime.Now).TotalSeconds, 850, 900);
            // The deadline is saved as its DateTime.ToBinary number inside the CHESTS string.
            Assert.Contains(end.ToBinary().ToString(), Saved(Data.CHESTS));

            Call("UI_Menu_ChestOptions.ClickedClose");
            Wait(1);
            Call("UI_Game_Main.TappedChest1");
            Wait(1);
            // While slot 0 unlocks, tapping slot 1 shows an alert instead of its options, so only
            // one timer runs at a time.
            Assert.Contains("Only the unlocking chest can be opened.", Screen());
            Assert.False(Shown<UI_Menu_ChestOptions>());
            Call("UI_Alert_Generic.ClickedConfirm");

            Player.chestCompleted[0] = DateTime.Now.AddSeconds(-1); // the 15 minutes pass
            Wait(1);
            Assert.Contains("Claim", Screen());
            int gold = Player.softCurrency;
            Assert.Equal(1, Panel<UI_Game_Main>().currentChests[0].GetComponent<ChestController>().chestLevel);
            Call("UI_Game_Main.TappedChest0");
            Wait(1);
            // Tapping a ready chest claims it and opens the reward screen.
            TapThroughRewards();
            Assert.InRange(Player.softCurrency - gold, 20, 34); // wood chest, level 1 (level 0: 10-19)
            Assert.NotEmpty(Player.ownedItems);
            // A claimed slot is emptied.
            Assert.Equal(ChestController.ChestType.None, Player.chestTypes[0]);
            Assert.StartsWith(",,,0,", Saved(Data.CHESTS));
        }

        [Fact]
        public void J11_AnOwnedItemsBarGrowsFromItsStackBeforeTheRewardAndIsFullOnceMaxUpgraded()
        {
            NewPlayer();
            // A fixed seed makes the chest roll the same items every run, which the Single lookups
            // below depend on.
            UnityEngine.Random.InitState(3);
            foreach (ItemTemplate item in GameData.GetInstance().allItems.Where(i => i.dropRate == ItemTemplate.ItemDropRate.Common))
            {
                Player.AddItem(item, 1);
                // Every common item is owned once and levelled three times before the chest is
                // opened.
                for (int i = 0; i < 3; i++) Player.LevelUpItem(item, 0);
            }
            Win();
            OpenReadyChest();
            // The only item with a stack above 1 is the one the chest added to.
            ItemTemplate owned = Player.ownedItems.Single(i => i.stackCount > 1);
            // Its row shows the amount gained, which is the stack minus the 1 held before.
            RewardItem shown = Engine.Behaviours<RewardItem>().Single(r => r.gameObject.activeInHierarchy && r.amount.text == "<b>+" + (owned.stackCount - 1) + "</b>");
            // Worked numbers: a stack of 5 with an upgrade cost of 20 gives a bar 244 × 5 / 20 =
            // 61 wide, allowing 0.1 below and 3 above.
            Assert.InRange(shown.progressbar.rect.width, 244f * owned.stackCount / owned.GetStackUpgradeCost() - 0.1f, 244f * owned.stackCount / owned.GetStackUpgradeCost() + 3f);

            TapThroughRewards();
            foreach (ItemTemplate item in Player.ownedItems.Where(i => i.dropRate == ItemTemplate.ItemDropRate.Common))
                while (!item.IsMaxUpgraded()) Player.LevelUpItem(item, 0);
            int[] stacks = Player.ownedItems.Select(i => i.stackCount).ToArray();
            Win();
            // This second Win also brings up the player level-up panel, which is closed before the
            // chest is opened.
            Call("UI_Menu_PlayerLevelUp.ClickedClose");
            OpenReadyChest();
            // The first index whose stack grew is the item the second chest added to.
            int at = Enumerable.Range(0, stacks.Length).First(i => Player.ownedItems[i].stackCount > stacks[i]);
            RewardItem maxed = Engine.Behaviours<RewardItem>().Single(r => r.gameObject.activeInHierarchy && r.amount.text == "<b>+" + (Player.ownedItems[at].stackCount - stacks[at]) + "</b>");
            Assert.Equal(maxed.greenProgressbar, maxed.progressbar.GetComponent<UnityEngine.UI.Image>().sprite); // a max-upgraded item's bar is full
        }

        [Fact]
        public void J12_AVideoTakesHalfAnHourOffTheRunningTimer()
        {
            NewPlayer();
            Win();
            Win();
            Win(); // slot 2: a gold chest, 8 hours
            Call("UI_Game_Main.TappedChest2");
            Wait(1);
            Call("UI_Menu_ChestOptions.ClickedHalfTimer");
            DateTime started = Player.chestCompleted[2];
            // Right after the tap, the gold chest's deadline is already about 8 hours ahead.
            Assert.InRange((started - DateTime.Now).TotalHours, 7.9, 8);
            var options = Panel<UI_Menu_ChestOptions>();
            Assert.Contains("Loading video", Screen()); // the next video is not loaded yet
            // The button stays disabled while the video is pending.
            Assert.False(options.halfTimerButton.interactable);
            Wait(1);
            // After the video the deadline is exactly 30 minutes earlier, for example 8:00 becomes
            // 7:30 remaining.
            Assert.Equal(started - TimeSpan.FromMinutes(30), Player.chestCompleted[2]);
            // The shortened deadline is saved at once.
            Assert.Contains(Player.chestCompleted[2].ToBinary().ToString(), Saved(Data.CHESTS));
            Assert.True(options.halfTimerButton.interactable);
        }

        [Fact]
        public void J13_GemsSkipTheWaitForThePriceShown()
        {
            NewPlayer();
            Win();
            Win();
            Win(); // slot 2: a gold chest, 8 hours
            Call("UI_Game_Main.TappedChest2");
            Wait(1);
            // The price is read from the panel, so the test follows whatever price it shows.
            int price = int.Parse(Panel<UI_Menu_ChestOptions>().gemPriceText.text);
            Player.hardCurrency = price - 1;
            Call("UI_Menu_ChestOptions.ClickedComplete");
            Wait(1);
            Assert.Contains("You need more gems. Go to the shop?", Screen());
            // A refused purchase takes no gems.
            Assert.Equal(price - 1, Player.hardCurrency);
            Call("UI_Alert_Generic.ClickedCancel");
            Wait(1);

            Player.hardCurrency = price;
            Call("UI_Menu_ChestOptions.ClickedComplete");
            Wait(2);
            // Paying exactly the price leaves 0 gems, opens the gold chest at once and empties its
            // slot.
            Assert.Equal(0, Player.hardCurrency);
            Assert.Equal(ChestController.ChestType.Gold, RewardChest());
            Assert.Equal(ChestController.ChestType.None, Player.chestTypes[2]);
        }

        [Fact]
        public void J14_DailyGiftOpensOnlyAfterItsCooldown()
        {
            NewPlayer();
            Player.freeChest = DateTime.Now.AddHours(1);
            Call("UI_Game_Main.OpenFreeChest");
            Wait(1);
            // With the cooldown an hour away, the tap only shows a message and no chest.
            Assert.Contains("Your next daily gift is on its way.", Screen());
            Assert.False(Shown<UI_Menu_RewardOpen>());

            Player.freeChest = DateTime.Now.AddSeconds(-1);
            Call("UI_Game_Main.OpenFreeChest");
            Wait(1);
            Assert.Equal(ChestController.ChestType.DailyGift, RewardChest());
            // Opening the gift sets a new cooldown of 4 hours; the lower bound allows for time
            // spent in the waits.
            Assert.InRange((Player.freeChest - DateTime.Now).TotalHours, 3.9, 4);
            // FREE_CHEST holds exactly the new cooldown's ToBinary value.
            Assert.Equal(Player.freeChest.ToBinary().ToString(), Saved(Data.FREE_CHEST));
            int gold = Player.softCurrency;
            TapThroughRewards();
            Assert.True(Player.softCurrency > gold);
        }

        [Fact]
        public void J15_TenWinsOpenTheDailyChallengeChest()
        {
            NewPlayer();
            var reward = EndFight();
            // EndFight already counted one win, and 8 more ShowWin calls on the same panel make 9.
            for (int i = 0; i < 8; i++) { reward.ShowWin(true, 1500, 1500, "JackieChan"); Wait(0.1f); }
            Call("UI_Menu_Reward.ClickedSkip");
            Wait(1);
            Call("UI_Game_Main.ClickedDailyChallenge");
            Wait(1);
            // At 9 of 10 wins the challenge tap shows a popup instead of a chest.
            Assert.True(Panel<UI_Game_Main>().popupTextBox.gameObject.activeSelf);
            Assert.Equal(9, Player.dailyChallenge.matchesWon);
            Assert.False(Shown<UI_Menu_RewardOpen>());

            Win();
            Call("UI_Game_Main.ClickedDailyChallenge");
            Wait(1);
            Assert.Equal(ChestController.ChestType.Gold, RewardChest());
            // The tenth win opens a gold chest and resets the counter to 0.
            Assert.Equal(0, Player.dailyChallenge.matchesWon);
        }

        [Fact]
        public void J16_FacebookChestIsGivenOnce()
        {
            NewPlayer();
            Call("UI_Game_Main.ShowSettings");
            Wait(1);
            Call("UI_Menu_Settings.OpenCCFaceBook");
            Wait(1);
            Assert.Equal(ChestController.ChestType.DailyGift, RewardChest());
            // The reward is marked in saved data as "1", and the second tap gives nothing.
            Assert.Equal("1", Saved(Data.HAS_LIKED_FACEBOOK));
            TapThroughRewards();
            Call("UI_Menu_Settings.OpenCCFaceBook");
            Wait(1);
            Assert.False(Shown<UI_Menu_RewardOpen>());
        }

        [Fact]
        public void J17_AWonFightPaysTrophiesGoldXpAChestAndABonusChest()
        {
            NewPlayer();
            int trophies = Player.trophies, gold = Player.softCurrency, xp = Player.exp;
            var reward = EndFight();
            // A win pays 16 trophies, 5 gold and 10 XP, and puts a wood chest in slot 0.
            Assert.Equal(trophies + 16, Player.trophies);
            Assert.Equal(gold + 5, Player.softCurrency);
            Assert.Equal(xp + 10, Player.exp);
            Assert.Equal(ChestController.ChestType.Wood, Player.chestTypes[0]);
            Assert.StartsWith("0,0,", Saved(Data.CHESTS));
            Wait(2);
            Assert.Equal("OK", reward.okButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text); // a hero's first fights need no video

            Call("UI_Menu_Reward.ClickedClose");
            Wait(1);
            // Closing the reward panel opens a bonus DailyGift chest.
            Assert.Equal(ChestController.ChestType.DailyGift, RewardChest());
            TapThroughRewards();
            // After the rewards, slot 0's chest is shown on the main screen.
            Assert.NotNull(Panel<UI_Game_Main>().currentChests[0]);
        }

        [Fact]
        public void J17_LaterBonusChestsCostAVideoAndAFullRowKeepsNoChest()
        {
            NewPlayer();
            for (int i = 0; i < 4; i++) Win();
            var reward = EndFight(); // the fifth fight with this hero; all three slots are taken
            // With every slot full, the reward panel shows its no-slot text.
            Assert.Contains("NoSlotText: ", Screen());
            Assert.Equal("Watch a video: bonus chest", reward.okButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            Call("UI_Menu_Reward.ClickedClose");
            Wait(2);
            Assert.Contains(GameAnalyticsSDK.GameAnalytics.RecordedEvents, e => e.EndsWith(":BonusChest")); // given for the watched video
            Assert.Equal(ChestController.ChestType.DailyGift, RewardChest());
            TapThroughRewards();
            EndFight(false);
            Assert.DoesNotContain("NoSlotText: ", Screen()); // it goes with the loot a defeat hides
        }

        [Fact]
        public void J17_ALossPaysItsXpAndGoldAndXpStopAfterTwentyGamesADay()
        {
            NewPlayer();
            var reward = EndFight(false);
            Assert.Equal(3, Player.exp); // ArenaXp's loss value
            // After EndFight's loss, 19 more losses make 20 games today.
            for (int i = 0; i < 19; i++) { reward.ShowWin(false, 1500, 1500, "JackieChan"); Wait(0.1f); }
            int gold = Player.softCurrency, xp = Player.exp, trophies = Player.trophies;
            // The 21st game is a win: trophies still rise by 16, but gold and XP stay the same, so
            // the daily cap stops only gold and XP after 20 games.
            reward.ShowWin(true, 1500, 1500, "JackieChan");
            Assert.Equal(21, Player.currentfightInfo.playedGames);
            Assert.Equal(gold, Player.softCurrency);
            Assert.Equal(xp, Player.exp);
            Assert.Equal(trophies + 16, Player.trophies);
        }

        [Fact]
        public void J17_LosingTheTutorialFightTakesTrophies()
        {
            NewPlayer();
            CanvasController.OpenPanel(Panels.Menu.RewardTutorial);
            Panel<UI_Menu_RewardTutorial>().ShowWin(false, 1500, 1500);
            Wait(1);
            // Worked numbers: the starting 1500 minus 16 gives 1484, the same 16 a win adds.
            Assert.Equal(1484, Player.trophies);
        }

        [Fact]
        public void J18_VideoBoostsRaiseGoldAndXpUpToThree()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a phone with comma decimals; the backend sends "1.5"
            // The culture is restored right after NewPlayer, because only the boot's parsing of
            // balancing data is being tested.
            try { NewPlayer(); } finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(0.2f, PlayFabHandler.instance.balancing.itemSets[0].damageBonus); // the set catalog's "0.2,0.2,0.2"
            Call("UI_Game_Main.OpenShowIncentivisedAd");
            Wait(1);
            Call("UI_Menu_WatchAdVideo.WatchAd");
            // The first tap starts a video, and the second comes before the next one has loaded.
            Call("UI_Menu_WatchAdVideo.WatchAd"); // the next video is not loaded yet
            Assert.Contains("No video is available right now.", Screen());
            Call("UI_Alert_Generic.ClickedConfirm");
            Wait(1);
            // Only the first video counted.
            Assert.Equal(1, Player.currentAdBoost);
            for (int i = 0; i < 3; i++)
            {
                Call("UI_Menu_WatchAdVideo.WatchAd");
                Wait(1);
            }
            // One plus three more videos would make 4, but the boost stops at 3.
            Assert.Equal(3, Player.currentAdBoost);
            // The saved AD_BOOST value starts with the boost level.
            Assert.StartsWith("3,", Saved(Data.AD_BOOST));
            // A boost lasts 90 minutes from the last video.
            Assert.InRange((Player.currentAdBoostTime - DateTime.Now).TotalMinutes, 89, 90);
            // The watch button is disabled once the boost is at its maximum.
            Assert.False(Panel<UI_Menu_WatchAdVideo>().watchAdButton.interactable);

            Call("UI_Menu_WatchAdVideo.ClickedClose");
            Wait(1);
            PlayFabHandler.instance.balancing.boostAmount[2].x = 2f; // gold +200%, XP stays +150%
            int gold = Player.softCurrency, xp = Player.exp;
            EndFight();
            // Worked numbers: the base win pays 5 gold and 10 XP, so +200% gives 5 × 3 = 15 gold
            // and +150% gives 10 × 2.5 = 25 XP.
            Assert.Equal(gold + 15, Player.softCurrency);
            Assert.Equal(xp + 25, Player.exp);
        }
    }
}
