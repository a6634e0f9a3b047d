/*
 * Plays single-player fights against the AI and checks that strokes drawn on the screen turn into
 * attacks, blocks and special moves, and that these change health, rage, animations and effects.
 * FightTest boots a fresh account, starts the match from the main menu and waits until the
 * countdown has handed control to the player. Its Me and Foe shortcuts read
 * InGameManager.instance, so they are only valid once Fight is non-null. The Punch, Kick, Block
 * and Triangle strokes are shared with FightJobTests, and both sets of tests rely on the fixed
 * random seed that the boot sets.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A fresh account with JackieChan (signs Triangle and Time) playing against the AI from the main menu.</summary>
    public abstract class FightTest : GameTest
    {
        /// <summary>
        /// Stroke strings are space-separated x,y screen points that Draw forwards to the host.
        /// Punch stays at x 500 and changes only in y.
        /// </summary>
        protected const string Punch = "500,1100 500,1000 500,900 500,800";
        /// <summary>
        /// Kick and Block use the same row of points in opposite orders: Kick runs from x 300 to
        /// 600, and Block runs from 600 back to 300.
        /// </summary>
        protected const string Kick = "300,700 400,700 500,700 600,700";
        protected const string Block = "600,700 500,700 400,700 300,700";
        /// <summary>
        /// A closed path that ends on its starting point, drawn as the hero's Triangle sign.
        /// </summary>
        protected const string Triangle = "300,600 500,600 700,600 600,800 500,1000 400,800 300,600";

        protected static InGameManager Fight => InGameManager.instance;
        protected static Player Me => Fight.Players[0];
        protected static Player Foe => Fight.Players[1];

        /// <summary>Boots, gives the account its hero, plays and waits until the countdown has started the fight.</summary>
        protected void BootWithHero(bool tutorial = false)
        {
            Boot();
            // Seeds Unity's random generator so that AI choices and rolls repeat from run to run.
            UnityEngine.Random.InitState(3);
            GameData.GetInstance().playerData.IsShowingTutorial = tutorial;
            // The tutorial account goes through the first-start name and hero pickers and returns
            // early, so the JackieChan grant below happens only outside the tutorial.
            if (tutorial)
            {
                PickName("Ann");
                PickHero(0);
                return;
            }
            Hero hero = GameData.GetInstance().GetHero("JackieChan");
            GameData.GetInstance().AddBoughtHero(hero);
            GameData.GetInstance().playerData.SetSelected(hero);
        }

        protected void StartFight(bool aiAttacks = false, bool tutorial = false)
        {
            BootWithHero(tutorial);
            Call("UI_Game_Main.PlayGameClicked");
            WaitFor(() => Fight != null, 30);
            // The compound AND can only switch AI attacks off: with the default false the foe
            // stays passive, and true leaves the AI's own setting as it is.
            Foe.ConnectedAI.allowAttacks &= aiAttacks;
            // Waits for two conditions together: the status must be InProgress and no UI panel may
            // still be open, because strokes drawn under an open panel would not reach the fight.
            WaitFor(() => Fight.GameStatus == GameStatusEnum.InProgress && !FenleLio.UI.CanvasController.uiOpen, 10);
        }

        protected static void WaitFor(Func<bool> done, float seconds)
        {
            // Time is counted in host frames rather than wall time. If done() is already true, the
            // method returns without waiting.
            for (float t = 0; !done(); t += Host.Program.FrameTime)
            {
                // Checked before each wait, so the test fails with "timed out" once the total
                // simulated time reaches the limit.
                Assert.True(t < seconds, "timed out");
                Wait(Host.Program.FrameTime);
            }
        }

        protected static void Draw(string points) => Host.Program.Run("stroke " + points);
    }

    public class FightCoreTests : FightTest
    {
        [Fact]
        public void ASignOfTheHeroQueuesItsAttackAndLaterLowersTheOpponentsHealth()
        {
            StartFight();
            float health = Foe.Health;
            Draw(Triangle);
            // The sign only schedules an attack on the timeline for a later frame, so right after
            // the stroke the hero is not yet in the attack.
            Assert.True(TimeLine.instance.CheckIfAttackQueuedAfterFrame(TimeLine.GlobalFrameNumber));
            Assert.False(Me.IsInAttack());
            Wait(0.5f);
            Assert.True(Me._animation.anim.IsPlaying("Special01_Combo"));
            // Half a second in, the combo animation is playing but no damage has landed yet.
            // Damage is applied later in the animation.
            Assert.Equal(health, Foe.Health);
            Wait(1);
            Assert.True(Foe.Health < health - 10, Foe.Health.ToString());
            // The health bar shows the health rounded up, so a health of 212.3 reads "213".
            Assert.Equal(Mathf.CeilToInt(Foe.Health).ToString(), Foe.hpBar.healthText.text);
        }

        [Fact]
        public void ABlockInTimeStopsTheDamageAndStunsTheAttacker()
        {
            StartFight();
            float health = Me.Health;
            // Queues the opponent's Attack2 directly on the timeline, whatever the AI setting. The
            // block 0.3 s later falls within the window that cancels the hit.
            Fight.AddAttackToTimeline(NetworkType.Opponent, (int)AnimationEventEnum.Attack2);
            Wait(0.3f);
            Draw(Block);
            Wait(1);
            Assert.Equal(health, Me.Health);
            Assert.True(Foe.IsStunned());

            Wait(1.5f);
            // A second attack whose block comes 1.5 s late lands, which shows that blocking is
            // bounded in time.
            Fight.AddAttackToTimeline(NetworkType.Opponent, (int)AnimationEventEnum.Attack2);
            Wait(1.5f);
            Draw(Block);
            Assert.True(Me.Health < health);
        }

        [Fact]
        public void FullRageAllowsTheSpecialAttackAndEmptiesTheBar()
        {
            StartFight();
            Me.AddRage(100);
            Wait(0.1f);
            // The special sign is shown once the rage bar is full.
            Assert.True(InputManager.instance.specialSign.activeSelf);
            float health = Foe.Health;
            Draw(Triangle);
            // The same Triangle stroke now spends all of the rage and plays a different animation
            // from the plain combo in the first test.
            Assert.Equal(0, Me.Rage);
            Assert.False(InputManager.instance.specialSign.activeSelf);
            Wait(0.5f);
            Assert.True(Me._animation.anim.IsPlaying("Attack4_BamboStick"));
            Wait(1.5f);
            Assert.True(Foe.Health < health - 30, (health - Foe.Health).ToString());
            Assert.Equal(0, Me.rageBarObj.greenBarUI.localScale.x);
        }

        [Fact]
        public void TheNextFightPlaysItsEffectsAfreshWhenTheLastFightsSceneIsGone()
        {
            StartFight();
            Draw(Punch);
            Wait(1);
            Effect first = EffectManager.GetInstance().lastPlayedEffect;
            // The scene is named by the string "2" through the Call helper, which reloads the menu
            // and discards the first fight's scene.
            Call("LoadingController.LoadSceneNow", "2");
            Wait(5);
            Call("UI_Game_Main.PlayGameClicked");
            WaitFor(() => Fight != null && Fight.GameStatus == GameStatusEnum.InProgress && !FenleLio.UI.CanvasController.uiOpen, 40);
            Draw(Punch);
            Wait(0.3f);
            Effect second = EffectManager.GetInstance().lastPlayedEffect;
            Assert.NotSame(first, second);
            // Uses Unity's equality operator, so an effect left over from the destroyed scene
            // would also count as null here.
            Assert.True(second != null);
        }
    }
}
