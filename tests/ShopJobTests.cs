/*
 * Runs the shop, hero and item jobs as a returning player would. It buys gems through forced
 * Google IAB purchases, trades gems for coins and chests, buys and selects heroes, equips items by
 * tapping or dragging, upgrades items, reads the set bonus and claims hero mission chests.
 * BootPlayer builds the account, restarts the game onto the main menu and clears both currencies,
 * so each test sets only the money it needs. Results are checked through the active panels and the
 * values saved under the PlayFabHandler user-data keys, read with Saved. HeroScreen is taken from
 * the main panel's ItemObjectBar, and heroes and items are addressed by their index in the
 * GameData lists.
 */
using System.Collections.Generic;
using System.Linq;
using FenleLio.UI;
using UnityEngine;
using Xunit;
using Data = PlayFabHandler.UserDataEnum;

namespace Tests
{
    /// <summary>Shop, hero and item jobs (J19-J26) as a returning player drives them from the main menu.</summary>
    public class ShopJobTests : GameTest
    {
        static GameData Game => GameData.GetInstance();
        static UI_Game_Hero HeroScreen => CanvasController.GetPanel<UI_Game_Main>().ItemObjectBar.GetComponent<UI_Game_Hero>();
        static bool Open<T>() => CanvasController.Instance.IsPanelActive<T>();
        static int HeroIndex(string id) => Game.allHeroes.FindIndex(h => h.Id == id);
        static int ItemIndex(string id) => Game.allItems.FindIndex(i => i.Id == id);

        /// <summary>A named player owning Jackie Chan, past the tutorial, started again onto the main menu.</summary>
        void BootPlayer(int exp = 0)
        {
            // The name, XP, owned hero and completed tutorial are set before Restart, so the
            // restarted session loads a returning player onto the main menu.
            Boot();
            Player.playerName = "Tester";
            Player.exp = exp;
            Game.AddBoughtHero(Game.GetHero("JackieChan"));
            PlayFabHandler.instance.SetDataFor(Data.LAST_TUTORIAL, "Completed");
            Restart();
            // Applied after Restart so that the values left after the restart do not matter: no
            // tutorial and no currency.
            Player.IsShowingTutorial = false;
            Player.hardCurrency = 0;
            Player.softCurrency = 0;
        }

        [Fact]
        public void J19_GemsArriveOnlyForAPaidValidatedPurchase()
        {
            BootPlayer();
            Call("UI_Game_Main.ShowShop");
            Wait(2);
            // Without a forced success, the purchase brings no gems and leaves no loading panel
            // behind.
            Call("UI_Game_Shop.BuyGems");
            Wait(2);
            Assert.Equal(0, Player.hardCurrency);
            Assert.False(Open<UI_Menu_Loader>());

            Prime31.GoogleIAB.SucceedNextPurchaseForTest();
            Call("UI_Game_Shop.BuyGems");
            Wait(2);
            // The gems granted equal balancing shop price entry 14 and are saved under GEMS.
            Assert.Equal(PlayFabHandler.instance.balancing.shopPrices[14], Player.hardCurrency);
            Assert.Equal(Player.hardCurrency.ToString(), Saved(Data.GEMS));
            Assert.False(Open<UI_Menu_Loader>());
        }

        [Fact]
        public void J19_StarterPackGivesGoldAChestAndAHeroCardInItsOwnPlace()
        {
            BootPlayer();
            Call("UI_Game_Main.ShowShop");
            Wait(2);
            Prime31.GoogleIAB.SucceedNextPurchaseForTest();
            Call("UI_Game_Shop.BuyStarterPack");
            Wait(2);
            // The pack grants the gold from shop price entry 9, records the package as bought and
            // opens a chest reward.
            Assert.Equal(PlayFabHandler.instance.balancing.shopPrices[9], Player.softCurrency);
            Assert.True(Game.HasBoughtIAPPackage(IAPManager.ShopItem.SWIPE_IAP_4_StarterPack.ToString()));
            Assert.True(Open<UI_Menu_RewardOpen>());
            // Opens chests until the reward panel closes, at most 12 rounds of 3 s each.
            for (int i = 0; i < 12 && Open<UI_Menu_RewardOpen>(); i++)
            {
                Call("UI_Menu_RewardOpen.ClickedOpenChest");
                Wait(3);
            }
            // The pack's hero card adds a second owned hero beside JackieChan.
            Assert.Equal(2, Player.boughtHeroes.Count);
            var cards = Engine.Behaviours<RewardItem>().Where(c => c.gameObject.activeSelf).Select(c => ((RectTransform)c.transform).anchoredPosition).ToList();
            Assert.True(cards.Count > 2);
            // No two visible reward cards share an anchored position.
            Assert.Equal(cards.Count, cards.Distinct().Count());
        }

