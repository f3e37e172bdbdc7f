// Stands in for the Unity editor's scene and prefabs: builds by reflection the objects the game's serialized fields expect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EvlaLio;
using EvlaLio.Games.YLGY;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    static class Scene
    {
        // The lists the code indexes or shows, by "DeclaringType.field", and their counts; every other list stays empty.
        static readonly Dictionary<string, int> ListCounts = new Dictionary<string, int>
        {
            ["ShopUICtrl.storageSlots"] = GameManager.c_FruitCount,
            ["ShopUICtrl.spr_boards"] = 4,
            ["RolesCtrl.spawnPoints"] = 5,
            ["RolesCtrl.seats"] = GameManager.c_OrderCount,
            ["StaffsCtrl.station_spliters"] = GameManager.c_MaxStaffCount_Spliter,
            ["StaffsCtrl.station_makers"] = GameManager.c_MaxStaffCount_Maker,
            ["StaffPanel.spliterSlots"] = GameManager.c_MaxStaffCount_Spliter,
            ["StaffPanel.makersSlots"] = GameManager.c_MaxStaffCount_Maker,
            ["ProductionDrawSlot.ingredients"] = 3,
            ["ProductionDrawSlot.go_stars"] = 5,
            ["ProductionDrawSlot.go_raritys"] = 3,
            ["GameFruitDrawSlot.sprs"] = 3,
            ["Screen_ProductionDetail.slot_ingredients"] = 3,
            ["Screen_ProductionLottery.result_ingDrawers"] = 3,
            ["Screen_ProductionLottery.slot_drawers"] = 3,
            ["Screen_ProductionLottery.spr_handlerAnims"] = 1,
            ["LotterySlot.slots"] = 3,
            ["Screen_MatchGameStart.slots"] = 14,
            ["Screen_FruitCart.slots"] = 3,
            ["Screen_MatchGame.layout_backs"] = 3,
        };

        // Widgets that a job shows the prefab has none of, by the path of field names from the prefab's type.
        static readonly HashSet<string> LeftOut = new HashSet<string>
        {
            "Screen_MatchGameStart/slot_swear/text_name",
            "Screen_ProductionHandbook/pfb_slot/text_price",
        };

        // The buttons whose red tip the code sets (UIButton.isRedTip); every other UIButton has no go_redTip.
        static readonly HashSet<string> RedTipButtons = new HashSet<string>
        {
            "Screen_MilkTeaShop/uiCtrl/btn_achive",
            "Screen_MilkTeaShop/uiCtrl/btn_productionLottery",
            "Screen_MilkTeaShop/uiCtrl/btn_productionMenu",
            "Screen_MilkTeaShop/uiCtrl/btn_productionHandbook",
        };

        // Components that a field's object carries besides the field's own type ("DeclaringType.field").
        static readonly Dictionary<string, Type> Extras = new Dictionary<string, Type>
        {
            ["GamePad.img_icon"] = typeof(ImageScaler),
            ["FruitBowl.img_icon"] = typeof(Image),
        };

        const int RoleIconCount = 32;
        const int PadsPerSet = 42;
        const int GridColumns = 6;
        const int GridRows = 5;

        static readonly Assembly Game = typeof(GameManager).Assembly;
        static readonly HashSet<Type> s_wiring = new HashSet<Type>();
        static Transform s_prefabs;

        /// <summary>Builds the camera, the inactive prefab root, the UI roots and the GameManager.</summary>
        public static GameManager Build(out Transform screenRoot, out Transform popRoot)
        {
            new GameObject("Main Camera", typeof(Camera));
            var prefabs = new GameObject("[Prefabs]");
            prefabs.SetActive(false);
            s_prefabs = prefabs.transform;
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            screenRoot = Child("tr_screen", canvas.transform);
            popRoot = Child("tr_pop", canvas.transform);

            var ui = new Mgr_UI();
            typeof(Mgr_UI).GetField("tr_screen", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, screenRoot);
            typeof(Mgr_UI).GetField("tr_pop", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, popRoot);
            foreach (var type in Game.GetTypes().Where(t => !t.IsAbstract && typeof(ScreenBase).IsAssignableFrom(t)))
                ui.registers.Add((ScreenBase)Make(type, type.Name, s_prefabs, type.Name, null));
            // The match screen's tool buttons, which the prefab wires to WashSlot and MoveOutSlot in Unity's inspector.
            var match = ui.registers.OfType<Screen_MatchGame>().First().transform;
            Child(nameof(Screen_MatchGame.WashSlot), match).gameObject.AddComponent<InspectorCall>().method = nameof(Screen_MatchGame.WashSlot);
            Child(nameof(Screen_MatchGame.MoveOutSlot), match).gameObject.AddComponent<InspectorCall>().method = nameof(Screen_MatchGame.MoveOutSlot);

            var gm = new GameObject("GameManager").AddComponent<GameManager>();
            gm.mgr_ui = ui;
            gm.mgr_asset = Assets();
            Wire(gm, gm.transform, nameof(GameManager));
            return gm;
        }

        // Mgr_Asset's sprite lists, named as it looks them up, and the match levels, from the game's settings.
        static Mgr_Asset Assets()
        {
            var dir = Path.Combine(Application.streamingAssetsPath, "res", "json");
            List<T> Read<T>(string name) => JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(Path.Combine(dir, name + ".json")));
            var ingredients = Read<IngredientSetting>("ingredient");
            return new Mgr_Asset
            {
                fruitIcons = ingredients.Select(item => NewSprite(item.iconPath)).ToList(),
                fruitIcons_outline = ingredients.Select(item => NewSprite(item.iconPath)).ToList(),
                teaIcons = Read<ProductionSetting>("production").Select(item => NewSprite("奶茶_" + item.name)).ToList(),
                locationIcons = Read<ShopLocationSetting>("shopLocation").Select(item => NewSprite(item.name)).ToList(),
                roleIcons = Enumerable.Range(0, RoleIconCount).Select(index => NewSprite("role_" + index)).ToList(),
                levels = Read<ShopLevelSetting>("shopLevel").Select(item => item.fruitLevel).Distinct().OrderBy(item => item).Select(Level).ToList(),
            };
        }

        // A match level: 42 pads per fruit level on layered grids, each layer offset by half a cell (one grid unit)
        // from the one below, so that an upper pad covers the four lower pads around it.
        static GameLevel Level(int fruitLevel)
        {
            var level = (GameLevel)Make(typeof(GameLevel), "level_" + fruitLevel, s_prefabs, nameof(GameLevel), null);
            var layout = (PadGridLayout)Make(typeof(PadGridLayout), "layout", level.transform, nameof(PadGridLayout), null);
            level.layouts.Add(layout);
            var positions = new List<Vector3Int>();
            for (int z = 0; positions.Count < PadsPerSet * fruitLevel; z++)
            {
                int offset = z % 2;
                for (int y = 0; y < GridRows - offset; y++)
                    for (int x = 0; x < GridColumns - offset; x++)
                        positions.Add(new Vector3Int(2 * x + offset, 2 * y + offset, z));
            }
            foreach (var pos in positions.Take(PadsPerSet * fruitLevel))
            {
                var pad = (GamePad)Make(typeof(GamePad), $"pad_{pos.x}_{pos.y}_{pos.z}", layout.transform, nameof(GamePad), null);
                pad.proxy.pos = pos;
                layout.pads.Add(pad);
            }
            return level;
        }

        // A value for a field of the given type: a placeholder asset, or a child object (a prefab of its own for pfb_*).
        static object Make(Type type, string name, Transform owner, string path, Type extra)
        {
            if (type == typeof(Sprite)) return NewSprite(name);
            if (type == typeof(AudioClip)) return NewClip(name);
            if (type == typeof(GameObject)) return Child(name, owner).gameObject;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || s_wiring.Contains(type)) return null;
            var transform = Child(name, name.StartsWith("pfb_") ? s_prefabs : owner);
            var component = transform.gameObject.AddComponent(type);
            if (extra != null) transform.gameObject.AddComponent(extra);
            if (type.Assembly == Game) Wire(component, transform, path);
            return component;
        }

        // Fills the unset serialized fields of a game object or [Serializable] instance.
        static void Wire(object target, Transform owner, string path)
        {
            var type = target.GetType();
            s_wiring.Add(type);
            foreach (var field in SerializedFields(type))
            {
                var fieldPath = path + "/" + field.Name;
                var slot = field.DeclaringType.Name + "." + field.Name;
                if (LeftOut.Contains(fieldPath) || slot == "UIButton.go_redTip" && !RedTipButtons.Contains(path)) continue;
                Extras.TryGetValue(slot, out var extra);
                var fieldType = field.FieldType;
                var value = field.GetValue(target);
                var element = fieldType.IsArray ? fieldType.GetElementType()
                    : fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? fieldType.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    if (value is IList { Count: > 0 }) continue;
                    ListCounts.TryGetValue(slot, out var count);
                    var list = fieldType.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(fieldType);
                    for (int i = 0; i < count; i++)
                    {
                        var item = Make(element, field.Name + "_" + i, owner, fieldPath + "_" + i, extra);
                        if (fieldType.IsArray) list[i] = item;
                        else list.Add(item);
                    }
                    field.SetValue(target, list);
                }
                else if (typeof(Object).IsAssignableFrom(fieldType))
                {
                    if (value as Object == null) field.SetValue(target, Make(fieldType, field.Name, owner, fieldPath, extra));
                }
                else if (fieldType.IsClass && !fieldType.IsAbstract && fieldType.Assembly == Game
                         && fieldType.IsDefined(typeof(SerializableAttribute), false) && !s_wiring.Contains(fieldType))
                {
                    value ??= Activator.CreateInstance(fieldType, true);
                    field.SetValue(target, value);
                    Wire(value, owner, fieldPath);
                }
            }
            s_wiring.Remove(type);
        }

        // The fields Unity serializes (public or [SerializeField]; not static, readonly or [NonSerialized]), base class first.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t.Assembly == Game; t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false));
        }

        static Transform Child(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go.transform;
        }

        static Sprite NewSprite(string name)
        {
            var sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static AudioClip NewClip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
    }

    // Stands in for a persistent onClick call set in Unity's inspector: the button calls a public method of the match screen.
    [RequireComponent(typeof(Button))]
    public class InspectorCall : MonoBehaviour
    {
        public string method;

        void Awake() => GetComponent<Button>().onClick.AddListener(() => typeof(Screen_MatchGame).GetMethod(method).Invoke(Screen_MatchGame.instance, null));
    }
}
