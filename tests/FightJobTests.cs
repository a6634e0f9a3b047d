/*
 * Runs the numbered fight jobs from start to finish through the UI: matchmaking falling back to
 * the AI, stroke recognition, AI difficulty, item stats, the end of a fight, the tutorial, a
 * scripted network match, and stage and effect feedback. Each test either starts from
 * FightTest.StartFight or drives the main menu itself when it needs to change the account first.
 * Timing matters throughout: waits are sized to fall inside or after the countdown, the attack
 * animations and the result screens. For the network match, remote players and remote procedure
 * calls are injected through PhotonNetwork test hooks in place of a real opponent.
 */
using System.Collections.Generic;
using System.Linq;
using FenleLio.Loading;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FightJobTests : FightTest
    {
        /// <summary>
        /// Points that zig-zag across the screen and match none of the stroke templates.
        /// </summary>
        const string Scribble = "400,800 700,900 350,1000 650,700 450,600 600,1100";

        [Fact]
        public void J28_J29_WithNoOpponentTheMatchIsSetUpOnceAgainstTheAiAndCountsDownToTheFight()
        {
            BootWithHero();
            Call("UI_Game_Main.PlayGameClicked");
            Wait(1);
            // Matchmaking is shown first. When no real opponent joins, the match falls back to the
            // AI.
            Assert.Contains("[Menu_Matchmaking]", Screen());
            WaitFor(() => Screen().Contains("Opponent found!"), 20);
            Wait(0.5f);
            // Room state is checked half a second after "Opponent found!".
            Assert.Null(PhotonNetwork.room); // no room is made for an opponent once the AI match starts
            WaitFor(() => Fight != null, 20);
            Wait(0.1f);
            string screen = Screen();
            Assert.Contains("[InGame_FightBegin]", screen);
            // The pre-fight panel shows the player hero's attack and the AI foe's trophies.
            Assert.Contains("Attack: 12", screen);
            Assert.Contains("Trophies: " + Foe.trophies, screen);
            Assert.Equal(GameStatusEnum.PreGame, Fight.GameStatus);
            // JackieChan's two signs are loaded as the fight's current signs.
            Assert.Equal(new[] { "Triangle", "Time" }, Fight.pcgs.currentSigns);
            Assert.Same(Fight.stageParent.transform, Fight.currentStage.transform.parent);
            Wait(3);
            // Three seconds on, the countdown is still running.
            Assert.Equal(GameStatusEnum.PreGame, Fight.GameStatus);
            Assert.True(GameData.GetInstance().Singelplayer);
            // Checks that the offline progression event is recorded exactly once, not once for
            // each setup step.
            Assert.Single(GameAnalytics.RecordedEvents, e => e == "Progression Start Offline");
            WaitFor(() => Fight.GameStatus == GameStatusEnum.InProgress, 5);
            Wait(1);
            // Once the fight is running, the begin panel is gone.
            Assert.DoesNotContain("[InGame_FightBegin]", Screen());
        }

        [Fact]
        public void J30_SwipesAttackOrBlockAndAScribbleDoesNothing()
        {
            StartFight();
            float health = Foe.Health;
            Draw(Scribble);
            Wait(1);
            Assert.Equal(health, Foe.Health);
            // The unrecognised stroke leaves the hero neither blocking nor attacking.
            Assert.False(Me.IsBlocking() || Me.IsInAttack());
            Draw(Kick);
            Wait(0.5f);
            Assert.True(Me._animation.anim.IsPlaying("Kick"));
            Wait(1);
            Assert.True(Foe.Health < health);
            Draw(Block);
            Wait(0.1f);
            Assert.True(Me.IsBlocking());
        }

        [Fact]
        public void J31_TheAiOfTheTrophiesDifficultyAttacksThroughTheTimelineAndFightsTheIdlePlayerDown()
        {
            BootWithHero();
            // A trophy count of 2000 selects Medium difficulty for the AI.
            GameData.GetInstance().playerData.trophies = 2000;
            Call("UI_Game_Main.PlayGameClicked");
            WaitFor(() => Fight != null && Fight.GameStatus == GameStatusEnum.InProgress, 30);
            Assert.Equal(Ai.DifficultyEnum.Medium, Foe.ConnectedAI.Difficulty);
            // Foe.isAttacking turns on when the AI queues an attack on the timeline. The attack
            // animation itself (IsInAttack) starts up to a second later.
            WaitFor(() => Foe.isAttacking, 5);
            Assert.False(Foe.IsInAttack());
            float health = Me.Health;
            WaitFor(() => Foe.IsInAttack(), 1);
            WaitFor(() => Me.Health < health, 2);
            // The player never draws a stroke here, so the AI alone has up to 90 s to bring the
            // player's health to zero.
            WaitFor(() => Fight.GameStatus == GameStatusEnum.Defeated, 90);
            Assert.True(Me._animation.anim.IsPlaying("Defeated"));
            Assert.True(Foe._animation.anim.IsPlaying("Victory"));
        }

        [Fact]
        public void J32_ItemsGiveStatsAndHitsFillTheBars()
        {
            BootWithHero();
            ItemTemplate helmet = GameData.GetInstance().GetItem("DragonHelmet");
            GameData.GetInstance().SetEquipment("JackieChan", new List<ItemTemplate> { helmet });
            Call("UI_Game_Main.PlayGameClicked");
            WaitFor(() => Fight != null, 20);
            Foe.ConnectedAI.allowAttacks = false;
            Wait(0.1f);
            // Base HP of 240 plus the helmet's HP. The assert below checks that the helmet really
            // adds some.
            float hp = 240 + helmet.GetHpValue();
            Assert.True(hp > 240);
            Assert.Equal(hp, Me.maxHealth);
            Assert.Contains("Hp: " + hp, Screen());
            WaitFor(() => Fight.GameStatus == GameStatusEnum.InProgress, 10);
            // Sets the foe hero's Attack0 base damage (row 0, indexed by hero position in
            // allHeroes) to 200 so that one hit takes more than 100 HP.
            PlayFabHandler.instance.balancing.attackBaseDamage[0][GameData.GetInstance().allHeroes.FindIndex(h => h.Id == Foe.GetHero().Id)] = 200;
            Fight.AddAttackToTimeline(NetworkType.Opponent, (int)AnimationEventEnum.Attack0);
            Wait(1);
            Assert.True(Me.Health < hp - 100);
            Assert.Equal(Mathf.CeilToInt(Me.Health).ToString(), Me.hpBar.healthText.text);
            // Taking the hit fills 10 rage, which the bar shows as a scale of 10/100 = 0.1,
            // compared to three decimals.
            Assert.Equal(10, Me.Rage);
            Assert.Equal(0.1f, Me.rageBarObj.greenBarUI.localScale.x, 3);
        }

        [Fact]
        public void J33_TheEndOfTheFightLeadsToTheRewardAndBackToTheMenu()
        {
            StartFight();
            // Punches every 0.3 s, at most 80 times, and stops as soon as the foe's health reaches
            // zero.
            for (int i = 0; i < 80 && Foe.Health > 0; i++)
            {
                Draw(Punch);
                Wait(0.3f);
            }
            Wait(0.1f);
            Assert.Equal(GameStatusEnum.Victory, Fight.GameStatus);
            Assert.True(Me._animation.anim.IsPlaying("Victory"));
            Assert.True(Foe._animation.anim.IsPlaying("Defeated"));
            Draw(Punch);
            // After victory, strokes no longer queue attacks.
            Assert.False(TimeLine.instance.CheckIfAttackQueuedAfterFrame(TimeLine.GlobalFrameNumber));
            // The result screen appears after about 4.4 s and the reward header after another 3.5
            // s.
            Wait(4.4f);
            Assert.Contains("Result: <b>WINNER<b>", Screen());
            Assert.Contains("Progression Complete Offline", GameAnalytics.RecordedEvents);
            Wait(3.5f);
            Assert.Contains("headerText: <b>Victory</b>", Screen());
            Call("UI_Menu_Reward.ClickedClose");
            // Opening a chest may take several reward panels. Polls every 2 s, opening whatever
            // chest is shown, until the menu scene has loaded or eight rounds have passed.
            for (int i = 0; i < 8 && LoadingController.CurrentScene != SceneName.GameScene; i++)
            {
                Wait(2);
                if (Screen().Contains("[Menu_RewardOpen]")) Call("UI_Menu_RewardOpen.ClickedOpenChest");
            }
            Wait(3);
            Assert.Contains("[Game_Main]", Screen());
            Assert.Contains("Trophies: " + GameData.GetInstance().playerData.trophies, Screen());
            // The win has raised trophies above 1500, and the menu shows the saved count.
            Assert.True(GameData.GetInstance().playerData.trophies > 1500);
        }

        [Fact]
        public void J34_TheTutorialFightTeachesPunchKickAndBlock()
        {
            StartFight(tutorial: true);
            TMPro.TextMeshProUGUI text = Fight.tutorial.hand.textFollowerText;
            Assert.Equal("Swipe from top to bottom to punch!", text.text);
            // A kick drawn while the punch prompt is shown does not advance the tutorial.
            Draw(Kick);
            Wait(2);
            Assert.Equal("Swipe from top to bottom to punch!", text.text);
            Draw(Punch);
            Wait(2);
            Assert.Equal("Swipe from left to right to kick!", text.text);
            Draw(Kick);
            Wait(2);
            Assert.Equal("Swipe from right to left to block the attack!", text.text);
            float health = Me.Health;
            // The tutorial freezes time while it waits for the block stroke. The block resumes
            // normal time at once.
            WaitFor(() => Time.timeScale == 0, 5);
            Draw(Block);
            Assert.Equal(1, Time.timeScale);
            Wait(1);
            Assert.Equal(health, Me.Health);
            Assert.StartsWith("Now draw your hero's signs", text.text);
            Call("UI_InGame_Main.ClickedBackToMenu");
            Wait(2);
            // Leaving the tutorial fight midway must not log any exception.
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void J35_ANetworkMatchRunsOnTheRemotePlayersInfoAttacksAndWinMessage()
        {
            BootWithHero();
            Call("UI_Game_Main.PlayGameClicked");
            // Unlike the AI fallback, matchmaking opens a Photon room once it runs, and the test
            // then adds a remote player to it.
            WaitFor(() => PhotonNetwork.room != null, 5);
            PhotonNetwork.AddRemotePlayerForTest("remote1");
            Wait(0.1f);
            // The remote player's info arrives as an array of strings. The asserts below tie its
            // hero, arena and set-bonus entries to the fight.
            PhotonNetwork.RemoteRpcForTest(NetworkConnection.instance.pv, "DoneSendingUserInfoRPC", "remote1",
                new[] { "Viking", "Bob", "1600", "3", "1", "(1, 1.5, 2)", "2,DragonHelmet" });
            WaitFor(() => Fight != null, 5);
            Wait(0.1f);
            Assert.False(GameData.GetInstance().Singelplayer);
            Assert.Equal(1, Fight.arenaId);
            Assert.Equal(new Vector3(1, 1.5f, 2), Foe.setBonus);
            Assert.Equal("Viking", Foe.GetHero().Id);
            // Without the remote's DoneLoadingRPC, the match stays in PreGame even after 8 s.
            Wait(8);
            Assert.Equal(GameStatusEnum.PreGame, Fight.GameStatus);
            PhotonNetwork.RemoteRpcForTest(Me.NetworkProxyClient.pv, "DoneLoadingRPC", "remote1");
            WaitFor(() => Fight.GameStatus == GameStatusEnum.InProgress, 10);
            Wait(0.5f);
            float health = Me.Health;
            // The remote attack is scheduled 3 frames ahead, so it lands within the next second.
            PhotonNetwork.RemoteRpcForTest(Me.NetworkProxyClient.pv, "AddEventRPC", "remote1", TimeLine.GlobalFrameNumber + 3, (int)AnimationEventEnum.Attack1, false);
            Wait(1);
            Assert.True(Me.Health < health);
            Me.AddRage(100);
            // Another remote attack is queued 40 frames ahead. The Triangle drawn meanwhile with
            // full rage leaves the rage at 100.
            PhotonNetwork.RemoteRpcForTest(Me.NetworkProxyClient.pv, "AddEventRPC", "remote1", TimeLine.GlobalFrameNumber + 40, (int)AnimationEventEnum.Attack1, false);
            Wait(0.1f);
            Draw(Triangle);
            Assert.Equal(100, Me.Rage);
            // A win message from the remote ends the match as a defeat for the local player.
            PhotonNetwork.RemoteRpcForTest(NetworkConnection.instance.pv, "WinMessageRPC", "remote1");
            Wait(0.1f);
            Assert.Equal(GameStatusEnum.Defeated, Fight.GameStatus);
        }

        [Fact]
        public void J36_HitsShakeAndMoveTheStageAndEffectsArePooledAndStopped()
        {
            StartFight();
            Transform ground = Fight.currentStage.ground[0].transform, moveable = Fight.currentStage.moveablePart.transform;
            Vector3 groundAt = ground.localPosition;
            Draw(Punch);
            bool shook = false;
            // Polls for 15 frames, because the shake offsets the ground only briefly before it
            // returns.
            for (int i = 0; i < 15; i++, Wait(Host.Program.FrameTime)) shook |= ground.localPosition != groundAt;
            Assert.True(shook);
            Assert.True(moveable.localPosition.x > 0);

            EffectManager effects = EffectManager.GetInstance();
            Effect played = effects.lastPlayedEffect;
            // The hit effect is placed on the foe hero, and its particles have already stopped by
            // the time this is checked.
            Assert.Equal(Foe.GetHero().transform.position, played.transform.position);
            Assert.False(played.particles[0].isPlaying);
            WaitFor(() => !played.gameObject.activeSelf, 2);
            Draw(Block);
            Wait(0.1f);
            // Once the hit effect has deactivated, the block reuses the same pooled object, moved
            // to the player's hero and playing again.
            Assert.Same(played, effects.lastPlayedEffect);
            Assert.Equal(Me.GetHero().transform.position, played.transform.position);
            Assert.True(played.particles[0].isPlaying);

            ComboEffect combo = Me.GetHero().GetComponentInChildren<ComboEffect>(true);
            Wait(1);
            Draw(Triangle);
            // The combo effect object switches on for the Triangle attack and off again within two
            // seconds.
            WaitFor(() => combo.gameObject.activeSelf, 1);
            WaitFor(() => !combo.gameObject.activeSelf, 2);
        }
    }
}
