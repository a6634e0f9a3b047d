/*
 * Drives the FenleLio UI and loading framework through the game's own panels. It covers the panel
 * stack that Back unwinds, the interaction blocker, closing everything except the UI layers, scene
 * loads with their callbacks, and localized text with arguments. Open reads whether a panel is
 * active, and Blocker reads the active state of the canvas child named "InteractionBlocker". Each
 * test boots fresh and waits about a second after each call so that panel animations can finish.
 */
using System.Collections.Generic;
using FenleLio.Loading;
using FenleLio.UI;
using Xunit;

namespace Tests
{
    /// <summary>The FenleLio framework (issue 4) as the game calls it: panels and their layers, scene loads, text.</summary>
    public class FrameworkTests : GameTest
    {
        static bool Open<T>() where T : UI_PanelBase => CanvasController.Instance.IsPanelActive<T>();
        static bool Blocker => CanvasController.Instance.transform.Find("InteractionBlocker").gameObject.activeSelf;

        [Fact]
        public void OpeningAWindowStacksThePreviousOneAndBackReopensThemLastFirst()
        {
            Boot();
            // Fills in the name prompt of the first-start flow so that the starting-hero panel
            // comes next.
            Call("UI_Menu_SelectName.SetName", "Ann");
            Call("UI_Menu_SelectName.CheckName");
            Wait(0.5f);
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            Assert.True(Open<UI_Menu_StartingHero>()); // the first-start flow, so no name callback is pending

            Call("UI_Game_Main.ShowSettings");
            Wait(1);
            Call("UI_Menu_Settings.OpenChangeName");
            Wait(1);
            Assert.True(Open<UI_Menu_SelectName>());
            // Only the top panel stays active: opening a window deactivates those beneath it.
            Assert.False(Open<UI_Menu_Settings>() || Open<UI_Menu_StartingHero>());

            Call("UI_Menu_SelectName.ClickedClose");
            Wait(1);
            Assert.True(Open<UI_Menu_Settings>());
            Assert.False(Open<UI_Menu_SelectName>() || Open<UI_Menu_StartingHero>());

            // Closing pops panels last-in first-out, so Settings closes back to StartingHero,
            // which was stacked first.
            Call("UI_Menu_Settings.ClickedClose");
            Wait(1);
            Assert.True(Open<UI_Menu_StartingHero>());
            Assert.False(Open<UI_Menu_Settings>() || Open<UI_Menu_SelectName>());
        }

        [Fact]
        public void TheInteractionBlockerIsOnOnlyWhilePanelsAnimate()
        {
            Boot();
            Assert.False(Blocker);
            Call("UI_Game_Main.ShowSettings");
            Wait(0.1f);
            // The blocker is on 0.1 s into the settings panel's animation and off once it ends.
            Assert.True(Blocker);
            Assert.True(CanvasController.IsAnimating);
            Wait(1);
            Assert.False(Blocker);
            Assert.False(CanvasController.IsAnimating);
        }

        [Fact]
        public void CloseAllNonUIPanelsLeavesTheUILayersOpen()
        {
            Boot();
            CanvasController.OpenPanel(Panels.Menu.Loader);
            Wait(1);
            bool closed = false;
            // The completion callback sets a flag, which confirms that the close sequence finishes
            // after the panel animations.
            CanvasController.CloseAllNonUIPanels(() => closed = true);
            Wait(1);
            Assert.True(closed);
            Assert.False(Open<UI_Menu_SelectName>());
            Assert.True(Open<UI_Game_Main>());
            // The loader opened above survives the close, as does the main menu layer.
            Assert.True(Open<UI_Menu_Loader>());
        }

        [Fact]
        public void ASceneLoadReachesTheCallbacksAndTheScenesManager()
        {
            Boot();
            var loaded = new List<SceneName>();
            var entered = new List<SceneName>();
            // The global callback records every scene loaded. The callback passed to LoadSceneNow
            // records only that call's load.
            LoadingController.AddOnLoadedSceneCallback(loaded.Add);
            UI_Game_Main before = CanvasController.GetPanel<UI_Game_Main>();
            LoadingController.LoadSceneNow(SceneName.GameScene, entered.Add);
            Wait(2);
            Assert.Equal(new[] { SceneName.GameScene }, loaded);
            Assert.Equal(new[] { SceneName.GameScene }, entered);
            // The panel found before the load belonged to the old scene. Unity's equality operator
            // reports it as null once destroyed.
            Assert.True(before == null);
            Assert.True(Open<UI_Game_Main>()); // GameSceneManager.InitializeScene opens the new scene's main panel

            // A stored override scene is the one loaded, and a caller's callback fires for its own entry only.
            LoadingController.OverrideScene = (int)SceneName.GameScene;
            // The override is set again before each load, and the assert below shows each load
            // loading GameScene in place of HeroScene.
            LoadingController.LoadScene(SceneName.HeroScene, entered.Add);
            Wait(3);
            LoadingController.OverrideScene = (int)SceneName.GameScene;
            LoadingController.LoadSceneNow(SceneName.HeroScene);
            Wait(2);
            // Three loads in total reach the global callback, but only the two calls that passed
            // entered.Add reach that list. The plain LoadSceneNow does not.
            Assert.Equal(new[] { SceneName.GameScene, SceneName.GameScene, SceneName.GameScene }, loaded);
            Assert.Equal(new[] { SceneName.GameScene, SceneName.GameScene }, entered);
        }

        [Fact]
        public void LocalizerGivesTheTablesTextWithTheArgumentsFilledIn()
        {
            Boot();
            Call("UI_Game_Shop.BuyGoldCoins");
            Wait(1);
            // The gold amount comes from the balancing shop prices and is substituted into the
            // localized sentence.
            Assert.Contains("You will get " + PlayFabHandler.instance.balancing.shopPrices[6] + " gold.", Screen());
        }
    }
}
