/*
 * Lists every ingredient from the asset table as a slot in tr_grid and masks those not used by any
 * production whose level is above 0. Clicking an unmasked slot hides this screen and passes the
 * ingredient to Screen_MatchGameStart.SetSwearIngredient as the prayer choice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
	/// <summary>
	/// 祈祷
	/// </summary>
	public sealed class Screen_MatchGameStartSwear : ScreenBase<Screen_MatchGameStartSwear>
	{
		List<GameFruitDrawSlot>	m_slots = new List<GameFruitDrawSlot>();
		public Transform tr_grid;
		public Button btn_confirm;
		public Button btn_close;
		public Button btn_close2;
		public GameFruitDrawSlot pfb_slot;

		GameFruitDrawSlot m_cur_slot;

		public override void OnInit()
		{
			btn_close.onClick.AddListener(Hide);
			btn_close2.onClick.AddListener(Hide);
		}
		public override void OnRelased()
		{
		}
		public override void OnShow()
		{
			// Slots from the previous showing are returned to the pool first, so each OnShow
			// rebuilds the grid from the current unlock state.
			foreach (var item in m_slots)
			{
				gm.mgr_pool.Despawn(item);
			}
			m_slots.Clear();

			m_cur_slot = null;
			var list = gm.mgr_asset.ingredient.list;

			foreach (var item in list)
			{
				var slot = gm.mgr_pool.Spawn(pfb_slot, tr_grid);
				slot.SetUp(item).ShowFrontInstance();
				if (gm.proxy.shop.productions.Where(pd => pd.level > 0).FirstOrDefault(pd => pd.ingredients.FirstOrDefault(ing => ing.setting.id == item.id) != null) != null)
				{
					slot.SetMasked(false)
						.SetOnClick(()=> {
							Hide();
							Screen_MatchGameStart.instance.SetSwearIngredient(item);
						});
				}
				else
				{
					slot.SetMasked(true).SetOnClick(null);
				}
				m_slots.Add(slot);
			}
		}
		public override void OnHide()
		{
		}
	}
}
