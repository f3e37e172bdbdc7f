/*
 * Singleton MonoBehaviour that owns the game's managers, boots them in Start and ticks them each
 * frame. Start initialises every manager and then either wraps loaded data and runs offline
 * catch-up, or builds fresh GameData with full energy and starting items. It then hooks the
 * level-up popup and opens either the login popup or the shop screen. Update ticks each manager
 * and calls Save every frame; OnDestroy calls SaveInstance.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
namespace EvlaLio.Games.YLGY
{
    public class GameManager : MonoBehaviour
    {
        public static int c_FruitCount = 28;
        public static int c_ProductCount = 21;
        public static int c_OrderCount = 9;
        public static int c_MaxStaffCount_Spliter = 4;
        public static int c_MaxStaffCount_Maker = 4;
        public static int c_MaxSpliterOrderCount = 3;
        public static int c_MaxMakerOrderCount = 3;

        public static int c_usingCount = 8; public static int c_PlayGameCastEnergy = 5;

        /// <summary>
        /// 防沉迷Key
        /// </summary>
        public static string c_antiAddictionKey = "防沉迷标记";
        #region  单例模式

        static GameManager _instance;
        public static GameManager instance
        {
            get
            {
                // The first read with nothing cached searches the scene and stores the result
                // through the setter below.
                if (_instance is null)
                {
                    instance = FindObjectOfType<GameManager>();
                }
                return _instance;
            }
            set
            {
                // A second, different GameManager is destroyed rather than replacing the one
                // already held.
                if (_instance && _instance != value)
                {
                    Destroy(value.gameObject);
                    return;

                }
                _instance = value;
            }
        }
        #endregion
        public MgrBase[] mgrs { get; set; }
        public Mgr_UI mgr_ui;
        public Mgr_AD mgr_ad;
        public Mgr_Audio mgr_audio;
        public Mgr_Save mgr_save;
        public Mgr_Pool mgr_pool;
        public Mgr_Schedule mgr_schedule;
        public Mgr_Asset mgr_asset;

        public GameData data;
        public GameDataProxy proxy;

        public Sprite GetRoleIcon(int type) => mgr_asset.roleIcons[type];

        async void Start()
        {
            // This array's order is the order of Init here and of per-frame Update; Update depends
            // on mgrs being filled in Start.
            mgrs = new MgrBase[] { mgr_ad, mgr_ui, mgr_audio, mgr_save, mgr_pool, mgr_schedule, mgr_asset };
            foreach (var item in mgrs)
            {
                item.Init();
            }
            // When LoadSaveData reports true, the data it leaves in place is wrapped and offline
            // time is processed; otherwise a new game is built.
            if (mgr_save.LoadSaveData())
            {
                proxy = new GameDataProxy(data);
                mgr_schedule.CalculateOffline();
            }
            else
            {
                data = new GameData();
                data.energy = GameDataProxy.maxEnergy;
                data.speedUpFill = 1f;
                // Default DateTime plus 9 h, written as a string in the invariant culture's format.
                data.gameTime = Convert.ToString(new DateTime() + TimeSpan.FromHours(9), CultureInfo.InvariantCulture);
                proxy = new GameDataProxy(data);
                // New game: every rarity-0 production gets 1 exp and every rarity-0 ingredient
                // gets 50 units as starting stock.
                proxy.shop.productions.Where(item => item.setting.RarityIndex == 0).ToList().ForEach((item) => item.AddExp(1));
                proxy.shop.ingredients.Where(item => item.setting.rarity == 0).ToList().ForEach((item) => item.ChangeCount(50));
                mgr_schedule.RestEnergyTime();
            }

            proxy.shop.evt_onLevelChanged += () =>
            {
                mgr_ui.Pop<Screen_OnLevelUp>();
            };
            // Only the key's presence matters: if absent, the login popup shows; if present, the
            // shop screen is opened.
            if(!PlayerPrefs.HasKey(c_antiAddictionKey)){
                mgr_ui.Pop<Screen_Login>();
            }
            else{
                mgr_ui.RouteTo<Screen_MilkTeaShop>();
            }
        }

        public void TestAddOrderCount(int pdIndex, int value)
        {
            proxy.shop.productions[pdIndex].AddOrderCount(value);
        }

        void Update()
        {
            foreach (var mgr in mgrs)
            {
                mgr.Update();
            }
            // Save is called every frame, while OnDestroy calls SaveInstance instead.
            mgr_save.Save();
        }

        private void OnDestroy()
        {
            mgr_save.SaveInstance();
        }
    }
}
