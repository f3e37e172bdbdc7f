/*
 * Hosts the shop screen and forwards init, show, hide and per-frame update to the UI, roles,
 * orders and staff controllers, in that order. OnUpdate is registered with the scheduler only
 * while the screen is shown. Each time game time enters hour 8, the event pop button is replaced.
 * On show it also runs a tutorial chain whose progress is stored as keys in the player data's
 * customKeys.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
	public sealed class Screen_MilkTeaShop : ScreenBase<Screen_MilkTeaShop>
	{
		public Btn_EventPop pfb_btn_eventPop;
		public Transform tr_eventPop;

		public Btn_EventPop cur_eventPop { set; get; }

		public ShopUICtrl uiCtrl;
		public RolesCtrl rolesCtrl;
		public OrdersCtrl ordersCtrl;
		public StaffsCtrl staffsCtrl;

		public MilkTeaShopProxy proxy => gm.proxy.shop;

		public override void OnInit()
		{
			uiCtrl.OnInit();
			rolesCtrl.OnInit();
			ordersCtrl.OnInit();
			staffsCtrl.OnInit();
		}
		public override void OnRelased()
		{
		}
		public override void OnShow()
		{
			uiCtrl.OnShow();
			rolesCtrl.OnShow();
			ordersCtrl.OnShow();
			staffsCtrl.OnShow();
			gm.mgr_schedule.RegisterUpdater(OnUpdate);
			CallLead();
		}
		public override void OnHide()
		{
			uiCtrl.OnHide();
			rolesCtrl.OnHide();
			ordersCtrl.OnHide();
			staffsCtrl.OnHide();
			gm.mgr_schedule.UnregisterUpdater(OnUpdate);
		}

		void OnUpdate(GameFrameInfo info)
		{
			uiCtrl.OnUpdate(info);
			rolesCtrl.OnUpdate(info);
			ordersCtrl.OnUpdate(info);
			staffsCtrl.OnUpdate(info);
			if (info.isHourChanged && info.curGameTime.Hour == 8)
			{
				ShowFruitCartEvent();
			}
		}

		void ShowFruitCartEvent()
		{
			// The previous button is despawned before a new one is spawned, so repeated hour-8
			// events do not stack buttons from this method.
			gm.mgr_pool.Despawn(cur_eventPop);
			cur_eventPop = gm.mgr_pool.Spawn(pfb_btn_eventPop, tr_eventPop);
			gm.mgr_audio.PlayShot(gm.mgr_audio.audio_FreeFruit);
			UnityEngine.Debug.Log("ShowFruitCartEvent");
		}

		async void CallLead()
		{
		
			// Yielding first lets the show finish before the first tutorial step pops Screen_Lead.
			await Task.Yield();
			// Each stage runs only if its key is missing and returns once it has started.
			// Finishing a stage adds its key and calls CallLead again, so stages 01, 02 and 03
			// play in order, one at a time.
			if (!gm.proxy.data.customKeys.Contains("新手引导_01"))
			{
				gm.mgr_ui.Pop<Screen_Lead>().SetUp("欢迎来到QQ咩咩奶茶店!",
					()=>
					{
						gm.mgr_ui.Pop<Screen_Lead>().SetUp("让我们先去招募2个员工吧",
							() =>
							{

								// OnNextClick links the highlighted button to the lead, so
								// pressing the real button moves the tutorial on.
								staffsCtrl.btn_addSpliter.OnNextClick(Screen_Lead.instance.InvokeOnNext);
								gm.mgr_ui.Pop<Screen_Lead>().SetUp("点击加号,添加一个切果员",
					staffsCtrl.btn_addSpliter.transform, () =>
					{
						gm.proxy.data.customKeys.Add("新手引导_01");
						CallLead();
					});
							});
					});
				return;
			}
			if (!gm.proxy.data.customKeys.Contains("新手引导_02"))
			{

				staffsCtrl.btn_addMaker.OnNextClick(() => Screen_Lead.instance.InvokeOnNext());
				gm.mgr_ui.Pop<Screen_Lead>().SetUp("现在点击加号,再添加一个制作员",
											staffsCtrl.btn_addMaker.transform, () =>
											{
												gm.proxy.data.customKeys.Add("新手引导_02");
												CallLead();
											});
				return;
			}
			if (!gm.proxy.data.customKeys.Contains("新手引导_03"))
			{
				uiCtrl.btn_productionMenu.OnNextClick(() => Screen_Lead.instance.InvokeOnNext());
				gm.mgr_ui.Pop<Screen_Lead>().SetUp("然后我们再选择要上架的奶茶",
					uiCtrl.btn_productionMenu.transform,
					() =>
					{
						var firstSlot = Screen_ProductionSelect.instance.slot_details.First();
						firstSlot.btn_click.OnNextClick(Screen_Lead.instance.InvokeOnNext);
						gm.mgr_ui.Pop<Screen_Lead>().SetUp("点击这里上架奶茶",firstSlot.transform, 
							() =>
							{
								gm.mgr_ui.Pop<Screen_Lead>().SetUp("现在上架全部8款奶茶,完成新手引导吧", () =>
								{
									// Stage 03's key is added only after the last message closes,
									// so leaving earlier replays that stage on the next show.
									gm.proxy.data.customKeys.Add("新手引导_03");
								});
							});
					});
				return;
			}
		}
	}
}