        [Fact]
        public void J20_RestorePurchasesAnswersItsCallerOnce()
        {
            BootPlayer();
            var answers = new List<bool>();
            IAPManager.RestorePurchases((ok, msg) => answers.Add(ok));
            Wait(2);
            // The callback fires exactly once, with success.
            Assert.Equal(new[] { true }, answers);
        }

        [Fact]
        public void J21_GemsBuyCoinsOrAChestOnlyWhenThereAreEnough()
        {
            BootPlayer();
            Call("UI_Game_Main.ShowShop");
            Wait(2);
            Call("UI_Game_Shop.BuyGoldCoins");
            Wait(1);
            Call("UI_Menu_Shop.BuyClicked");
            Wait(1);
            // With no gems the purchase is refused with an alert and no gold is added.
            Assert.True(Open<UI_Alert_Generic>());
            Assert.Equal(0, Player.softCurrency);
            Call("UI_Alert_Generic.ClickedCancel");
            Wait(1);

            Player.hardCurrency = 300;
            Call("UI_Game_Shop.BuyGoldCoins");
            Wait(1);
            Call("UI_Menu_Shop.BuyClicked");
            Wait(1);
            // Starting from 300 gems, the coin offer costs 50 gems and gives 1000 gold.
            Assert.Equal("250", Saved(Data.GEMS));
            Assert.Equal("1000", Saved(Data.GOLD));

            Call("UI_Game_Shop.BuyWinChestSilver");
            Wait(1);
            Call("UI_Menu_Shop.BuyClicked");
            Wait(1);
            // The silver chest costs another 100 gems, leaving 150, and opens the reward panel.
            Assert.Equal("150", Saved(Data.GEMS));
            Assert.True(Open<UI_Menu_RewardOpen>());
        }

        [Fact]
        public void J22_AHeroIsBoughtWithEnoughCoinsUnlessLockedByTrophies()
        {
            BootPlayer();
            Call("UI_Game_Main.ShowHeroes");
            Wait(1);
            HeroScreen.ClickedHero(HeroIndex("Ninja"));
            Wait(1);
            // Ninja is locked by trophies, so clicking it opens no purchase panel.
            Assert.False(Open<UI_Menu_BuyHero>());

            HeroScreen.ClickedHero(HeroIndex("Samurai"));
            Wait(1);
            Call("UI_Menu_BuyHero.ClickedPurchase");
            Wait(1);
            // Samurai costs more than the 0 gold held: an alert appears and it is not saved as
            // owned.
            Assert.True(Open<UI_Alert_Generic>());
            Assert.DoesNotContain("Samurai", Saved(Data.OWNED_HEROES));
            Call("UI_Alert_Generic.ClickedCancel");
            Wait(1);

            Player.softCurrency = 600;
            Call("UI_Menu_BuyHero.ClickedPurchase");
            Wait(1);
            Assert.Equal("JackieChan,Samurai", Saved(Data.OWNED_HEROES));
            // With 600 gold, Samurai is bought for 500, leaving 100, and the purchase panel
            // closes.
            Assert.Equal("100", Saved(Data.GOLD));
            Assert.False(Open<UI_Menu_BuyHero>());
        }

