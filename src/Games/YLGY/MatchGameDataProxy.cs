/*
 * GamePadProxy pairs an integer grid position with an ingredient proxy. IngredientProxy wraps
 * saved ingredient data and resolves its setting from the asset id map when it is built.
 * MatchGameProxy resets the saved match state and counts matched ingredients by id.
 */
using System.Linq;

namespace EvlaLio.Games.YLGY
{
    [System.Serializable] public class GamePadProxy
    {
        public UnityEngine.Vector3Int pos;
        public IngredientProxy ingredient { get; set; }
    }

    public class IngredientProxy
    {
        public IngredientData data { get; set; }
        public IngredientSetting setting { get; set; }
        /// <summary>
        /// This is a settable delegate property, not an event, so whoever holds the proxy can
        /// replace it. ChangeCount invokes it after every count change.
        /// </summary>
        public System.Action evt_onCountChanged { get; set; }

        public IngredientProxy(IngredientData data)
        {
            this.data = data;
            setting = GameManager.instance.mgr_asset.ingredient.id_map[data.id];
        }

        public void ChangeCount(int delta)
        {
            data.count += delta;
            evt_onCountChanged?.Invoke();
        }

        public static UnityEngine.Sprite GetIcon(int id)
        {
            return GameManager.instance.mgr_asset.ingredient.id_map[id].Icon;
        }
    }


    public class MatchGameProxy
    {
        public MatchGameProxy(MatchGameData data)
        {
            this.data = data;
        }
        public MatchGameData data { get; set; }

        public void Clear()
        {
            data.isGaming = false;
            // Clear sets level to -1 and singlePad to null as well as emptying every list.
            data.level = -1;
            data.ingredientIds.Clear();
            data.matchs.Clear();
            data.layouts.Clear();
            data.mainSlotPads.Clear();
            data.backenSlotsPads.Clear();
            data.singlePad = null;
        }

        public void AddMatchedIngredient(int id)
        {
            // Counts per id in one entry each. Example: adding id 3 twice leaves a single entry
            // {id 3, count 2}.
            var find = data.matchs.FirstOrDefault(item => item.id == id);
            if (find != null)
            {
                find.count++;
                return;
            }

            data.matchs.Add(new IngredientData() { id = id, count = 1 });
        }
    }
}
