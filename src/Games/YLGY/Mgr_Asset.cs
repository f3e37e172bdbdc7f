/*
 * Loads the game's configuration tables from JSON files under the streaming assets folder and
 * links their rows to the sprites held by this manager. Init first reads every table through
 * ReadSetting, which fills a SettingGroup's list and builds its id and name lookups. Only then
 * does it run the per-table passes, because the production pass looks up ingredients through
 * ingredient.name_map and rarity rows through productionRarity.list. Those passes match icons by
 * sprite name, parse pipe-separated number strings into lists and resolve each production's
 * ingredients and rarity. File text is fetched with a UnityWebRequest that Init waits on
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public sealed class Mgr_Asset : MgrBase
    {
        /// <summary>
        /// Holds one table in three forms: the list in file order, plus lookups by id and by name
        /// that keep the first row when a key repeats.
        /// </summary>
        public class SettingGroup<T> where T : SettingBase
        {
            public List<T> list;
            public Dictionary<int, T> id_map;
            public Dictionary<string, T> name_map;

            /// <summary>
            /// Passes each item with its list index; a null list (left by a failed parse) or an
            /// empty one simply yields no calls.
            /// </summary>
            public void ForeachItem(Action<T, int> act)
            {
                if (list == null || list.Count == 0)
                    return;
                for (var index = 0; index < list.Count; index++)
                {
                    act.Invoke(list[index], index);
                }
            }
        }

        #region 字段 + 属性

        /// <summary>
        /// Each group is filled from the JSON file of the same name in Init; staffInfo_spliter and
        /// staffInfo_maker share a row type but come from separate files.
        /// </summary>
        public SettingGroup<IngredientSetting> ingredient;
        public SettingGroup<ProductionSetting> production;
        public SettingGroup<ShopLevelSetting> shopLevel;
        public SettingGroup<ShopLocationSetting> shopLocation;
        public SettingGroup<ProductionRaritySetting> productionRarity;
        public SettingGroup<StaffLevelSpliterSetting> staffLevel_spliter;
        public SettingGroup<StaffLevelMakerSetting> staffLevel_maker;
        public SettingGroup<StaffInfoSetting> staffInfo_spliter;
        public SettingGroup<StaffInfoSetting> staffInfo_maker;
        /// <summary>
        /// fruitIcons, fruitIcons_outline and teaIcons are searched by sprite name, while
        /// locationIcons is indexed by shop location position, so its order must follow the
        /// shopLocation file.
        /// </summary>
        public List<Sprite> fruitIcons;
        public List<Sprite> fruitIcons_outline;
        public List<Sprite> teaIcons;
        public List<Sprite> locationIcons;
        public List<Sprite> roleIcons;
        public List<GameLevel> levels;
        public Sprite spr_money;
        public Sprite spr_staffOrder;
        public Sprite spr_staffWaiter;
        public Sprite spr_satffSpliter;
        public Sprite spr_staffMaker;

        #endregion

        #region 消息函数 + 方法

        public override void Init()
        {
            // All tables are read before any pass below, so every name and id map already exists
            // when the passes cross-reference tables.
            ReadSetting("ingredient", out ingredient);
            ReadSetting("productionRarity", out productionRarity);
            ReadSetting("production", out production);
            ReadSetting("shopLevel", out shopLevel);
            ReadSetting("shopLocation", out shopLocation);

            ReadSetting("staffLevel_spliter", out staffLevel_spliter);
            ReadSetting("staffLevel_maker", out staffLevel_maker);
            ReadSetting("staffInfo_spliter", out staffInfo_spliter);
            ReadSetting("staffInfo_maker", out staffInfo_maker);

            ingredient.ForeachItem((item, index) =>
            {
                // The sprite name must equal iconPath exactly; with no match FirstOrDefault leaves
                // the icon null, which is logged for the main icon but not for the outline.
                item.Icon = fruitIcons.FirstOrDefault(spr => String.Equals(item.iconPath, spr.name));
                item.Icon_outline =
                    fruitIcons_outline.FirstOrDefault(spr => String.Equals(item.iconPath, spr.name));
                if (item.Icon == null)
                {
                    Debug.LogError($"未读取到名字为[{item.iconPath}]的原料图片");
                }
            });
            productionRarity.ForeachItem((item, index) => {
                // Each source field is a '|'-separated integer string, e.g. "10|20|30" becomes
                // [10, 20, 30]; int.Parse throws on an empty or non-numeric segment, which aborts
                // Init.
                item.Prices = (item.price.Split('|').Select((s) => int.Parse(s))).ToList();
                item.LevelUpCasts = (item.levelUpCast.Split('|').Select((s) => int.Parse(s))).ToList();
                item.AchieveRequests = (item.achieveRequest.Split('|').Select((s) => int.Parse(s))).ToList();
                item.AchieveRewards = (item.achieveReward.Split('|').Select((s) => int.Parse(s))).ToList();
            });
            production.ForeachItem((item, index) =>
            {
                item.Icon = null;
                // The lazy lookbehind/lookahead pattern takes the text inside each pair of square
                // brackets, so "[A][B]" yields "A" and "B"; each is resolved through
                // ingredient.name_map and an unknown name throws.
                item.IngredientSettings = (from Match match in new Regex("(?<=\\[).+?(?=\\])").Matches(item.ingredients)
                                           select ingredient.name_map.TryGetValue(match.ToString(), out var setting)
                    ? setting
                    : throw new Exception("字典中未找到对应的值:" + match)).ToList();
                // Sorting by negated rarity puts the rarest ingredient first, so rarities 0, 2 and
                // 1 give RarityIndex 2; First throws if the ingredients string had no bracketed
                // names.
                item.RarityIndex = item.IngredientSettings.ToList().OrderBy(st => -st.rarity).First().rarity;
                // The rarity row is picked by list position, not by id, so the productionRarity
                // file must be ordered by rarity value starting at zero.
                item.Rarity = productionRarity.list[item.RarityIndex];
                // Tea sprites are named with a fixed prefix followed by the production name.
                item.Icon = teaIcons.FirstOrDefault(spr => spr.name == ("奶茶_" + item.name));
                if (item.Icon == null)
                {
                    Debug.LogError($"未读取到[{item.name}]的奶茶图片");
                }
            });
            // Throws if locationIcons has fewer sprites than there are shop locations.
            shopLocation.ForeachItem((item, index) => { item.Icon = locationIcons[index]; });
        }

        private static void ReadSetting<T>(string name, out SettingGroup<T> setting) where T : SettingBase
        {
            setting = new SettingGroup<T>();
            // The maps are built from the list just read, so they always mirror its contents.
            ReadJson(name, out setting.list);
            ListToMap(setting.list, item => item.id, out setting.id_map);
            ListToMap(setting.list, item => item.name, out setting.name_map);
        }

        private static void ReadJson<T>(string name, out List<T> list)
            where T : SettingBase
        {
            // Every table lives at streamingAssets/res/json/<name>.json.
            var path = Application.streamingAssetsPath + "/res/json/" + name + ".json";
            Debug.Log("读取json中 路径:" + path);
            var json = ReadAllText(path);
            Debug.Log("读取成功 json:" + json);
            try
            {
                // A JSON body of null gives an empty list; a parse error is logged and leaves the
                // list null.
                list = JsonConvert.DeserializeObject<List<T>>(json) ?? new List<T>();
                Debug.Log($"反序列化成功:{name} count:{list.Count}");
            }
            catch (Exception e)
            {
                Debug.Log("反序列化失败:" + name + " json:" + json);
                Debug.LogException(e);
                list = null;
            }
        }

        private static void ListToMap<TKey, TValue>(List<TValue> list, Func<TValue, TKey> keyGetter,
            out Dictionary<TKey, TValue> map) where TValue : SettingBase
        {
            // A repeated key keeps the earlier item and logs the later one, so lookups never see
            // duplicates.
            map = new Dictionary<TKey, TValue>();
            foreach (var item in list)
            {
                var key = keyGetter(item);
                if (!map.ContainsKey(key))
                    map.Add(key, item);
                else
                    Debug.LogError($"字典中不能添加相同的key:{key}");
            }
        }

        private static string ReadAllText(string path)
        {
            // UnityWebRequest also reads local file paths; the empty loop waits until the request
            // finishes, making this call synchronous.
            UnityWebRequest request = UnityWebRequest.Get(path);
            request.SendWebRequest();
            while (!request.isDone)
            {
            }

            // A failed request is only logged and the handler's text is still returned to the
            // caller.
            if (!String.IsNullOrEmpty(request.error))
            {
                Debug.LogError(request.error);
                Debug.LogError("读取路径失败:" + path);
            }

            return request.downloadHandler.text;
        }

        #endregion
    }
}