        [Fact]
        public void J23_SelectingAHeroSavesItAndShowsItsDetails()
        {
            BootPlayer();
            Game.AddBoughtHero(Game.GetHero("Samurai"));
            Call("UI_Game_Main.ShowHeroes");
            Wait(1);
            HeroScreen.ClickedHero(HeroIndex("Viking"));
            // Clicking Viking, which is not owned, leaves the saved selection unchanged.
            Assert.Equal("JackieChan", Saved(Data.SELECTED_HERO));

            HeroScreen.ClickedHero(HeroIndex("Samurai"));
            HeroScreen.ClickedHeroInfo();
            Wait(1);
            Assert.Equal("Samurai", Saved(Data.SELECTED_HERO));
            Assert.True(Open<UI_Menu_Hero>());
            Assert.Contains("[Menu_Hero]", Screen());
            // The hero panel shows the selected hero's base HP.
            Assert.Equal(Game.GetHero("Samurai").baseHp.ToString(), CanvasController.GetPanel<UI_Menu_Hero>().HpValue.text);
        }

        [Fact]
        public void J24_AnOwnedItemIsEquippedFromItsPanel()
        {
            BootPlayer();
            Player.AddItem(Game.GetItem("WoodenSword"), 2);
            Call("UI_Game_Main.ShowItems");
            Wait(1);
            HeroScreen.ClickedItem(ItemIndex("DragonSword"));
            Wait(1);
            // DragonSword is not owned, so clicking it opens no item panel.
            Assert.False(Open<UI_Menu_Item>());

            HeroScreen.ClickedItem(ItemIndex("WoodenSword"));
            Wait(1);
            Assert.True(Open<UI_Menu_Item>());
            Call("UI_Menu_Item.UseClicked");
            Wait(1);
            // The saved equipment is the hero id followed by one entry per slot. Only the sword
            // slot is filled.
            Assert.Equal("JackieChan,WoodenSword,,", Saved(Data.EQUIPMENT));
        }

        [Fact]
        public void J24_AnItemDraggedOntoItsSlotIsEquippedAndSaved()
        {
            BootPlayer();
            Player.AddItem(Game.GetItem("LeatherCap"), 2);
            Call("UI_Game_Main.ShowItems");
            Wait(1);
            var helmetSlot = HeroScreen.EquippmentSlots[(int)ItemTemplate.ItemType.Helmet];

            // A drop at y 1700 misses the helmet slot and changes nothing. The drop at y 1400
            // lands on it.
            Drag("LeatherCap", new Vector2(540, 1700));
            Assert.Null(helmetSlot.GetComponentInChildren<Item>());
            Drag("LeatherCap", new Vector2(540, 1400));
            Assert.Equal("LeatherCap", helmetSlot.GetComponentInChildren<Item>().template.Id);
            Assert.Equal("JackieChan,LeatherCap,,", Saved(Data.EQUIPMENT));
        }

        /// <summary>A stroke that holds on the item's cell in the list until it comes loose, then drags it to a screen point.</summary>
        void Drag(string itemId, Vector2 to)
        {
            // Picks the list cell for the item inside the hero screen's item grid. Filler cells
            // and cells without a template are skipped.
            Item cell = Engine.Behaviours<Item>().First(i => i.name != "Filler" && i.template != null && i.template.Id == itemId && i.transform.IsChildOf(HeroScreen.itemGrid.transform));
            Vector2 at = cell.transform.position;
            // The start point is repeated four times, which holds the stroke on the cell before it
            // moves to the target.
            Host.Program.Stroke(new List<Vector2> { at, at, at, at, to });
            Wait(0.5f);
        }

