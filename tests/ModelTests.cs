/*
 * Checks game logic that needs no UI flow. Item stats and upgrade costs are read from the
 * balancing tables by level, chest drops must stay within their rarity and stack ranges, the Elo
 * trophy update runs in the expected direction, strokes are matched to symbol templates, and a
 * line segment is tested against a triangle. Where a test needs game data it boots the game first,
 * and the Elo and intersection checks call the static helpers directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ModelTests : GameTest
    {
        [Fact]
        public void ItemStatsAndUpgradeCostsFollowTheBalancingTablesForItsLevel()
        {
            Boot();
            PlayerData player = GameData.GetInstance().playerData;
            ItemTemplate template = GameData.GetInstance().GetItem("SteelSword");
            player.AddItem(template, 2);
            player.AddItem(GameData.GetInstance().GetItem("IronHelmet"), 1);
            // AddItem stores the owned copies, so the sword and helmet are read back from
            // ownedItems rather than from the templates.
            ItemTemplate sword = player.ownedItems.Find(i => i.Id == "SteelSword");
            ItemTemplate helmet = player.ownedItems.Find(i => i.Id == "IronHelmet");

            // stubs/PlayFab/title.json: SteelSword damage 9,12,15,18,21 and IronHelmet hp|defence 20|4,28|6,.. for
            // levels 1-5; UpgradeItemsCost's Rare group "cards|gold" by level: 1|50, 2|150, 4|400, 10|1000.
            Assert.Equal((20, 4, 0), (helmet.GetHpValue(), helmet.GetDefenceValue(), helmet.GetAttackValue()));
            // At level 1 the sword deals 9, its next level deals 12, and reaching it costs 1 card
            // and 50 gold.
            Assert.Equal((9, 12, 1, 50), (sword.GetAttackValue(), sword.GetAttackValueNextLevel(), sword.GetStackUpgradeCost(), sword.GetUpgradeCost()));
            Assert.True(sword.CanBeUpgraded());

            // Spends one card, so the sword reaches level 2: last level 9, current 12, next 15,
            // next cost 2 cards and 150 gold.
            player.LevelUpItem(template, sword.GetStackUpgradeCost());
            Assert.Equal((9, 12, 15), (sword.GetAttackValueLastLevel(), sword.GetAttackValue(), sword.GetAttackValueNextLevel()));
            Assert.Equal((2, 150), (sword.GetStackUpgradeCost(), sword.GetUpgradeCost()));
            // After that card is spent, the one card left is less than the 2 needed.
            Assert.True(sword.IsMissingCards());

            sword.level = 5;
            // At the maximum level 5, the next-level value repeats the current value of 21.
            Assert.Equal((21, 21), (sword.GetAttackValue(), sword.GetAttackValueNextLevel()));
            Assert.True(sword.IsMaxUpgraded());
        }

        [Fact]
        public void AChestDropsItemsOfItsRaritiesWithinItsStackLimits()
        {
            Boot();
            foreach (ChestController prefab in GameData.GetInstance().allChests)
            {
                ChestController chest = UnityEngine.Object.Instantiate(prefab);
                // The drop table for each chest prefab must match its rarity. Every level that has
                // item drops is then tried with five random seeds.
                CombinedChestDropInfo.ChestDropLevelInfo info = PlayFabHandler.instance.balancing.combinedChestDropInfo.GetDrop(chest);
                Assert.Equal(chest.chestType, info.rarity);
                for (chest.chestLevel = 0; chest.chestLevel < info.itemDrops.Count; chest.chestLevel++)
                {
                    for (int seed = 0; seed < 5; seed++)
                    {
                        UnityEngine.Random.InitState(seed);
                        List<Reward> rewards = new List<Reward>();
                        info.AddRewards(chest, ref rewards);

                        // The gold reward is the last entry. Its amount falls in [x, y-1] of the
                        // level's gold range.
                        Assert.InRange(rewards.Last().amount, info.goldDrops[chest.chestLevel].x, info.goldDrops[chest.chestLevel].y - 1);
                        List<CombinedChestDropInfo.ChestItemDropInfo> drops = info.itemDrops[chest.chestLevel].drops;
                        Assert.All(rewards.Where(r => r.rewardItem != null), r => Assert.Contains(drops, d => d.dropRate == r.rewardItem.dropRate));
                        foreach (CombinedChestDropInfo.ChestItemDropInfo drop in drops)
                        {
                            List<Reward> items = rewards.Where(r => r.rewardItem != null && r.rewardItem.dropRate == drop.dropRate).ToList();
                            // A drop with less than 100% chance may produce nothing. Such a drop
                            // is skipped only when it produced no items.
                            if (items.Count == 0 && drop.itemDropChance < 100) continue;
                            Assert.Equal(drop.dropAmount, items.Select(r => r.rewardItem.Id).Distinct().Count());
                            // Math.Max keeps the range valid when x equals y, where y-1 would fall
                            // below x.
                            Assert.InRange(items.Sum(r => r.amount), drop.dropedStackSize.x, Math.Max(drop.dropedStackSize.x, drop.dropedStackSize.y - 1));

                            // Computes a reward for this drop rate on its own, with nothing
                            // excluded, to check CalculateReward directly against the same rate
                            // and stack bounds.
                            Reward one = RewardCalculator.CalculateReward(drop.dropRate, new List<ItemTemplate>(), GameData.GetInstance().playerData.ownedItems,
                                GameData.GetInstance().allItems, GameData.GetInstance().dropRates, false, chest);
                            Assert.Equal(drop.dropRate, one.rewardItem.dropRate);
                            Assert.InRange(one.amount, drop.dropedStackSize.x, Math.Max(drop.dropedStackSize.x, drop.dropedStackSize.y - 1));
                        }
                    }
                }
            }
        }

        [Fact]
        public void EloRatingMovesTrophiesUpOnAWinAndDownOnALoss()
        {
            int[] opponents = { 1200, 1500, 1800 };
            // Everyone starts at 1500 trophies against opponents rated 1200, 1500 and 1800. Gains
            // are new minus old, and losses are old minus new.
            int[] gains = opponents.Select(o => EloRating.UpdateScores(1500, o, true) - 1500).ToArray();
            int[] losses = opponents.Select(o => 1500 - EloRating.UpdateScores(1500, o, false)).ToArray();
            // Beating a stronger opponent gains more; losing to a weaker one costs more.
            Assert.True(0 < gains[0] && gains[0] < gains[1] && gains[1] < gains[2], string.Join(",", gains));
            Assert.True(losses[0] > losses[1] && losses[1] > losses[2] && losses[2] > 0, string.Join(",", losses));
        }

        [Fact]
        public void SymbolDataMatchesAStrokeDrawnLikeATemplateAndRejectsOneUnlikeAny()
        {
            // Screen points with y down, as MainActivity and InputManager hand them over.
            Assert.Equal(("LineH", Symbol.SymbolType.LineH), Match((100, 50), (104, 150), (100, 250)));
            Assert.Equal(("Z", Symbol.SymbolType.LineV), Match((0, 0), (200, 0), (0, 200), (200, 200)));
            // Half a LineH, then a diagonal: still a line, but below every template's Percentage.
            Assert.Equal(("", Symbol.SymbolType.Z), Match((100, 0), (100, 150), (250, 300)));
        }

        /// <summary>
        /// Builds one node for each point, simplifies the node list in place, and returns the best
        /// symbol name with its type, ignoring the score.
        /// </summary>
        static (string, Symbol.SymbolType) Match(params (float x, float y)[] points)
        {
            List<Node> nodes = points.Select(p => new Node { Position = new Vector2(p.x, p.y) }).ToList();
            NodeSimplifyer.SimplifyNodeSystem(nodes);
            string name = SymbolData.GetSymbolData().GetMostLikelySymbol(nodes, out int score, out Symbol.SymbolType type);
            return (name, type);
        }

        [Fact]
        public void IntersectionFindsALineCrossingATriangleAndMissesOneBesideIt()
        {
            // A right triangle in the z = 0 plane, with legs of 4 along x and y.
            Intersection.Triangle triangle = new Intersection.Triangle { myPoints = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 4, 0) } };

            // The segment runs from z -2 to 2 through (1,1), so it crosses the plane inside the
            // triangle at (1,1,0).
            Assert.True(Intersection.LineVsTriangle(new Intersection.LineSegment3D(new Vector3(1, 1, -2), new Vector3(1, 1, 2)), triangle, out Vector3 hit));
            Assert.Equal(new Vector3(1, 1, 0), hit);
            // Beside the long edge (inside the triangle's bounding box), and short of the triangle's plane.
            Assert.False(Intersection.LineVsTriangle(new Intersection.LineSegment3D(new Vector3(3, 3, -2), new Vector3(3, 3, 2)), triangle, out _));
            // This segment ends at z = -1 and never reaches the plane.
            Assert.False(Intersection.LineVsTriangle(new Intersection.LineSegment3D(new Vector3(1, 1, -2), new Vector3(1, 1, -1)), triangle, out _));
        }
    }
}
