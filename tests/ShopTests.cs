/*
 * Drives the game end to end through World: each test launches a fresh device with Start, steers
 * it with Player commands through Run, advances frames with Frames or Until, and checks
 * GameManager state and the printed screen. Relaunch quits and launches again on the same device,
 * so the tests that use it check what the save keeps. Online waits for the local time server to
 * answer, and energy recovery depends on that answer. The tests share GameManager.instance and
 * PlayerPrefs, so they depend on World's assembly attribute that runs them one at a time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using EvlaLio.Games.YLGY;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.World;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Object path of the button that the tests click in the production menu to put a tea on
        /// sale; the tests then read it back from shop.usingProductions.
        /// </summary>
        const string FirstTea = "tr_grid_detailSlot/pfb_pdSlot_detail(Clone)#12/btn_click";

        /// <summary>
        /// Clicks the two add buttons; later tests show that this gives the first spliter and the
        /// first maker level 1.
        /// </summary>
        static void Recruit() => Run("click pfb_btn_add(Clone)#2", "click pfb_btn_add(Clone)");

        [Fact]
        public void NewGame()
        {
            Start(signedIn: false);
            Assert.Equal(30, gm.proxy.data.energy);
            // On a new game, productions whose RarityIndex is 0 start at level 1 and all others
            // start locked at level 0; ingredients of rarity 0 start with 50 each.
            Assert.All(shop.productions, p => Assert.Equal(p.setting.RarityIndex == 0 ? 1 : 0, p.level));
            Assert.All(shop.ingredients, i => Assert.Equal(i.setting.rarity == 0 ? 50 : 0, i.data.count));
            Assert.Equal("09:00", gm.proxy.gameTime.ToString("HH:mm"));
            var screen = Run("show");
            Assert.Contains("Screen_Login(Clone)", screen);
            Assert.DoesNotContain("Screen_MilkTeaShop", screen);
        }

        [Fact]
        public void SignIn()
        {
            Start(signedIn: false);
            // The login button is clicked twice; the message checked next should show until the
            // anti-addiction key lands in PlayerPrefs.
            Run("click btn_login", "click btn_login");
            Assert.Contains("正在登录中...", Run("show"));
            Until(() => PlayerPrefs.HasKey(GameManager.c_antiAddictionKey));
            var screen = Run("show");
            Assert.Contains("Screen_MilkTeaShop(Clone)", screen);
            Assert.DoesNotContain("btn_login", screen);
            // The key written at sign-in survives the relaunch, so the second launch goes straight
            // to the shop screen.
            Relaunch();
            screen = Run("show");
            Assert.Contains("Screen_MilkTeaShop(Clone)", screen);
            Assert.DoesNotContain("Screen_Login", screen);
        }

        [Fact]
        public void SaveAndContinue()
        {
            // saved on a device in one language, continued in another
            var culture = CultureInfo.CurrentCulture;
            // Saving under de-DE and loading under en-US checks that the save does not depend on
            // the culture's number or date format.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Start();
            Recruit();
            Run("click btn_next", "click btn_productionMenu", "click " + FirstTea);
            gm.proxy.ChangeMoney(123);
            shop.ChangeIngredientCount(shop.ingredients[0].setting.id, -7);
            Assert.True(gm.proxy.TryUseEnergy(10));
            // the time server's next answer starts the recovery timer; then five minutes pass away from the game
            gm.mgr_schedule.onlineTime = default;
            Online();
            gm.proxy.lastRecoverEnergyTime -= TimeSpan.FromMinutes(5);
            var tea = shop.usingProductions.Single().setting.id;
            Player.Session.Quit();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Relaunch();
            Assert.Equal(123, gm.proxy.data.money);
            // The ingredient started at 50 and lost 7, so 43.
            Assert.Equal(43, shop.ingredients[0].data.count);
            Assert.Equal(1, shop.spliters[0].data.level);
            Assert.Equal(1, shop.makers[0].data.level);
            Assert.Equal(tea, shop.usingProductions.Single().setting.id);
            Online();
            // Energy went from 30 to 20, and the five minutes moved off lastRecoverEnergyTime
            // recover one a minute once online: 20 + 5 = 25.
            Assert.Equal(25, gm.proxy.data.energy);

            // quitting saves, so the save is spoilt after the quit
            Player.Session.Quit();
            // Overwriting the key after Quit means the relaunch reads a save that cannot be
            // parsed; the game must fall back to new-game values (money 0, energy 30) instead of
            // failing.
            PlayerPrefs.SetString(Mgr_Save.Key, "{not json");
            Relaunch();
            Assert.Equal(0, gm.proxy.data.money);
            Assert.Equal(30, gm.proxy.data.energy);
            gm.mgr_save.DeleteSave();
            Assert.False(PlayerPrefs.HasKey(Mgr_Save.Key));
            CultureInfo.CurrentCulture = culture;
        }

        [Fact]
        public void ShopScreen()
        {
            Start();
            gm.proxy.ChangeMoney(57);
            gm.TestAddOrderCount(0, 1);
            var minute = Run("show text_minuteTime");
            Frames(30);
            var screen = Run("show");
            // Thirty frames are enough for the game clock to move the minute text, so the clock
            // advances while frames run.
            Assert.NotEqual(minute, Run("show text_minuteTime"));
            Assert.Contains($"text_minuteTime text=\"{gm.proxy.gameTime:mm}\"", screen);
            Assert.Contains("text_hourTime text=\"09\"", screen);
            Assert.Contains("text_level text=\"1\"", screen);
            Assert.Contains("text_money text=\"57\"", screen);
            Assert.Contains("text_energy text=\"30/30\"", screen);
            // One order out of the 3 needed for level 2 fills the exp slider to 1/3.
            Assert.Contains("sld_exp value=0.333", screen);
        }

        [Fact]
        public void Energy()
        {
            Start();
            Assert.True(gm.proxy.TryUseEnergy(5));
            gm.mgr_schedule.onlineTime = default;
            Online();
            gm.proxy.lastRecoverEnergyTime -= TimeSpan.FromMinutes(1);
            // Moving the last recovery a minute back and zeroing the time left makes one unit
            // recover at once: 25 + 1 = 26.
            gm.proxy.SetEnergyReciveLeftTime(TimeSpan.Zero);
            Until(() => gm.proxy.data.energy == 26);
            Frames(1);
            Assert.Contains("text_energy text=\"26/30\"", Run("show"));
            // Right after a recovery the next one is a minute away, shown as 0:59 once a frame has
            // passed.
            Assert.Contains("text_energyLeftTime text=\"0:59\"", Run("show"));

            // a malformed answer fails the request, and the recovery asks again (once the answers on their way have come)
            var settled = DateTime.Now.AddSeconds(0.5);
            Until(() => DateTime.Now > settled);
            // The address the game asks is a private static field of Mgr_Schedule, so reflection
            // swaps in the bad listener and later puts the real server back.
            var url = typeof(Mgr_Schedule).GetField("url", BindingFlags.NonPublic | BindingFlags.Static);
            var server = url.GetValue(null);
            var bad = new HttpListener();
            bad.Prefixes.Add($"http://127.0.0.1:{FreePort()}/");
            bad.Start();
            var answered = 0;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = bad.GetContext();
                        // Every request gets a body of "{}", which parses as JSON but holds no
                        // usable answer.
                        context.Response.OutputStream.Write("{}"u8);
                        context.Response.Close();
                        answered++;
                    }
                }
                catch (Exception)
                {
                    // closed
                }
            }) { IsBackground = true }.Start();
            url.SetValue(null, bad.Prefixes.Single() + "index.php/app/user/getNcdConf");
            gm.proxy.lastRecoverEnergyTime -= TimeSpan.FromMinutes(1);
            gm.proxy.SetEnergyReciveLeftTime(TimeSpan.Zero);
            // Waiting for at least one bad answer, then two more frames, lets the game see the
            // failure before the good address returns.
            Until(() => answered > 0);
            Frames(2);
            url.SetValue(null, server);
            // The recovery retries against the real server, so energy still reaches 26 + 1 = 27.
            Until(() => gm.proxy.data.energy == 27);
            bad.Close();

            Run("click btn_addEnergy", "click btn_video");
            // Watching the video through the add-energy screen adds 20 (27 to 47) and closes that
            // screen.
            Until(() => gm.proxy.data.energy == 47);
            Assert.DoesNotContain("Screen_AddEnergy", Run("show"));
        }

        [Fact]
        public void Tutorial()
        {
            Start();
            Frames(2);
            Run("click btn_next", "click btn_next", "click pfb_btn_add(Clone)#2");
            Frames(2);
            // Each finished tutorial step stores its key in customKeys, and the save keeps it, so
            // after the relaunch the tutorial goes on from the next step with no exception in the
            // log.
            Assert.Contains("新手引导_01", gm.proxy.data.customKeys);
            Relaunch();
            Frames(2);
            Assert.DoesNotContain("Exception", Log);
            Run("click pfb_btn_add(Clone)");
            Frames(2);
            Assert.Contains("新手引导_02", gm.proxy.data.customKeys);
            Relaunch();
            Frames(2);
            Run("click btn_productionMenu", "click " + FirstTea, "click btn_next");
            // Three steps done give exactly three keys.
            Assert.Equal(3, gm.proxy.data.customKeys.Count);
            Assert.Contains("新手引导_03", gm.proxy.data.customKeys);
            Assert.DoesNotContain("Exception", Log);

            // a step's target keeps the canvas it has of its own
            var target = new GameObject("target", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            var canvas = target.GetComponent<Canvas>();
            canvas.sortingOrder = 5;
            var lead = gm.mgr_ui.Pop<Screen_Lead>();
            lead.SetUp("看这里", target.transform);
            // SetUp lifts the target's own canvas above the guide with override sorting at 10001.
            Assert.Equal((true, 10001), (canvas.overrideSorting, canvas.sortingOrder));
            lead.InvokeOnNext();
            Frames(1);
            Assert.True(canvas && target.GetComponent<GraphicRaycaster>());
            // After the step goes on, the canvas and raycaster the target had stay in place, with
            // their earlier sorting (off, order 5) restored.
            Assert.Equal((false, 5), (canvas.overrideSorting, canvas.sortingOrder));
        }

        [Fact]
        public void RecruitStaff()
        {
            Start();
            Recruit();
            Frames(1);
            Assert.Equal(1, shop.spliters[0].data.level);
            Assert.Equal(1, shop.makers[0].data.level);
            Assert.DoesNotContain("pfb_btn_add", Run("show"));
            Assert.Contains("pfb_spliter(Clone)", Run("show tr_spliterLayer"));
            Assert.Contains("pfb_maker(Clone)", Run("show tr_makerLayer"));
            // the shop screen hidden and shown again keeps one of each
            gm.mgr_ui.RouteTo<Screen_MilkTeaShop>();
            Frames(1);
            var staffs = Screen_MilkTeaShop.instance.staffsCtrl;
            // After the shop screen is routed to again, each list still holds 4 entries and no
            // second spliter clone appears, so reshowing does not spawn staff twice.
            Assert.Equal((4, 4), (staffs.spliters.Count, staffs.makers.Count));
            Assert.DoesNotContain("pfb_spliter(Clone)#2", Run("show tr_spliterLayer"));
        }

        [Fact]
        public void CustomersAndOrders()
        {
            Start();
            Recruit();
            Run("click btn_next", "click btn_productionMenu", "click " + FirstTea, "click btn_close");
            var tea = shop.usingProductions.Single();
            Until(() => tea.data.orderCount == 1);
            // A served order pays the tea's price and uses up some of each of its ingredients,
            // which all started at 50.
            Assert.True(gm.proxy.data.money >= tea.price);
            Assert.All(tea.ingredients, i => Assert.True(i.data.count < 50));
            Assert.Equal(1, shop.totalOrderCount);
            // The level-up screen opens at the third order, when level 2 is reached, and shows a
            // spliter count of 2 for that level.
            Until(() => shop.level == 2);
            var screen = Run("show Screen_OnLevelUp(Clone)");
            Assert.Contains("text_cur_level text=\"2级\"", screen);
            Assert.Contains("text_cur_spliter text=\"2\"", screen);
        }

        [Fact]
        public void OrderHoursAndCustomerRate()
        {
            // Times at half past the hour, so each sample falls inside its hour and not on a
            // boundary.
            GameFrameInfo At(int hour) => new GameFrameInfo { curGameTime = new DateTime(1, 1, 1, hour, 30, 0) };
            Assert.False(At(7).isOrderTime);
            Assert.True(At(8).isOrderTime);
            // Orders are taken from 08:00 through 22:59; hours 7 and 23 give false.
            Assert.True(At(22).isOrderTime);
            Assert.False(At(23).isOrderTime);
            var rates = Enumerable.Range(0, 24).Select(h => At(h).customerRate).ToArray();
            // Customers come at 0 until 08:00, build up by 0.25 and 0.5, stay at 1 through the
            // day, double from 18:00 to 20:59, then fall back to 1, 0.5 and 0.25 before midnight.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 0.25f, 0.5f, 1, 1, 1, 1, 1, 1, 1, 1, 2, 2, 2, 1, 0.5f, 0.25f }, rates);
            var midnight = new GameFrameInfo { lastGameTime = new DateTime(1, 1, 31, 23, 59, 59), curGameTime = new DateTime(1, 2, 1, 0, 0, 1) };
            // Crossing from 23:59:59 on the 31st to 00:00:01 on the next day marks every unit, day
            // included, as changed.
            Assert.Equal((true, true, true, true), (midnight.isSecondChanged, midnight.isMinuteChanged, midnight.isHourChanged, midnight.isDayChanged));
        }

        [Fact]
        public void ShopLevelFromOrderCount()
        {
            Start();
            gm.TestAddOrderCount(0, 2);
            // Level 1 needs 3 orders, so 2 leave the shop at level 1 with 2 counted.
            Assert.Equal((1, 2L), (shop.level, shop.curOrderCount));
            gm.TestAddOrderCount(1, 1);
            // The third order reaches level 2 and the count toward the next level resets to 0.
            Assert.Equal((2, 0L), (shop.level, shop.curOrderCount));
            gm.TestAddOrderCount(0, 5 + 10 + 1);
            // 19 orders in all: 19 - 3 - 5 - 10 = 1, so level 4 with 1 counted; levels 2 and 3
            // need 5 and 10.
            Assert.Equal((4, 1L), (shop.level, shop.curOrderCount));
            gm.TestAddOrderCount(2, 100000);
            Assert.Equal(8, shop.level);
            // Past 150 orders for level 8 the level stops rising, and all the rest stays in
            // curOrderCount.
            Assert.Equal(100019 - 3 - 5 - 10 - 20 - 40 - 80 - 150, shop.curOrderCount);
        }

        [Fact]
        public void EnergyAndMoneySpending()
        {
            Start();
            Online();
            // Negative energy throws ArgumentOutOfRangeException and negative money throws
            // ArgumentException, while amounts beyond what is held just return false and change
            // nothing.
            Assert.Throws<ArgumentOutOfRangeException>(() => gm.proxy.TryUseEnergy(-1));
            Assert.Throws<ArgumentException>(() => gm.proxy.TryUseMoney(-1));
            Assert.False(gm.proxy.TryUseEnergy(31));
            Assert.False(gm.proxy.TryUseMoney(1));
            Assert.Equal((30, 0L), (gm.proxy.data.energy, gm.proxy.data.money));
            gm.proxy.ChangeMoney(5);
            Assert.True(gm.proxy.TryUseMoney(5));
            Assert.Equal(0, gm.proxy.data.money);
            gm.proxy.lastRecoverEnergyTime = default;
            Assert.True(gm.proxy.TryUseEnergy(30));
            // Spending down from full with no recovery running starts the recovery timer at one
            // minute.
            Until(() => gm.proxy.lastRecoverEnergyTime != default);
            Assert.Equal(TimeSpan.FromMinutes(1), gm.proxy.energyReciveLeftTime);
        }

        [Fact]
        public void StockCheck()
        {
            Start();
            var orders = Screen_MilkTeaShop.instance.ordersCtrl;
            var tea = shop.productions.First(p => p.level > 0);
            // Sets every ingredient of the tea to exactly 1, the least that still allows one cup.
            tea.ingredients.ForEach(i => i.ChangeCount(1 - i.data.count));
            Assert.True(orders.IsProductionCanMade(tea));
            tea.ingredients[1].ChangeCount(-1);
            Assert.False(orders.IsProductionCanMade(tea));
            tea.ingredients.ForEach(i => i.ChangeCount(2 - i.data.count));
            shop.data.orders.Add(new OrderData { id = 1, product_id = tea.setting.id, state = OrderState.Creating });
            // With 2 of each, one order being created still leaves enough for another cup; a
            // second one leaves none, so orders in the Creating state count against the stock.
            Assert.True(orders.IsProductionCanMade(tea));
            shop.data.orders.Add(new OrderData { id = 2, product_id = tea.setting.id, state = OrderState.Creating, seat = 1 });
            Assert.False(orders.IsProductionCanMade(tea));
        }
    }
}
