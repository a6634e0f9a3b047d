/*
 * Each test boots the game, then loads a developer tool scene by its build index and drives it
 * through host commands. Assertions read the log, behaviours found in the engine, or files written
 * to the save folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The developer tools (J37-J41), each in its tool scene, reached after the start as the host does.</summary>
    public class ToolJobTests : GameTest
    {
        /// <summary>
        /// Boot must run first so the scene is loaded the same way as after a normal start. The
        /// half-second wait lets the scene finish loading before the test acts on it.
        /// </summary>
        void OpenToolScene(int index)
        {
            Boot();
            Call("LoadingController.LoadSceneNow", index.ToString());
            Wait(0.5f);
        }

        /// <summary>
        /// Flat coordinates are paired into points, so ten values make five points; for example, i
        /// = 1 takes values 2 and 3, giving (300, 1300). An odd trailing value is dropped by the
        /// integer division.
        /// </summary>
        static void Stroke(params float[] xy) =>
            Host.Program.Stroke(Enumerable.Range(0, xy.Length / 2).Select(i => new Vector2(xy[2 * i], xy[2 * i + 1])).ToList());

        [Fact]
        public void J37_ASavedSignIsMatchedByTheNextStroke()
        {
            OpenToolScene(5);
            // The first stroke runs down and then right, and the key press saves it as a sign.
            Stroke(300, 1500, 300, 1300, 300, 1100, 500, 1100, 700, 1100);
            Host.Program.Run("key S");
            // This stroke follows the same path shifted by about twenty units, so it should match
            // the saved sign.
            Stroke(320, 1480, 320, 1250, 320, 1120, 550, 1120, 720, 1120);
            // A single log line must carry both the tested score and the best-match summary, both
            // at 97 percent.
            Assert.Contains(Log, l => l.Contains("Tested Shape: New Symbol%97") && l.EndsWith("Most likely: New Symbol 97%"));
        }

        [Fact]
        public void J38_EveryHeroPlaysItsAnimationsAndThePanelStepsTheirItems()
        {
            OpenToolScene(6);
            var heroes = Engine.Behaviours<Hero>();
            // The scene holds exactly one Hero per entry in the game data.
            Assert.Equal(GameData.GetInstance().allHeroes.Count, heroes.Count);
            Assert.True(heroes.All(h => h.anim.IsPlaying()));
            // The expected items hold only for this exact order of presses.
            foreach (string press in new[] { "> 1", "> 2", "> 3", "> 1", "< 2" }) Host.Program.Run("gui " + press);
            Assert.All(heroes, h => Assert.Equal(new[] { "LuckyCharm", "SteelSword" }, h.GetUsedItems().Select(t => t.Id)));
            Host.Program.Run("gui < 2"); // below the first helmet: the last one
            Assert.All(heroes, h => Assert.Equal("DragonHelmet", h.GetUsedItems().Last().Id));
        }

        [Fact]
        public void J39_PhotoBoothWritesAPicturePerHeroNamedByItsLocalizedName()
        {
            OpenToolScene(7);
            Call("PhotoBooth.CreatePhotoSet");
            // Passing the name as the message makes a failure show which picture is missing.
            foreach (string name in new[] { "Jackie", "Samurai", "Viking", "Ninja" })
                Assert.True(File.Exists(Path.Combine(SaveFolder, name + ".png")), name);
            // No Hero behaviours may be left in the scene after the photo set is made.
            Assert.Empty(Engine.Behaviours<Hero>());
        }

        [Fact]
        public void J40_TheTransportConnectsToItselfAndReceivesTheMessage()
        {
            OpenToolScene(8);
            Host.Program.Run("key space");
            Wait(0.2f);
            Host.Program.Run("key UpArrow");
            Wait(0.2f);
            // Each key press is followed by a wait so the transport can deliver its messages.
            // Exactly two connection lines must appear.
            Assert.Equal(2, Log.Count(l => l == "Error: Someone Connected"));
            Assert.Contains("Error: Player Command", Log);
        }

        [Fact]
        public void J41_EditorHelpersDoTheirWorkFromTheirMenuEntries()
        {
            OpenToolScene(9);
            Call("HierarchyScaner.Compare");
            var scaner = Engine.Behaviours<HierarchyScaner>()[0];
            Assert.Equal(new[] { "Leg" }, scaner.diffThis.Select(g => g.name));
            Assert.Equal(new[] { "Tail", "Hat" }, scaner.diffOther.Select(g => g.name));

            Call("MoveScaleToKids.MoveScale");
            Transform group = GameObject.Find("Group").transform, leaf = GameObject.Find("Leaf").transform;
            // lossyScale is the world scale, so this checks that the group ends at the origin with
            // unit scale.
            Assert.Equal((Vector3.zero, Vector3.one), (group.position, group.lossyScale));
            Assert.Equal((new Vector3(7, 3, 0), new Vector3(2, 2, 2)), (leaf.position, leaf.lossyScale));

            Call("DuplicateTilled.Duplicate");
            // Unity names instantiated copies with the suffix "(Clone)".
            var copies = Engine.Behaviours<Transform>().Where(t => t.name == "Tile(Clone)").ToList();
            Assert.Equal(6, copies.Count);
            Assert.Contains(copies, t => t.localPosition == new Vector3(4, 1, 0));
            // None of the copies may carry the duplicating component, so the copies cannot
            // duplicate again.
            Assert.All(copies, t => Assert.Null(t.GetComponent<DuplicateTilled>()));

            Assert.Equal(15, Engine.Behaviours<animationTweaker>()[0].FrameNumber);
            Assert.Equal(new Vector2(900, 400), Engine.Behaviours<UnityEngine.UI.GridLayoutGroup>()[0].cellSize);

            Call("PointDrawer.LoadTriangles");
            // Loading twice must still leave only the three points of one triangle.
            Call("PointDrawer.LoadTriangles");
            Call("PointDrawer.OnDrawGizmos");
            Assert.Equal(new[] { new Vector3(2, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 2, 0) }, Engine.Behaviours<PointDrawer>()[0].debugTriangle.myPoints);
            Assert.Contains(Log, l => l.StartsWith("Triangle 3 crossed"));
        }
    }
}
