/*
 * Plays the tile-matching board end to end through the UI. Helpers open the start screen and the
 * board, read the board's pads by layer, move ingredients between pads, and tap a pad then wait
 * until the board is no longer busy. Tests cover dealing and energy at the start screen, triples
 * and their counts, the tray order and its seven-slot limit, the wash and move-out tools, and
 * settling results into stock. Two pure helpers, PadGridBlocker and the GameUtil random pickers,
 * are tested too. The static properties re-read Screen_MatchGame.instance on every access, so they
 * reflect the pads currently on the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaLio.Games.YLGY;
using UnityEngine;
using Xunit;
using static Tests.World;

namespace Tests
{
    public class MatchTests
    {
        static Screen_MatchGame Board => Screen_MatchGame.instance;
        static List<GamePad> Pads => Board.Level.GetPads();
        /// <summary>
        /// Pads with z of 1 form the top layer these tests use; a higher z covers a lower one.
        /// </summary>
        static List<GamePad> Top => Pads.Where(pad => pad.proxy.pos.z == 1).ToList();
        /// <summary>
        /// The distinct kinds on the board sorted by setting id, so index 0 is the lowest id and
        /// Last the highest.
        /// </summary>
        static List<IngredientProxy> Kinds => Pads.Select(pad => pad.proxy.ingredient).Distinct().OrderBy(item => item.setting.id).ToList();
        static IEnumerable<IngredientProxy> Tray => Board.slotPads.Select(pad => pad.proxy.ingredient);
        static bool ResultShown => Screen_MatchGameResult.instance != null && Screen_MatchGameResult.instance.isShow;

        static Screen_MatchGameStart OpenStart()
        {
            Run("click btn_matchGame");
            // Waits until the start screen instance exists and is showing before returning it.
            Until(() => Screen_MatchGameStart.instance != null && Screen_MatchGameStart.instance.isShow);
            return Screen_MatchGameStart.instance;
        }

        static void OpenBoard()
        {
            Start();
            OpenStart();
            Run("click btn_start");
        }

        static void Tap(GamePad pad)
        {
            // A tap that goes through must leave Run's output empty; refusals such as an
            // uninteractable button appear in that output. Waiting on isBusy lets the next tap or
            // assertion see a settled board.
            Assert.Equal("", Run($"click {pad.name}/btn_click"));
            Until(() => !Board.isBusy);
        }

        // Puts the given ingredients on the given pads, swapping with other pads so that the board keeps three of each.
        static void Deal(List<GamePad> pads, params IngredientProxy[] kinds)
        {
            // For target pad i it finds another pad holding kinds[i] that is not among the targets
            // already filled, then swaps, so the count of each kind is unchanged. For example,
            // Deal(top, A, A) swaps an A onto top[0] and then an A from anywhere but top[0] onto
            // top[1]. First throws if no such pad is left, so asking for more of a kind than the
            // board holds fails the test.
            for (int i = 0; i < kinds.Length; i++)
            {
                var other = Pads.First(pad => pad.proxy.ingredient == kinds[i] && !pads.Take(i).Contains(pad));
                (other.proxy.ingredient, pads[i].proxy.ingredient) = (pads[i].proxy.ingredient, other.proxy.ingredient);
            }
        }

        static IngredientProxy MatchThree()
        {
            // Puts the lowest-id kind on the first three clickable pads and taps them, completing
            // one triple; this needs at least three clickable pads.
            var kind = Kinds[0];
            var open = Pads.Where(pad => pad.isClickable).ToList();
            Deal(open, kind, kind, kind);
            open.Take(3).ToList().ForEach(Tap);
            return kind;
        }

        [Fact]
        public void StartDeals14UnlockedIngredientsRefreshesPraysAndOpensTheBoardFor5Energy()
        {
            Start();
            var start = OpenStart();
            // Ingredients of every production above level 0; all 14 distinct cards on the start
            // screen must come from this list.
            var unlocked = shop.productions.Where(item => item.level > 0).SelectMany(item => item.setting.IngredientSettings).ToList();
            Until(() => start.slots.All(slot => slot.go_icon.activeSelf));
            Assert.Equal(14, start.slots.Select(slot => slot.setting).Distinct().Count(unlocked.Contains));

            // The free refresh leaves energy at 30, and the paid one costs 1.
            Run("click btn_refresh_free");
            Assert.Equal(30, gm.proxy.data.energy);
            Run("click btn_refresh");
            Assert.Equal(29, gm.proxy.data.energy);

            Run("click slot_swear/btn_click");
            var swear = Screen_MatchGameStartSwear.instance;
            // The grid's children are read in order, but the clicks number pfb_slot(Clone)#n from
            // the end: #Count is slots[0] and #(Count - locked) is slots[locked].
            var slots = Enumerable.Range(0, swear.tr_grid.childCount).Select(i => swear.tr_grid.GetChild(i).GetComponent<GameFruitDrawSlot>()).ToList();
            var locked = slots.FindIndex(slot => !unlocked.Contains(slot.setting));
            // Choosing a locked ingredient keeps the picker open and sets nothing; the unlocked
            // slots[0] then closes it and shows its icon on slot_swear.
            Run($"click pfb_slot(Clone)#{slots.Count - locked}/btn_click");
            Assert.True(swear.isShow);
            Assert.Null(start.cur_swear_ingredient);
            Run($"click pfb_slot(Clone)#{slots.Count}/btn_click");
            Assert.False(swear.isShow);
            Assert.Equal(slots[0].setting, start.cur_swear_ingredient);
            Assert.Contains("sprite=" + slots[0].setting.iconPath, Run("show slot_swear"));

            // With 4 energy the start is refused with a message and costs nothing; with 29 it
            // costs 5, leaving 24.
            gm.proxy.data.energy = 4;
            Run("click btn_start");
            Assert.Contains("体力不足", Run("show"));
            Assert.Equal(4, gm.proxy.data.energy);
            gm.proxy.data.energy = 29;
            var cards = start.slots.Select(slot => slot.setting).OrderBy(item => item.id).ToList();
            Run("click btn_start");
            Assert.Equal(24, gm.proxy.data.energy);
            Assert.False(start.isShow);
            // The board prefab comes from mgr_asset.levels at the shop level's one-based
            // fruitLevel.
            Assert.Equal(gm.mgr_asset.levels[shop.curLevelSetting.fruitLevel - 1].name + "(Clone)", Board.Level.name);
            Assert.Equal(cards, Kinds.Select(item => item.setting));
            // The board's kinds are exactly the 14 dealt cards, and each lies on exactly three
            // pads.
            Assert.All(Pads.GroupBy(pad => pad.proxy.ingredient), group => Assert.Equal(3, group.Count()));
        }

        [Fact]
        public void ThreeAlikeVanishAndAreCountedAndClearingTheBoardOpensTheResult()
        {
            OpenBoard();
            var kinds = Kinds;
            // Top layer first, so that every tile is uncovered when its turn comes; three alike in a row.
            var pads = Pads.OrderByDescending(pad => pad.proxy.pos.z).ToList();
            // Triples are dealt in that order, A A A B B B and so on, so every three consecutive
            // taps complete a match.
            Deal(pads, kinds.SelectMany(kind => new[] { kind, kind, kind }).ToArray());
            Tap(pads[0]);
            Tap(pads[1]);
            // Two alike stay in the tray; the third clears them and records a count of 3 under
            // that kind's id.
            Assert.Equal(2, Board.slotPads.Count);
            Tap(pads[2]);
            Assert.Empty(Board.slotPads);
            Assert.Equal(kinds[0].setting.id, Board.proxy.data.matchs.Single(item => item.count == 3).id);
            // The third pad is destroyed once the board settles, after which tr_grid_0 shows a
            // text of 0.
            Until(() => pads[2] == null);
            Assert.Contains(" text=\"0\"", Run("show tr_grid_0"));
            Assert.False(ResultShown);

            // The remaining 39 taps (14 kinds × 3 − 3) clear the board and open the result, with
            // all 14 kinds counted at 3.
            pads.Skip(3).ToList().ForEach(Tap);
            Until(() => ResultShown);
            Assert.All(Board.proxy.data.matchs, item => Assert.Equal(3, item.count));
            Assert.Equal(14, Board.proxy.data.matchs.Count);
        }

        [Fact]
        public void ResultSettlesTheMatchesIntoStockAndTheVideoTriplesThem()
        {
            Start();
            // Adds 3 + 5 + 10 = 18 orders so that the shop level's fruitMulti is 2, the multiplier
            // the result applies.
            gm.TestAddOrderCount(0, 3 + 5 + 10);
            Assert.Equal(2, shop.curLevelSetting.fruitMulti);
            OpenStart();
            Run("click btn_start");
            var kind = MatchThree();
            var stock = kind.data.count;
            Run("click btn_result");
            // One triple of 3 tiles at multiplier 2 shows 6; settling adds 6 to that ingredient's
            // stock and closes the board.
            Assert.Contains("text_count text=\"6\"", Run("show Screen_MatchGameResult(Clone)"));
            Run("click btn_settle");
            Assert.Equal(stock + 6, kind.data.count);
            Assert.False(Board.isShow);
            Assert.False(Board.proxy.data.isGaming);

            OpenStart();
            Run("click btn_start");
            kind = MatchThree();
            var before = kind.data.count;
            // The video reward triples the settled amount: 6 × 3 = 18.
            Run("click btn_result", "click btn_video");
            Until(() => !Board.isShow);
            Assert.Equal(before + 18, kind.data.count);
        }

        [Fact]
        public void TheSortedTrayMatchesThreeAlikeTappedApart()
        {
            OpenBoard();
            var high = Kinds.Last();
            var low = Kinds.First();
            // The top layer gets high, low, high, high; tapping the first three gives a tray of
            // low, high, high, so the tray does not keep tap order.
            Deal(Top, high, low, high, high);
            Top.Take(3).ToList().ForEach(Tap);
            Assert.Equal(new[] { low, high, high }, Tray);
            Assert.Empty(Board.proxy.data.matchs);
            // Top is recomputed after the taps, so Top[0] is now the fourth pad, the last high,
            // which completes the triple and leaves only low.
            Tap(Top[0]);
            Assert.Equal(new[] { low }, Tray);
            Assert.Equal(3, Board.proxy.data.matchs.Single(item => item.id == high.setting.id).count);
        }

        [Fact]
        public void AFullTrayRefusesTilesAndFailsOnceATileWaitsInTheSingleSlot()
        {
            OpenBoard();
            var kinds = Kinds;
            var top = Top;
            // Pairs of kinds 0–2 and singles of 3 and 4 let seven taps fill seven slots without a
            // triple. top is captured once, so its indexes keep pointing at the same pads after
            // they move into the tray.
            Deal(top, kinds[0], kinds[0], kinds[1], kinds[1], kinds[2], kinds[2], kinds[3], kinds[4]);
            top.Take(7).ToList().ForEach(Tap);
            Tap(top[7]);
            Assert.Equal(7, Board.slotPads.Count);
            Assert.Contains(top[7], Pads);
            Assert.Contains("槽位满了!", Run("show"));
            Assert.False(ResultShown);

            // Tapping a tile in the tray moves it to singlePad and frees one slot; tapping again
            // while a tile waits there ends in a failure result whose close button is off.
            Tap(top[6]);
            Assert.Equal(top[6], Board.singlePad);
            Assert.Equal(6, Board.slotPads.Count);
            Tap(top[7]);
            Until(() => ResultShown);
            Assert.Contains("游戏失败", Log);
            Assert.Contains("btn_close button(off)", Run("show Screen_MatchGameResult(Clone)"));
        }

        [Fact]
        public void CoveredTilesWaitForTheTileAboveWashSlotShufflesAndMoveOutSlotStacksTrayTilesAtTheBack()
        {
            OpenBoard();
            var before = Pads.Select(pad => pad.proxy.ingredient).ToList();
            // WashSlot changes which pad holds which ingredient but keeps the same multiset.
            Run("click WashSlot");
            var after = Pads.Select(pad => pad.proxy.ingredient).ToList();
            Assert.NotEqual(before, after);
            Assert.Equal(before.OrderBy(item => item.setting.id), after.OrderBy(item => item.setting.id));

            var top = Top;
            Deal(top, Kinds.Take(6).ToArray());
            // top[0] is pad_1_1_1 and covers pad_0_0_0, which refuses clicks until top[0] is
            // tapped; pad_2_0_0 is still covered by another top tile.
            Assert.Equal("pad_1_1_1", top[0].name);
            Assert.Contains("not interactable", Run("click pad_0_0_0/btn_click"));
            Tap(top[0]);
            Assert.True(Pads.First(pad => pad.name == "pad_0_0_0").isClickable);
            Assert.False(Pads.First(pad => pad.name == "pad_2_0_0").isClickable);

            // After six taps the tray holds six distinct tiles. Each MoveOutSlot click moves three
            // of them to the back stacks: the first moves top[0..2] and leaves top[3..5].
            top.Skip(1).Take(5).ToList().ForEach(Tap);
            Run("click MoveOutSlot");
            Assert.Equal(top.Skip(3).Take(3), Board.slotPads);
            Run("click MoveOutSlot");
            Assert.Empty(Board.slotPads);
            var backs = Board.layout_backs;
            // Each back stack holds two pads, the first move's tile covered by the second's, so
            // only pads[1] is clickable and top[0] stays blocked until the tile above it is
            // tapped.
            Assert.All(backs, back => Assert.Equal(new[] { false, true }, back.pads.Select(pad => pad.isClickable)));
            Assert.Equal(top.Take(3), backs.Select(back => back.pads[0]));
            Assert.Contains("not interactable", Run($"click {top[0].name}/btn_click"));
            Tap(backs[0].pads[1]);
            Assert.Single(Board.slotPads);
            Assert.True(top[0].isClickable);
        }

        [Fact]
        public void PadGridBlockerBlocksTheCellsAroundATile()
        {
            var blocker = new PadGridBlocker();
            // A tile at (2,2) blocks the cells one step away on each axis, such as (1,3) and
            // (3,1); a check at z 0 against a tile added at z 1 still reports blocked. (4,2) is
            // two away and free.
            Assert.True(blocker.TryAddBlock(new Vector3Int(2, 2, 1)));
            Assert.True(blocker.GetIsBlock(new Vector2Int(1, 3)));
            Assert.True(blocker.GetIsBlock(new Vector3Int(3, 1, 0)));
            Assert.False(blocker.GetIsBlock(new Vector2Int(4, 2)));
            // (3,3) is refused because it is already blocked, while (4,4) is accepted even though
            // its neighbour (3,3) is blocked, so only the cell itself must be free.
            Assert.False(blocker.TryAddBlock(new Vector2Int(3, 3)));
            Assert.True(blocker.TryAddBlock(new Vector2Int(4, 4)));
            Assert.True(blocker.GetIsBlock(new Vector2Int(5, 5)));
        }

        [Fact]
        public void GameUtilPicksByWeightAndAtRandom()
        {
            // RandomByWeight returns an index, never one with weight 0. Weights 3 and 1 give index
            // 3 about a quarter of 400 draws, checked loosely as 50 to 150. All-zero weights throw
            // ArgumentOutOfRangeException.
            var weights = new List<int> { 0, 3, 0, 1 };
            var picks = Enumerable.Range(0, 400).Select(_ => weights.RandomByWeight()).ToList();
            Assert.All(picks, pick => Assert.True(pick == 1 || pick == 3));
            Assert.InRange(picks.Count(pick => pick == 3), 50, 150);
            Assert.Throws<ArgumentOutOfRangeException>(() => new List<int> { 0, 0 }.RandomByWeight());

            var list = new List<int> { 1, 2, 3, 4 };
            // TakeRandom reaches every element over 100 draws and returns null on an empty list of
            // strings. TakeRandoms(n) gives n distinct elements, or null when n exceeds the count.
            // Neither changes the source list.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Enumerable.Range(0, 100).Select(_ => list.TakeRandom()).Distinct().OrderBy(item => item));
            Assert.Null(new List<string>().TakeRandom());
            Assert.Null(list.TakeRandoms(5));
            Assert.Equal(list, list.TakeRandoms(4).OrderBy(item => item));
            Assert.Equal(3, list.TakeRandoms(3).Distinct().Count());
            Assert.Equal(new[] { 1, 2, 3, 4 }, list);
        }
    }
}