        [Fact]
        public void J25_UpgradingAnItemTakesCoinsAndCardsAndShowsTheLevelUpOnceXpCrossesALevel()
        {
            BootPlayer(exp: 10);
            Player.AddItem(Game.GetItem("WoodenSword"), 6);
            Player.softCurrency = 4;
            Call("UI_Game_Main.ShowItems");
            Wait(1);
            HeroScreen.ClickedItem(ItemIndex("WoodenSword"));
            Wait(1);
            // With only 4 gold the upgrade fails: the item panel closes, the shop bar is enabled
            // and the sword stays at level 1.
            Call("UI_Menu_Item.UpgradeButtonClicked");
            Wait(1);
            Assert.False(Open<UI_Menu_Item>());
            Assert.True(CanvasController.GetPanel<UI_Game_Main>().ShopObjectBar.enabled);
            Assert.Equal(1, Player.ownedItems[0].level);

            Player.softCurrency = 25;
            for (int i = 0; i < 2; i++)
            {
                Call("UI_Game_Main.ShowItems");
                Wait(1);
                HeroScreen.ClickedItem(ItemIndex("WoodenSword"));
                Wait(1);
                Assert.True(Open<UI_Menu_Item>());
                Call("UI_Menu_Item.UpgradeButtonClicked");
                Wait(2);
                Call("UI_Menu_Item.UpgradeCloseClicked");
                Wait(1);
                Assert.Equal(i == 1, Open<UI_Menu_PlayerLevelUp>()); // +5 XP: 15, still level 1; +6 XP: 21, level 2 from 20
            }
            // The two upgrades use up all 6 cards and exactly the 25 gold, bringing the sword to
            // level 3.
            Assert.Equal(3, Player.ownedItems[0].level);
            Assert.Equal(0, Player.ownedItems[0].stackCount);
            Assert.Equal("0", Saved(Data.GOLD));
            Assert.Equal("21", Saved(Data.XP));
            var levelUp = CanvasController.GetPanel<UI_Menu_PlayerLevelUp>();
            // The level-up panel shows the old level and then the new one.
            Assert.Equal("1 2", levelUp.levelText.text + " " + levelUp.newLevelText.text);
        }

        [Fact]
        public void ItemPanelShowsTheHpSetBonusFromTheHpFactor()
        {
            BootPlayer();
            Player.AddItem(Game.GetItem("DragonSword"), 1);
            Player.AddItem(Game.GetItem("DragonHelmet"), 1);
            Player.AddItem(Game.GetItem("DragonAmulet"), 0);
            Game.SetEquipment("JackieChan", new List<ItemTemplate> { Game.GetItem("DragonSword"), Game.GetItem("DragonHelmet"), Game.GetItem("DragonAmulet") });
            // The backend's Dragon set has equal factors; make the defence and HP factors differ.
            PlayFabHandler.instance.balancing.itemSets[0].defenceBonus = 0.1f;
            PlayFabHandler.instance.balancing.itemSets[0].hpBonus = 0.5f;
            Call("UI_Game_Main.ShowItems");
            Wait(1);
            // The helmet has the cards for its next level, the amulet has not: both ways of filling the panel.
            foreach (string id in new[] { "DragonHelmet", "DragonAmulet" })
            {
                HeroScreen.ClickedItem(ItemIndex(id));
                Wait(1);
                int hp = Player.ownedItems.First(i => i.Id == id).GetHpValue();
                Assert.Contains("(" + (0.5f * hp).ToString("0.0") + ")", CanvasController.GetPanel<UI_Menu_Item>().modifiers[2].value.text);
                Call("UI_Menu_Item.ClickedClose");
                Wait(1);
            }
        }

        [Fact]
        public void J26_AHeroMissionChestIsClaimedOnlyAfterEnoughWins()
        {
            BootPlayer();
            var progression = PlayFabHandler.instance.balancing.progression;
            var jackie = progression.GetProgression("JackieChan");
            jackie.wonBattles = 2;
            progression.SetProgression(jackie);
            Call("UI_Game_Main.ShowHeroes");
            Wait(1);
            // With 2 wins the chest cannot be claimed and the bottom bar's hero icon stays hidden.
            // A third win makes it claimable.
            Assert.False(HeroScreen.chestButton.interactable);
            Assert.False(BottomBar.ourInstance.heroIcon.gameObject.activeSelf);

            jackie.wonBattles = 3;
            progression.SetProgression(jackie);
            Call("UI_Game_Main.ShowHeroes");
            Wait(1);
            Assert.True(HeroScreen.chestButton.interactable);
            Assert.True(BottomBar.ourInstance.heroIcon.gameObject.activeSelf);
            HeroScreen.ClickedClaimProgressionButton();
            Wait(1);
            Assert.True(Open<UI_Menu_RewardOpen>());
            // Claiming opens the chest, saves the claimed tier as 1 in the hero progression data,
            // and makes the chest unclaimable again.
            Assert.Contains("\"highestClaimed\":1", Saved(Data.HERO_PROGRESSION));
            Assert.False(HeroScreen.chestButton.interactable);
            Assert.False(BottomBar.ourInstance.heroIcon.gameObject.activeSelf);
        }
    }
}
