/*
 * Runs the card deal that comes before a match game. OnShow either deals a new set or replays the
 * kept one, and RefreshTypes redraws the set through TakeRandom. ShowAnim flips the slots, and
 * StartGame spends energy and passes the dealt list to Screen_MatchGame. The deal in m_types and
 * the refresh counter are kept while the screen is hidden and are cleared only when a game starts.
 * The prayer ingredient comes from Screen_MatchGameStartSwear via SetSwearIngredient and gives
 * TakeRandom a chance to include it.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
	/// <summary>
	/// 开始翻牌
	/// </summary>
	public sealed class Screen_MatchGameStart : ScreenBase<Screen_MatchGameStart>
	{
		public List<GameFruitDrawSlot> slots;
		public Transform tr_main;

		/// <summary>
		/// 刷新免费
		/// </summary>
		public UIButton btn_refresh_free;
		/// <summary>
		/// 刷新
		/// </summary>
		public UIButton btn_refresh;
		public UIButton btn_start;
		public UIButton btn_back;
		public UIButton btn_addEnregy;
		public GameFruitDrawSlot slot_swear;

		public Text text_energy;

		List<IngredientProxy> m_types;
		CancellationTokenSource m_cts;
		IngredientSetting m_cur_swearIngredient;
		/// <summary>
		/// Deals made since the last StartGame, counting the automatic one from OnShow;
		/// RefreshTypes uses it to charge energy and ShowAnim uses it to choose which refresh
		/// button is visible.
		/// </summary>
		int m_refreshCount;
		public IngredientSetting cur_swear_ingredient => m_cur_swearIngredient;

		public override void OnInit()
		{
			btn_refresh_free.onClick = RefreshTypes;
			btn_refresh.onClick = RefreshTypes;
			btn_start.onClick = StartGame;
			btn_back.onClick = Back;
			btn_addEnregy.onClick = () => gm.mgr_ui.Pop<Screen_AddEnergy>();
			slot_swear.SetOnClick(() => gm.mgr_ui.Pop<Screen_MatchGameStartSwear>());
		}
		public override void OnRelased()
		{
		}
		public override void OnShow()
		{
			slot_swear.SetUp(null).ShowFrontInstance();

			tr_main.DOScale(Vector3.one, 0.5f).From(Vector3.zero);
			SetSwearIngredient(cur_swear_ingredient);

			// A deal kept from an earlier visit is only re-animated, so reopening the screen
			// neither reshuffles nor costs energy.
			if (m_types == null)
			{
				RefreshTypes();
			}
			else
			{
				ShowAnim();
			}

			// Subscribed here and removed in OnHide, so the energy text only updates while the
			// screen is shown.
			gm.proxy.evt_onEnergyChanged += RefreshView_EnergyChanged;

			RefreshView_EnergyChanged();
		}
		public override void OnHide()
		{
			gm.proxy.evt_onEnergyChanged -= RefreshView_EnergyChanged;
		}

		void RefreshView_EnergyChanged()
		{
			text_energy.text = gm.proxy.data.energy.ToString()+"/"+GameDataProxy.maxEnergy;
		}

		void Back()
		{
			Hide();
			Screen_MatchGame.instance.Hide();
		}

		void RefreshTypes()
		{
			// Trace: OnShow deals at count 0 (free, count becomes 1), then the free button deals
			// at count 1 (free, count becomes 2). From count 2 on, each refresh needs 1 energy and
			// stops here with a tip if there is not enough.
			if (m_refreshCount > 1)
			{
				if (!gm.proxy.TryUseEnergy(1))
				{
					gm.mgr_ui.ShowTip("体力不足",1.5f);
					return;
				}
				gm.mgr_ui.ShowEnergyTip("-1", btn_refresh.transform, 0.8f);
			}

			// Ids are sorted ascending and each is mapped to the first shop ingredient whose
			// setting id matches, so slot order follows id, not draw order.
			m_types = TakeRandom(14, m_cur_swearIngredient).OrderBy(item=>item).Select(index => gm.proxy.shop.ingredients.First(item => item.setting.id == index)).ToList();
			m_refreshCount++;
			ShowAnim();
		}
		async void ShowAnim()
		{
			// Cancelling the previous run stops a flip sequence that is still waiting on its
			// delays when a refresh arrives quickly. The cancelled Task.Delay throws
			// OperationCanceledException, which is caught below.
			m_cts?.Cancel();
			m_cts = new CancellationTokenSource();
			var token = m_cts.Token;
			try
			{
				// The free button shows for the first two deals and the paid button after that,
				// matching the energy check in RefreshTypes.
				btn_refresh_free.gameObject.SetActive(m_refreshCount <= 1);
				btn_refresh.gameObject.SetActive(m_refreshCount > 1);
				for (int i = 0; i < slots.Count; i++)
				{
					slots[i].SetUp(m_types[i].setting).ShowBackGroundInstance();
				}
				gm.mgr_audio.PlayShot(gm.mgr_audio.audio_flipCard);
				for (int i = 0; i < slots.Count; i++)
				{
					slots[i].ShowFront();
					await Task.Delay(50, token);
				}
			}
			catch (OperationCanceledException)
			{
				Debug.Log("打断翻牌");
			}
		}
		void StartGame()
		{
			if (!gm.proxy.TryUseEnergy(GameManager.c_PlayGameCastEnergy))
			{
				gm.mgr_ui.ShowTip("体力不足",1.5f);
				return;
			}
			gm.mgr_ui.ShowEnergyTip($"-{GameManager.c_PlayGameCastEnergy}", btn_start.transform, 0.8f);

			Hide();
			// fruitLevel is lowered by one before it is passed as the level, e.g. fruitLevel 3
			// becomes 2.
			int level = gm.proxy.shop.curLevelSetting.fruitLevel-1;
			Screen_MatchGame.instance.StartGame(level,m_types);
			// Clearing the deal and the counter makes the next OnShow deal a fresh, free set; the
			// prayer ingredient is kept.
			m_types = null;
			m_refreshCount = 0;
		}
		public void SetSwearIngredient(IngredientSetting ingredient)
		{
			m_cur_swearIngredient = ingredient;
			slot_swear.SetUp(ingredient).ShowFrontInstance();
		}

		/// <summary>
		/// Draws count distinct ingredient ids, without replacement, from the ingredients of
		/// productions whose level is above 0. Having fewer candidates than count throws, and
		/// having exactly count returns all of them in the order they were gathered, with no
		/// randomness.
		/// </summary>
		public static List<int> TakeRandom(int count= 14, IngredientSetting swear = null)
		{
			List<IngredientSetting> settings = new List<IngredientSetting>();
			gm.proxy.shop.productions.Where(item=>item.level>0)
				.ToList().ForEach(pd => {
					foreach (var ing in pd.setting.IngredientSettings)
					{
						if (!settings.Contains(ing))
						{
							settings.Add(ing);
						}
					}
				});
			if (settings.Count < count)
			{
				throw new ArgumentOutOfRangeException(
					$"list 内item数量{settings?.Count} <{count}");
			}
			else if (settings.Count == count)
			{
				return settings.Select(item=>item.id).ToList();
			}
			var ret = new List<int>(count);

			var allList = new List<IngredientSetting>(settings);
			var swearTested = false;
			// Each pick rebuilds the rarity buckets from what is left, so the weights change as
			// buckets empty; rarities other than 0, 1 and 2 are never drawn.
			for (int i = 0; i < count; i++)
			{
				var sameRarityList = new List<IngredientSetting>[]
				{
					allList.Where(item=>item.rarity == 0).ToList(),	// 普通
					allList.Where(item=>item.rarity == 1).ToList(),	// 稀有
					allList.Where(item=>item.rarity == 2).ToList(),	// 传说
				};
				// With all buckets filled, a pick is common 80/100, rare 15/100 and legendary
				// 5/100; an empty bucket gets weight 0, so with no legendary left, common becomes
				// 80/95.
				var weights = new List<int>
				{
					sameRarityList[0].Count > 0 ? 80 : 0,
					sameRarityList[1].Count > 0 ? 15 : 0,
					sameRarityList[2].Count > 0 ? 5 : 0,
				};
				int index = GameUtil.RandomByWeight(weights);
				var usableList = sameRarityList[index];
				// 祈祷一下 ↓
				if (swear != null && !swearTested && index == swear.rarity && usableList.Contains(swear) && UnityEngine.Random.Range(0, 2) == 0)
				{
					// The prayer ingredient gets a coin flip only when its rarity bucket is drawn
					// and it is still unpicked. A lost flip falls through to a normal pick, which
					// may still draw it, and after a win it is not tried again.
					ret.Add(swear.id);
					allList.Remove(swear);
					swearTested = true;
					Debug.Log("祈祷成功:" + swear.name);
					continue;
				}
				var setting = usableList[UnityEngine.Random.Range(0, usableList.Count)];
				ret.Add(setting.id);
				allList.Remove(setting);
			}
			return ret;
		}
	}
}
