/*
 * Runs one round of a tile-matching game. A level prefab is instantiated and its pads are dealt
 * ingredient types in groups of three. Clicking a pad moves it into a slot row that holds up to
 * seven pads and is kept sorted by ingredient id. After each move, MatchAsync animates the pads,
 * removes the first run of three equal ingredients, records those ingredients on the proxy, and
 * then checks for a win or a loss. A single "front" position and the backup layouts hold pads that
 * are moved out of the slots. Each pad's onClick is reassigned as the pad moves, so that closure
 * decides which transfer a click performs. m_isBusy blocks clicks while a round is being set up or
 * a match is being resolved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{

    /// <summary>
    /// 游戏界面 01
    /// </summary>
    public sealed class Screen_MatchGame : ScreenBase<Screen_MatchGame>
    {
        /// <summary>
        /// Evaluates to null if gm or its proxy is null, yet callers read proxy.data directly, so
        /// this screen needs the game manager's proxy to exist.
        /// </summary>
        public MatchGameProxy proxy => gm?.proxy?.match;

        [Header("实例引用")]
        public Transform tr_root;
        public Transform tr_level;
        public Transform tr_grid_single;
        public RectTransform tr_grid_slot;
        public PadStackLayout layout_single_back;
        public List<PadStackLayout> layout_backs;

        [Header("按钮")]
        public UIButton btn_result;
        public UIButton btn_back;

        public GamingIngredientsDrawer drawer_ingredients;

        // 游戏进行数据
        private GameLevel m_level;
        private GamePad m_singlePad;

        /// <summary>
        /// Ingredient pool that SetUp_Level deals out cyclically.
        /// </summary>
        private List<IngredientProxy> m_types;

        /// <summary>
        /// Every pad still in play across the slots, the level, the single position and the backup
        /// layouts. SetUp_AllPads rebuilds it, and matches remove pads from it; GameStateCheck
        /// treats an empty list as a win.
        /// </summary>
        private List<GamePad> m_allPads = new();
        /// <summary>
        /// Re-sorted by ingredient id after every add, so that equal ingredients sit next to each
        /// other; TryGetMatchPads depends on that ordering.
        /// </summary>
        private List<GamePad> m_slotPads = new();

        /// <summary>
        /// True while StartGame or MatchAsync is running; every click handler returns early when it
        /// is set.
        /// </summary>
        private bool m_isBusy;

        public GameLevel Level => m_level;
        public List<GamePad> slotPads => m_slotPads;
        public List<GamePad> allPads => m_allPads;
        public GamePad singlePad => m_singlePad;
        public bool isBusy => m_isBusy;

        /// <summary>
        /// Invoked once for each resolved triple in MatchAsync, after the slot animation has been
        /// started.
        /// </summary>
        public System.Action evt_onMatch { get; set; }
        public override void OnInit()
        {
            btn_result.onClick = () => OpenResultPanel(true);
            btn_back.onClick = () => Hide();
            // 创建碎片图标
            drawer_ingredients.Init();
        }
        public override void OnRelased()
        {
        }
        /// <summary>
        /// If no round is active, the old level is cleared and the start screen opens after 0.5 s.
        /// If a round is active but no level object exists, the start screen opens through
        /// ContinueGame. If a level already exists, the screen only slides in.
        /// </summary>
        public override async void OnShow()
        {
            // 换资源加载完成强制关闭碎片
            drawer_ingredients.HideInstance();

            // 界面滑入
            tr_root.DOLocalMoveX(0, 0.5f).From((transform as RectTransform).rect.width);

            // 游戏开始则直接继续
            if (!proxy.data.isGaming)
            {
                Clear();
                // 延迟0.5秒开始游戏
                await Task.Delay(500);
                gm.mgr_ui.Pop<Screen_MatchGameStart>();
            }
            else
            {
                if (m_level == null)
                {
                    // 延迟0.5秒开始游戏
                    await Task.Delay(500);
                    ContinueGame();
                }
            }
        }
        public override void OnHide()
        {
        }


        public void ContinueGame()
        {
            gm.mgr_ui.Pop<Screen_MatchGameStart>();
        }

        /// <summary>
        /// Order matters here. Clear must run before SetUp_Level, because it destroys the existing
        /// m_level. SetUp_AllPads must run after SetUp_Level, because it reads the new level's
        /// pads.
        /// </summary>
        public void StartGame(int level, List<IngredientProxy> types)
        {
            m_isBusy = true;
            Clear();
            proxy.Clear();
            proxy.data.isGaming = true;
            proxy.data.level = level;
            // Only the ingredient ids are saved on the proxy data; the full proxies are kept in
            // m_types.
            proxy.data.ingredientIds = types.Select(item => item.setting.id).ToList();

            // 初始化关卡布局
            SetUp_Level(level, types);
            // 初始化列表
            SetUp_AllPads();
            // 展示食材详情
            SetUp_Diagram(types);


            // 刷新View
            m_allPads.ForEach(item => item.RefreshView());

            m_isBusy = false;
        }
        // 初始化关卡布局
        private void SetUp_Level(int level, List<IngredientProxy> types)
        {
            // Any out-of-range index, including a negative one, falls back to the last level. For
            // example, with 5 levels, a request for level 7 loads index 4.
            if (level < 0 || level >= gm.mgr_asset.levels.Count)
            {
                Debug.Log($"水果场景 等级错误:{level}");
                level = gm.mgr_asset.levels.Count - 1;
            }
            // 初始化关卡布局数据
            m_level = Instantiate(gm.mgr_asset.levels[level], tr_level);
            m_types = types;
            m_level.transform.localPosition = Vector3.zero;
            // With From(), the level tweens from local x 800 back to the zero position set just
            // above.
            m_level.transform.DOLocalMoveX(800, 1f).From();
            int countPad = m_level.GetPadsCount();
            // Only logs when the count is not a multiple of both 3 and 14 (that is, of 42); setup
            // continues regardless.
            if (!(countPad % 3 == 0 && countPad % 14 == 0))
            {
                Debug.LogError("预置牌组数量不为3和14的倍数");
            }
            // Integer division gives the number of triples. For example, 42 pads with 5 types
            // gives 14 triples: i % 5 gives types 0–3 three triples each (9 pads) and type 4 two
            // triples (6 pads).
            int countMatching = countPad / 3;
            var panelTypeList = new List<IngredientProxy>();
            for (int i = 0; i < countMatching; i++)
            {
                var item = m_types[i % m_types.Count];
                panelTypeList.Add(item);
                panelTypeList.Add(item);
                panelTypeList.Add(item);
            }

            foreach (var layout in m_level.layouts)
            {
                foreach (var pad in layout.pads)
                {
                    // Draws without replacement from the triple list, so each type lands on the
                    // level's pads in multiples of three.
                    int random = Random.Range(0, panelTypeList.Count);
                    pad.proxy.ingredient = panelTypeList[random];
                    panelTypeList.RemoveAt(random);
                    pad.RefreshView_Type(0);
                    // 点击添加回调
                    pad.onClick = () => Pad_LayoutToSlot(layout, pad);
                }
                // Called after every pad in the layout has its type and click handler.
                layout.SetUp();
            }
        }
        // 初始化所有图层的牌组引用
        private void SetUp_AllPads()
        {
            // 将所有牌放入同一个集合
            var lst = new List<GamePad>();
            // Right after Clear, the slots, the single position and the backups are empty, so at
            // that point this is effectively the level's pads.
            lst.AddRange(m_slotPads);
            lst.AddRange(m_level.GetPads());
            if (m_singlePad)
            {
                lst.Add(m_singlePad);
            }
            foreach (var backLayout in layout_backs)
            {
                lst.AddRange(backLayout.pads);
            }
            m_allPads = lst;
        }

        // 初始化食材显示面板
        private void SetUp_Diagram(List<IngredientProxy> types)
        {
            // 展示食材详情
            drawer_ingredients.SetUp(types.Select(item => item.setting).ToList());
        }

        // box -> 槽位 
        public void Pad_LayoutToSlot(PadLayoutBase layout, GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                Debug.Log("动画生效中,点击无效");
                return;
            }
            // 点击判断槽位是否满载
            if (!CanSlotsAddPad())
            {
                Debug.Log("槽位满了");
                gm.mgr_ui.ShowTip("槽位满了!", 1.5f);
                return;
            }

            // The pad is removed from the layout before clickability is recalculated, so pads that
            // were covered by it can become clickable.
            layout.pads.Remove(pad);

            // 刷新可点击状态
            foreach (var _layout in m_level.layouts)
            {
                _layout.CalculatePadClickable();
                _layout.RefreshView_Clickable(0.6f);
            }

            // The pad must be in the slot list before MatchAsync, which animates and scans
            // m_slotPads.
            SlotsAddPad(pad);
            MatchAsync();
        }
        // 清理当前关卡
        private void Clear()
        {
            // Slots, backups and the single pad are only destroyed when a level exists; without a
            // level they are left untouched.
            if (m_level != null)
            {
                Destroy(m_level.gameObject);
                foreach (var pad in m_slotPads)
                {
                    Destroy(pad.gameObject);
                }
                m_slotPads.Clear();
                foreach (var backLayout in layout_backs)
                {
                    foreach (var pad in backLayout.pads)
                    {
                        Destroy(pad.gameObject);
                    }
                    backLayout.pads.Clear();
                }
                foreach (var pad in layout_single_back.pads)
                {
                    Destroy(pad.gameObject);
                }
                layout_single_back.pads.Clear();
                if (m_singlePad != null)
                {
                    Destroy(m_singlePad.gameObject);
                }
                // Set to null explicitly, because Destroy does not clear the field.
                m_singlePad = null;
            }
        }
        // box -> 单挑
        private void Pad_SingleToSlot(GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                Debug.Log("动画生效中,点击无效");
                return;
            }
            // 点击判断槽位是否满载
            if (!CanSlotsAddPad())
            {
                Debug.Log("槽位满了");
                gm.mgr_ui.ShowTip("槽位满了!", 1.5f);
                return;
            }

            // 将单排取消
            m_singlePad = null;
            // The pad is not taken out of m_allPads here, so it still counts toward the win check.
            SlotsAddPad(pad);
            MatchAsync();
        }


        // 槽位是否可添加
        private bool CanSlotsAddPad()
        {
            // The slot row holds at most seven pads, which matches the seven positions
            // PlayPadsMoveAnim lays out.
            return m_slotPads.Count < 7;
        }
        // 后背 -> 槽位
        private void Pad_SingleBackToSlot(GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                Debug.Log("动画生效中,点击无效");
                return;
            }
            // 点击判断槽位是否满载
            if (!CanSlotsAddPad())
            {
                Debug.Log("槽位满了");
                gm.mgr_ui.ShowTip("槽位满了!", 1.5f);
                return;
            }

            layout_single_back.pads.Remove(pad);
            SlotsAddPad(pad);
            MatchAsync();
        }


        // 槽位 -> box
        private void Pad_SlotToLayout(PadLayoutBase layout, GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                Debug.Log("动画生效中,点击无效");
                return;
            }
            // 移除槽位
            m_slotPads.Remove(pad);
            // 添加至布局箱
            layout.pads.Add(pad);
            // 修改父物体
            pad.transform.SetParent(layout.transform);
            // A pad returned to a layout gets its layout click behaviour back.
            pad.onClick = () => Pad_LayoutToSlot(layout, pad);
            // 刷新布局箱显示
            layout.CalculatePadClickable();
            layout.RefreshView_Position();
            layout.RefreshView_Clickable(0.6f);
        }
        // 槽位 -> 后背
        private void Pad_SlotToBack(GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                Debug.Log("动画生效中,点击无效");
                return;
            }
            // 移除槽位
            m_slotPads.Remove(pad);
            // 添加至布局箱
            BackAddPad(pad);
            // The animation is started without being awaited, and m_isBusy is not set, so further
            // clicks are accepted while pads slide.
            PlayPadsMoveAnim();
        }
        // 添加至槽位 并按食材排序
        private void SlotsAddPad(GamePad pad)
        {
            m_slotPads.Add(pad);
            // OrderBy is a stable sort, so pads with the same id keep their insertion order. The
            // field is replaced with a new list rather than sorted in place.
            m_slotPads = m_slotPads.OrderBy(x => x.proxy.ingredient.setting.id).ToList();
            // 修改父物体
            pad.transform.SetParent(tr_grid_slot);
            // Clicking a slot pad sends it to the single position.
            pad.onClick = () => Pad_SlotToSingle(pad);
        }
        // 槽位 -> 单排
        private void Pad_SlotToSingle(GamePad pad)
        {
            // 点击判断游戏是否繁忙
            if (m_isBusy)
            {
                // Swaps the clicked slot pad with the current single pad. The previous single pad
                // goes back into the slots and triggers a match scan; if there was none, only the
                // positions are animated.
                Debug.Log("动画生效中,点击无效");
                return;
            }

            // 保存正牌引用
            var singlePad = m_singlePad;

            m_slotPads.Remove(pad);
            m_singlePad = pad;
            m_singlePad.onClick = () => Pad_SingleToSlot(pad);

            m_singlePad.transform.SetParent(tr_grid_single);

            // 如果单排有牌，则槽位执行添加
            if (singlePad != null)
            {
                SlotsAddPad(singlePad);
                MatchAsync();
                return;
            }
            PlayPadsMoveAnim();
        }
        // 让备选框添加牌
        private void BackAddPad(GamePad pad)
        {
            // 找到最轻的pad
            var layout = layout_backs.OrderBy(item => item.pads.Count).First();
            // 添加至布局箱
            layout.pads.Add(pad);
            // 修改父物体
            pad.transform.SetParent(layout.transform);
            // The closure captures the layout chosen above, which is the one with the fewest pads
            // at the time of adding, so the click removes the pad from that layout.
            pad.onClick = () =>
            {
                // 点击判断游戏是否繁忙
                if (m_isBusy)
                {
                    Debug.Log("动画生效中,点击无效");
                    return;
                }
                // 点击判断槽位是否满载
                if (!CanSlotsAddPad())
                {
                    Debug.Log("槽位满了");
                    gm.mgr_ui.ShowTip("槽位满了!", 1.5f);
                    return;
                }

                // 从备选框移除
                layout.pads.Remove(pad);
                SlotsAddPad(pad);
                MatchAsync();

                // 刷新备用牌可被点击状态
                RefreshLayoutBacksClickable();
            };
            // 刷新备用牌可被点击状态
            RefreshLayoutBacksClickable();
        }
        // 刷新备用牌可被点击状态
        private void RefreshLayoutBacksClickable()
        {
            // Recomputed for all backup layouts, because adding or removing a pad in one changes
            // which pads are exposed.
            foreach (var _layout in layout_backs)
            {
                _layout.CalculatePadClickable();
                _layout.RefreshView_Clickable(0.6f);
            }
        }


        // 检查游戏状态
        private void GameStateCheck()
        {
            // 卡槽满 且 正排不为空
            if (!CanSlotsAddPad() && m_singlePad != null)
            {
                // A loss needs both conditions: all seven slots are full and the single position
                // is occupied.
                GameFail();
            }
            // 所有牌已消除
            else if (allPads.Count == 0)
            {
                // Reached only when no loss applies and every pad has left m_allPads.
                GameSuccess();
            }
        }

        // 充斥动画
        private async Task PlayPadsMoveAnim(float duration = 0.2f)
        {
            // 所有卡槽牌
            for (int i = 0; i < m_slotPads.Count; i++)
            {
                var item = m_slotPads[i];
                // Centres seven slots around x = 0, 120 units apart. Index 0 goes to −360, index 3
                // to 0 and index 6 to 360.
                var vtargetPos = new Vector2((120 * (i - 3)), 0);
                (item.transform as RectTransform).DOAnchorPos(vtargetPos, duration);
            }
            // 所有备选牌
            foreach (var backs in layout_backs)
            {
                for (int i = 0; i < backs.pads.Count; i++)
                {
                    var item = backs.pads[i];
                    var vlocal = backs.GetPadLocalPos(item);
                    (item.transform as RectTransform).DOAnchorPos(vlocal, duration);
                }
            }

            // 正牌
            if (m_singlePad)
            {
                (m_singlePad.transform as RectTransform).DOAnchorPos(Vector2.zero, duration);
            }
            // 正牌备用
            for (int i = 0; i < layout_single_back.pads.Count; i++)
            {
                var item = layout_single_back.pads[i];
                var vtargetPos = layout_single_back.GetPadLocalPos(item);
                (item.transform as RectTransform).DOAnchorPos(vtargetPos, duration);
            }

            // Waits for the tween duration, so a caller that awaits this resumes after the pads
            // have arrived.
            await Task.Delay((int)(duration * 1000));
        }


        // 洗牌功能
        public void WashSlot()
        {
            // 获取当前所有牌位
            var arrPads = m_level.GetPads();
            // 获取数据
            var arrTypes = arrPads.Select(item => item.proxy.ingredient).ToList();
            // Reshuffles types only among the pads still on the level. The multiset of types is
            // kept, so the triple counts stay intact.
            foreach (var pad in arrPads)
            {
                int index = Random.Range(0, arrTypes.Count);
                var item = arrTypes[index];
                arrTypes.RemoveAt(index);
                pad.proxy.ingredient = item;
                pad.RefreshView_Type(0);
            }
        }
        // 出栈
        public void MoveOutSlot()
        {
            // Moves up to three of the first slot pads (the lowest ingredient ids after sorting)
            // to the backups. lst is copied first because Pad_SlotToBack removes pads from
            // m_slotPads.
            int maxCount = 3;
            var lst = new List<GamePad>();
            for (int i = 0; i < Mathf.Min(m_slotPads.Count, maxCount); i++)
            {
                lst.Add(m_slotPads[i]);
            }
            foreach (var item in lst)
            {
                Pad_SlotToBack(item);
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. m_isBusy covers the span from the first
        /// animation to the end of the state check.
        /// </summary>
        private async void MatchAsync()
        {
            m_isBusy = true;
            await PlayPadsMoveAnim();
            // 找到匹配的卡牌信息
            if (TryGetMatchPads(m_slotPads, out var matchPads, out var isThreeMatch))
            {
                // 隐藏匹配的卡牌
                foreach (var item in matchPads)
                {
                    // Matched pads are removed from both the slot list and the pad list before
                    // they disappear, which keeps the win check in step.
                    m_slotPads.Remove(item);
                    m_allPads.Remove(item);
                    item.MatchDisappear();

                    // 进度UI表现
                    proxy.AddMatchedIngredient(item.proxy.ingredient.setting.id);
                }

                // 如果正牌与匹配的卡牌相同 则将正牌移入备选框
                if (isThreeMatch && m_singlePad != null
                && m_singlePad.proxy.ingredient.setting.id == matchPads.First().proxy.ingredient.setting.id)
                {
                    // 单排牌移入备选框
                    var singlePad = m_singlePad;
                    // When the single pad has the matched ingredient, it is moved to a backup
                    // layout and also removed from m_allPads.
                    m_singlePad = null;
                    m_allPads.Remove(singlePad);

                    BackAddPad(singlePad);
                }
                // Starts re-packing the remaining pads without awaiting it; the state check below
                // runs straight away.
                PlayPadsMoveAnim();

                // 触发匹配成功的事件
                evt_onMatch?.Invoke();
                gm.mgr_audio.PlayShot(gm.mgr_audio.audio_padMatch);
            }
            // 卡牌状态检查 游戏是成功或失败检查
            GameStateCheck();
            // Cleared after the state check, so clicks resume even when the result panel has
            // opened.
            m_isBusy = false;
        }
        private void GameFail()
        {
            Debug.Log("游戏失败");

            // 显示结算界面
            OpenResultPanel(false);
        }
        private void GameSuccess()
        {
            Debug.Log("游戏成功");

            // 显示结算界面
            OpenResultPanel(false);
        }

        private void OpenResultPanel(bool isClosable)
        {
            gm.mgr_ui.Pop<Screen_MatchGameResult>().SetUpIsClosable(isClosable);
        }
        /// <summary>
        /// j is the length of the current run of adjacent pads with == ingredients. For
        /// [A,A,B,B,B], i=1 gives j=2, i=2 resets j to 1, i=3 gives 2, and i=4 gives 3, which
        /// returns the pads at indices 4, 3 and 2. Only the first triple is reported. A list of
        /// fewer than three pads returns false with an empty list.
        /// </summary>
        private static bool TryGetMatchPads(List<GamePad> slotPads, out List<GamePad> matchPads, out bool isThreeMatch)
        {
            isThreeMatch = false;
            matchPads = new List<GamePad>();
            int i = 1, j = 1;
            while (i < slotPads.Count)
            {
                j = slotPads[i - 1].proxy.ingredient == slotPads[i].proxy.ingredient ? j + 1 : 1;
                if (j == 3)
                {
                    matchPads.Add(slotPads[i]);
                    matchPads.Add(slotPads[i - 1]);
                    matchPads.Add(slotPads[i - 2]);
                    isThreeMatch = true;
                    return true;
                }
                i++;
            }
            return false;
        }



    }
}
