/*
 * Drives the milk-tea shop's screens through the UI: the production menu and handbook, lottery,
 * achievements, shop manager, speed-up, the fruit cart event and the ad paths. Each test begins
 * with Start, clicks through Run, and checks the shop data and proxy values that result. Two tests
 * call production and menu methods directly. AdHandler reads Mgr_AD's private m_handler by
 * reflection, so a test can null it to provoke an ad error and later put the saved handler back.
 */
using System.Linq;
using System.Reflection;
using EvlaLio;
using EvlaLio.Games.YLGY;
using Xunit;
using static Tests.World;

namespace Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// GetField looks the private instance field up by name and yields null if none matches.
        /// </summary>
        static readonly FieldInfo AdHandler = typeof(Mgr_AD).GetField("m_handler", BindingFlags.NonPublic | BindingFlags.Instance);

        static void AssertMasksFollowTheMenu()
        {
            var used = shop.usingProductions.SelectMany(p => p.ingredients).ToList();
            // Storage slot i shows its mask exactly when shop.ingredients[i] belongs to no
            // production on the menu, which assumes storageSlots follow the order of
            // shop.ingredients.
            Assert.Equal(shop.ingredients.Select(i => !used.Contains(i)), Screen_MilkTeaShop.instance.uiCtrl.storageSlots.Select(s => s.go_mask.activeSelf));
        }

        [Fact]
        public void MenuTapsAddRemoveAndReplace()
        {
            Start();
            Run("click btn_productionMenu");
            // Reversed so that teas[k] is the production that the click on
            // pfb_pdSlot_detail(Clone)#(k+1) picks.
            var teas = Screen_ProductionSelect.instance.slot_details.Select(s => s.production).Reverse().ToList();
            for (int i = 1; i <= 9; i++) Run($"click pfb_pdSlot_detail(Clone)#{i}/btn_click");
            // After nine taps the menu holds teas[0..6] then teas[8]: teas[7] was dropped for
            // teas[8]. The first one added is the main promotion.
            Assert.Equal(teas.Take(7).Append(teas[8]), shop.usingProductions);
            Assert.Same(teas[0], shop.mainlyPopularize);
            AssertMasksFollowTheMenu();
            // Tapping menu slot #7 makes teas[1] the main promotion without changing the list, and
            // marks only that slot selected.
            Run("click pfb_pdslot_menu(Clone)#7/btn_click");
            Assert.Equal(teas.Take(7).Append(teas[8]), shop.usingProductions);
            Assert.Same(teas[1], shop.mainlyPopularize);
            Assert.Contains("go_onSelected", Run("show pfb_pdslot_menu(Clone)#7"));
            Assert.DoesNotContain("go_onSelected", Run("show pfb_pdslot_menu(Clone)#8"));
            // Tapping a detail already on the menu removes it; removing teas[1], the main
            // promotion, hands that role back to teas[0].
            Run("click pfb_pdSlot_detail(Clone)#2/btn_click");
            Assert.Equal(teas.Take(1).Concat(teas.Skip(2).Take(5)).Append(teas[8]), shop.usingProductions);
            Assert.Same(teas[0], shop.mainlyPopularize);
            AssertMasksFollowTheMenu();
            Run("click Screen_ProductionSelect(Clone)/btn_close");
            // Closing the selection clears every storage mask.
            Assert.DoesNotContain(Screen_MilkTeaShop.instance.uiCtrl.storageSlots, s => s.go_mask.activeSelf);
        }

        [Fact]
        public void HandbookCountsOrdersAndLevelsUpFromTheDetail()
        {
            Start();
            var rare = shop.productions.First(p => p.setting.RarityIndex == 2);
            var tea = shop.productions.Last(p => p.level > 0);
            // One exp unlocks the rare production and three go to the last unlocked tea. The
            // handbook then counts 13 of 21 unlocked and lists tea and rare first, the unlocked
            // ones within the first 13, and the locked rest by descending rarity.
            rare.AddExp(1);
            tea.AddExp(3);
            Run("click btn_productionHandbook");
            Assert.Contains("解锁数量 13/21", Run("show text_unlockCount"));
            var order = Screen_ProductionHandbook.instance.slots.Select(s => s.production).ToList();
            Assert.Equal(new[] { tea, rare }, order.Take(2));
            Assert.All(order.Take(13), p => Assert.True(p.level > 0));
            Assert.Equal(order.Skip(13).OrderByDescending(p => p.setting.RarityIndex), order.Skip(13));
            // Slot #21, the last, opens tea's detail, which shows a next price of 12. Levelling
            // tea to 2 turns the button off and shows 15; btn_next moves on to rare.
            Run("click pfb_slot(Clone)#21/btn_click");
            Assert.Contains("text_nextPrice text=\"12\"", Run("show Screen_ProductionDetail(Clone)"));
            Run("click btn_levelUp");
            Assert.Equal(2, tea.level);
            var detail = Run("show Screen_ProductionDetail(Clone)");
            Assert.Contains("btn_levelUp button(off)", detail);
            Assert.Contains("text_nextPrice text=\"15\"", detail);
            Run("click Screen_ProductionDetail(Clone)/btn_next");
            Assert.Contains($"text=\"{rare.setting.name}\"", Run("show Screen_ProductionDetail(Clone)/detail"));
        }

        [Fact]
        public void LotteryDrawsWithATicketOrAVideo()
        {
            Start();
            gm.proxy.ChangeLottery(1);
            Run("click btn_productionLottery");
            var lottery = Screen_ProductionLottery.instance;
            var exps = shop.productions.ToDictionary(p => p, p => p.data.exp);
            int Gained() => shop.productions.Sum(p => p.data.exp - exps[p]);
            // With one ticket, a draw spends it and adds exactly one exp, to the production in
            // result_pdDrawer. go_isFirstGetted shows exactly when that exp is now 1.
            Run("click btn_draw", "click btn_jump");
            Assert.Equal(0, gm.proxy.data.lottery);
            Assert.Equal(1, Gained());
            Assert.Equal(exps[lottery.result_pdDrawer.production] + 1, lottery.result_pdDrawer.production.data.exp);
            Assert.Equal(lottery.result_pdDrawer.production.data.exp == 1, lottery.go_isFirstGetted.activeSelf);
            Assert.Contains("抽奖次数不足", Run("click btn_draw", "show"));
            Until(() => lottery.btn_video.isInteractable);
            // a failed ad draws nothing and starts no cooldown
            var handler = AdHandler.GetValue(gm.mgr_ad);
            // With m_handler null the video draw shows an ad error and adds no exp; restoring the
            // saved handler lets the next video draw add a second one.
            AdHandler.SetValue(gm.mgr_ad, null);
            Run("click btn_video");
            Until(() => Run("show tr_pop").Contains("广告错误"));
            Assert.Equal(1, Gained());
            AdHandler.SetValue(gm.mgr_ad, handler);
            Run("click btn_video");
            Until(() => Gained() == 2);
            // A video draw right after another is refused while the cooldown runs.
            Assert.Contains("等待广告冷却中", Run("click btn_jump", "click btn_video", "show"));
        }

        [Fact]
        public void AchievementClaimGivesATicketAndTheNextRequest()
        {
            Start();
            Run("click btn_achive");
            var tea = shop.productions.Last(p => p.level > 0);
            Assert.Equal("button not interactable: btn_get\n", Run("click btn_get"));
            // btn_testAdd adds 10 orders to the last unlocked tea, enough for its first request.
            // Claiming gives one lottery ticket, and progress then counts toward the next request
            // of 30.
            Run("click btn_testAdd");
            Assert.Equal(10, tea.data.orderCount);
            Run("click btn_get");
            Assert.Equal(1, gm.proxy.data.lottery);
            Assert.Contains("text_progress text=\"10/30\"", Run("show pfb_productionAchieveSlot(Clone)"));
            // the last request claimed, there is nothing more to claim
            tea.data.achive = tea.setting.Rarity.AchieveRequests.Count - 1;
            // Setting achive to the last index and adding exactly achieveRequest orders makes the
            // final claim available. After it the button is off and the log holds no exception.
            tea.AddOrderCount(tea.achieveRequest);
            Run("click btn_get");
            Frames(1);
            Assert.Equal(2, gm.proxy.data.lottery);
            Assert.Equal("button not interactable: btn_get\n", Run("click btn_get"));
            Assert.DoesNotContain("Exception", Log);
        }

        [Fact]
        public void ShopManagerUnlocksALocationAndLevelsStaffWithMoney()
        {
            Start();
            shop.productions.Last().AddOrderCount(8); // shop level 3, that of the second location
            Run("click pfb_btn_add(Clone)#2", "click btn_shopManager", "click btn_location_next");
            // Unlocking the next location with no money is refused; with 300 it unlocks location 1
            // and leaves 0.
            Assert.Contains("金币不足!", Run("click btn_location_unlock", "show"));
            gm.proxy.ChangeMoney(300);
            Run("click btn_location_unlock");
            Assert.Equal((1, 0L), (shop.data.location, gm.proxy.data.money));
            Run("click btn_openStaffPanel");
            // Staff level 1 to 2 costs 100, so 150 leaves 50 and the next level shows 300. Maker 0
            // is refused with 50, then 100 more raises it to level 1 and leaves 0.
            Assert.Contains("text_levelUpNeedMoney text=\"100\"", Run("show staffPanel"));
            gm.proxy.ChangeMoney(150);
            Run("click btn_levelUp");
            Assert.Equal((2, 50L), (shop.spliters[0].data.level, gm.proxy.data.money));
            Assert.Contains("text_levelUpNeedMoney text=\"300\"", Run("show staffPanel"));
            Assert.Contains("金币不足!", Run("click makersSlots_0/btn_click", "click btn_levelUp", "show"));
            gm.proxy.ChangeMoney(100);
            Run("click btn_levelUp");
            Assert.Equal((1, 0L), (shop.makers[0].data.level, gm.proxy.data.money));
        }

        [Fact]
        public void SpeedUpRunsTheClockFasterWhileTheFillLasts()
        {
            Start();
            var time = gm.proxy.gameTime;
            // Holding speed-up for 30 frames moves game time 11 to 12.1 minutes, against about 2
            // at normal speed, while the fill drains to between 0.97 and 0.99.
            Run("press btn_speedUp");
            Frames(30);
            Assert.InRange((gm.proxy.gameTime - time).TotalMinutes, 11, 12.1);
            Assert.InRange(gm.proxy.data.speedUpFill, 0.97f, 0.99f);
            Run("release btn_speedUp");
            // Two frames after release pass before normal speed is measured.
            Frames(2);
            time = gm.proxy.gameTime;
            Frames(30);
            Assert.InRange((gm.proxy.gameTime - time).TotalMinutes, 1.9, 2.1);
            // With an empty fill, pressing opens Screen_SpeedUpFillAdd, whose add button refills
            // to 1 and closes it.
            gm.proxy.data.speedUpFill = 0;
            Run("press btn_speedUp");
            Frames(2);
            Run("release btn_speedUp", "click Screen_SpeedUpFillAdd(Clone)/btn_add");
            Until(() => gm.proxy.data.speedUpFill == 1);
            Assert.DoesNotContain("Screen_SpeedUpFillAdd", Run("show"));
        }

        [Fact]
        public void FruitCartAtEightGivesThreeOfEachOrNineWithTheVideo()
        {
            Start();
            foreach (var (button, gain) in new[] { ("btn_get", 3), ("btn_video", 9) })
            {
                // Each round sets the clock ten seconds before 8:00 of the current date so the
                // event pops within five frames. btn_get adds 3 to every fruit and btn_video adds
                // 9.
                gm.proxy.gameTime = gm.proxy.gameTime.Date.AddHours(8).AddSeconds(-10);
                Frames(5);
                Assert.Equal("", Run("click pfb_btn_eventPop(Clone)"));
                var fruits = Screen_FruitCart.instance.fruits;
                var counts = fruits.Select(f => f.data.count + gain).ToList();
                Run($"click Screen_FruitCart(Clone)/{button}");
                Until(() => fruits.Select(f => f.data.count).SequenceEqual(counts));
            }
            // On the next day the pop is closed without claiming, and the cart leaves the screen.
            gm.proxy.gameTime = gm.proxy.gameTime.Date.AddDays(1).AddHours(8).AddSeconds(-10);
            Frames(5);
            Run("click pfb_btn_eventPop(Clone)", "click Screen_FruitCart(Clone)/btn_close");
            Assert.DoesNotContain("Screen_FruitCart", Run("show"));
        }

        [Fact]
        public void AddEnergyVideoRewardsThroughTheHandlerOrSkipsWhenAdsAreOff()
        {
            Start();
            // The rewarded video raises energy from 30 to 50 and logs a rewarded close.
            Run("click btn_addEnergy", "click btn_video");
            Until(() => gm.proxy.data.energy == 50);
            Assert.Contains("cb广告关闭:isReward:True", Log);
            // Only the log written after this point is searched below.
            var played = Log.Length;
            // Setting Clock.AdState to 1 and fetching online time moves mgr_ad.state to 1. The
            // video button then grants the same 20 energy, making 70, with no ad start logged.
            Clock.AdState = 1;
            Mgr_Schedule.GetOnlineNow((ok, now) => { });
            Until(() => gm.mgr_ad.state == 1);
            Assert.Contains("广告已经屏蔽", Run("click btn_addEnergy", "click btn_video", "show"));
            Assert.Equal(70, gm.proxy.data.energy);
            Assert.DoesNotContain("cb广告开始播放", Log.Substring(played));
        }

        [Fact]
        public void AdHandlerChecksLoadsOnlyLogsAndIsMissedWithoutIt()
        {
            Start();
            var handler = (IADHandler)AdHandler.GetValue(gm.mgr_ad);
            // CheckAD reports ready and LoadAD only logs. With m_handler null the video reports an
            // ad error and energy stays at 30.
            Assert.True(handler.CheckAD(new ADRequest()).isReady);
            handler.LoadAD(new ADRequest());
            Assert.Contains("自动加载,已忽略", Log);
            AdHandler.SetValue(gm.mgr_ad, null);
            Assert.Contains("广告错误", Run("click btn_addEnergy", "click btn_video", "show"));
            Assert.Equal(30, gm.proxy.data.energy);
        }

        [Fact]
        public void ProductionExpUnlocksAtTheFirstAndLevelsAcrossTheCasts()
        {
            Start();
            var tea = shop.productions.First(p => p.setting.RarityIndex == 1);
            // At level 0 the price is 20. The first exp only unlocks level 1, leaving 0 of 2 exp,
            // and a second exp alone cannot level up. A third makes level 2 possible, with price
            // 24 and next price 30.
            Assert.Equal((0, 20), (tea.level, tea.price));
            tea.AddExp(1);
            Assert.Equal((1, 0, 2, 20), (tea.level, tea.exp_cur, tea.exp_max, tea.price));
            tea.AddExp(1);
            tea.LevelUp();
            Assert.Equal((1, 1, false), (tea.level, tea.exp_cur, tea.isCanLevelUp));
            tea.AddExp(1);
            Assert.Equal((1, true), (tea.level, tea.isCanLevelUp));
            tea.LevelUp();
            Assert.Equal((2, 0, 24, 30), (tea.level, tea.exp_cur, tea.price, tea.price_nextLevel));
            // 4 + 6 + 9 = 19 exp pays for levels 3, 4 and 5, so the fourth LevelUp happens at max
            // level. The result is level 5 with price 44 and a next price of 0.
            tea.AddExp(4 + 6 + 9);
            for (int i = 0; i < 4; i++) tea.LevelUp();
            Assert.Equal((5, true, false, 44, 0), (tea.level, tea.isMaxLevel, tea.isCanLevelUp, tea.price, tea.price_nextLevel));
            Run("click btn_productionHandbook");
            Assert.Equal(21, Screen_ProductionHandbook.instance.slots.Count);
        }

        [Fact]
        public void MenuRulesRefuseRepeatsAndKeepTheFirstAsMainPromotion()
        {
            Start();
            var a = shop.productions.Last();
            var b = shop.productions[^2];
            // Adding the same production twice logs that it is already in use and keeps one copy;
            // removing one not on the menu logs that too. Once the menu is empty, the next one
            // added becomes the main promotion.
            shop.AddUsingProduction(a);
            shop.AddUsingProduction(a);
            shop.RemoveUsingProduction(b);
            Assert.Equal(new[] { a }, shop.usingProductions);
            Assert.Contains("产品已经在使用中", Log);
            Assert.Contains("产品不在使用列表中", Log);
            shop.RemoveUsingProduction(a);
            shop.AddUsingProduction(b);
            Assert.Same(b, shop.mainlyPopularize);
        }
    }
}
