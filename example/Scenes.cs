/*
 * Builds in code the assets and scene objects that the game's scripts expect. RegisterAssets puts
 * placeholder sprites, clips, a material and prefabs under Resources paths, including one level
 * prefab for each row of the level table. The scene methods create the hierarchies for the game,
 * rank and touch demos. Objects carry the names of the script fields they are meant to fill,
 * because Wire walks every empty public field of the game's scripts and assigns the object with
 * the matching name, or an array of that object's children. Helpers such as Obj, UI, Btn, Txt,
 * Img, Off, List and Counter make named children and return them, so calls nest to form each tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataBase;
using HedgehogTeam.EasyTouch;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The scenes and assets the engine would load, made in code since engine scenes and art are not
/// written here: objects are named after the fields that hold them, and the art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Given to every EasyTouchDemo shape; because it is not white, Show prints it.
    /// </summary>
    private static readonly Color CubeBlue = new Color(0.23529412f, 0.56078434f, 0.7882353f);

    /// <summary>The placeholder art and prefabs, registered under the paths the scripts load.</summary>
    public static void RegisterAssets()
    {
        // The counts set how many indexed sprites each folder holds, numbered from 0 to count - 1:
        // 33 for the ball-skin folders and 19 for the gun-skin ones.
        Sprites("UI/CS_BallSkin", 33);
        Sprites("UI/CS_ULockBallSkin", 33);
        Sprites("UI/CS_GunSkin", 19);
        Sprites("UI/CS_ULockGunSkin", 19);
        Sprites("UI/CS_GunSkin_Wai", 19);
        Sprites("UI/CS_GunSkin_Nei", 19);
        Resources.Register("UI/coin", new Sprite("coin"));
        for (int i = 1; i <= 5; i++)
        {
            Resources.Register("UI/rotate" + i, new Sprite("rotate" + i));
        }
        // Registers 23 clips, Sounds/0 to Sounds/22.
        for (int i = 0; i <= 22; i++)
        {
            Resources.Register("Sounds/" + i, new AudioClip(i.ToString()));
        }
        Resources.Register("Material/ElasticityMaterial_Ball", new PhysicMaterial("ElasticityMaterial_Ball"));
        GameObject dot = new GameObject("guiji");
        dot.AddComponent<SpriteRenderer>();
        Resources.Register("Prefabs/guiji", dot);
        GameObject key = new GameObject("Key");
        key.AddComponent<SphereCollider>().isTrigger = true;
        key.AddComponent<CannonShot_YaoShiCol>();
        Resources.Register("Prefabs/Key", key);
        // For the same i, the gun prefabs are numbered 1 to 19, while the Skin1 prefabs use 0 to
        // 18.
        for (int i = 0; i < 19; i++)
        {
            GameObject gun = new GameObject("Gun" + (i + 1), typeof(Animator), typeof(CannonShot_GunGuiJiCol));
            Muzzle(gun.transform);
            Resources.Register("Prefabs/Guns/Gun" + (i + 1), gun);
            Resources.Register("Prefabs/GunSkin/Skin1/" + i, new GameObject("Skin" + i, typeof(CannonShot_GunSkinCol)));
        }
        // The level table is read during registration, so the table reader must work before any
        // scene exists. Row ID 5 becomes the prefab Prefabs/LV/Lv5.
        foreach (LevelConfigDefine row in Singleton<CannonShot_BinDataReader>.Instance.GetLevelConfigList())
        {
            Resources.Register("Prefabs/LV/Lv" + row.ID, Level(row));
        }
    }

    private static void Sprites(string folder, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Substring(3) drops the leading "UI/", so UI/CS_BallSkin index 4 is named
            // CS_BallSkin4.
            Resources.Register(folder + "/" + i, new Sprite(folder.Substring(3) + i));
        }
    }

    /// <summary>Child 0 of a cannon: the muzzle, aiming up.</summary>
    private static void Muzzle(Transform gun)
    {
        Transform muzzle = new GameObject("firePos").transform;
        // The muzzle is parented first, so the position one unit up and the -90 degree x rotation
        // are both relative to the gun.
        muzzle.SetParent(gun, false);
        muzzle.localPosition = new Vector3(0, 1, 0);
        muzzle.localRotation = Quaternion.Euler(-90, 0, 0);
    }

    private static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        // The parent is set before the position, so the given position is local to the parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    private static GameObject Trigger(string name, Transform parent, Vector3 position, string tag, params Type[] types)
    {
        GameObject go = Obj(name, parent, position, types);
        // Each trigger's tag is what sets the Tong, TongDi, Feng and Destroy triggers apart; Tp is
        // left Untagged.
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.tag = tag;
        return go;
    }

    /// <summary>A level: its cannons and buckets from the table row, and one of each prop.</summary>
    private static GameObject Level(LevelConfigDefine row)
    {
        Transform level = new GameObject("Lv" + row.ID).transform;
        // A gun is made only for entries with a positive bullet count, at x = -2 + 4i, and only
        // entry 1 rotates. With counts {3, 0}, only Gun0 exists, at x = -2.
        for (int i = 0; i < row.BulletCount.Count; i++)
        {
            if (row.BulletCount[i] > 0)
            {
                GameObject gun = Obj("Gun" + i, level, new Vector3(-2 + 4 * i, 2, 0), typeof(CannonShot_GunCol));
                gun.GetComponent<CannonShot_GunCol>().isGunRotate = i == 1;
                Obj("base", gun.transform, Vector3.zero);
            }
        }
        for (int i = 0; i < row.WinCount.Count; i++)
        {
            // Every WinCount entry gets a tong at x = 2 - 4i, so Tong0 is at 2 and Tong1 at -2.
            // Each tong has a TX child and a TongDi trigger one unit below.
            GameObject tong = Trigger("Tong" + i, level, new Vector3(2 - 4 * i, -6, 0), "Tong", typeof(CannonShot_TongCol), typeof(Animator));
            Obj("TX", tong.transform, Vector3.zero);
            Trigger("TongDi", tong.transform, new Vector3(0, -1, 0), "TongDi");
        }
        Trigger("Feng", level, new Vector3(0, 4, 0), "Feng", typeof(CannonShot_FengShanCol));
        GameObject exit = Obj("TpExit", level, new Vector3(4, -2, 0));
        exit.transform.localRotation = Quaternion.Euler(0, 0, 90);
        // The Tp trigger at x = -4 is linked to TpExit at x = 4, which is turned 90 degrees about
        // z.
        Trigger("Tp", level, new Vector3(-4, -2, 0), "Untagged", typeof(CannonShot_TpCol)).GetComponent<CannonShot_TpCol>().Tp_Exit = exit.transform;

        // TanChuang and its Collider child both carry the TanChuang tag, so the tag is found on
        // the object that holds the collider too.
        GameObject bed = Obj("TanChuang", level, new Vector3(0, -3, 0), typeof(CannonShot_BouncyBedCol), typeof(Animator));
        bed.tag = "TanChuang";
        bed.GetComponent<CannonShot_BouncyBedCol>().BouncyValue = 1.5f;
        Obj("Collider", bed.transform, Vector3.zero, typeof(BoxCollider)).tag = "TanChuang";
        Obj("Spring", bed.transform, Vector3.zero, typeof(Animator));
        Obj("yuan", bed.transform, Vector3.zero).SetActive(false);
        // The Slider is a 6 by 1 scrollbar whose Handle image is its targetGraphic, and its
        // DragObj is the TanChuang transform.
        GameObject slider = Obj("Slider", level, new Vector3(0, -8, 0), typeof(RectTransform), typeof(Scrollbar), typeof(CannonShot_DragObjCol));
        slider.GetComponent<RectTransform>().sizeDelta = new Vector2(6, 1);
        slider.GetComponent<Scrollbar>().targetGraphic = Obj("Handle", slider.transform, Vector3.zero, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        slider.GetComponent<CannonShot_DragObjCol>().DragObj = bed.transform;

        GameObject rotator = Obj("Rotator", level, new Vector3(3, 0, 0), typeof(Renderer));
        rotator.GetComponent<Renderer>().sharedMaterial = new Material("rotate3");
        GameObject hold = Obj("RotateBtn", level, new Vector3(3, -9, 0), typeof(RectTransform), typeof(Image), typeof(CannonShot_RotateObjCol));
        // The RotateBtn's RotateObj is the Rotator made just above.
        hold.GetComponent<CannonShot_RotateObjCol>().RotateObj = rotator.transform;
        Obj("SelfRotate", level, new Vector3(-3, 6, 0), typeof(CannonShot_SelfRotateCol));
        Obj("GoBackRotate", level, new Vector3(3, 6, 0), typeof(CannonShot_GoBackRotateCol)).GetComponent<CannonShot_GoBackRotateCol>().RotateTime = 1;
        Obj("GoBackMove", level, new Vector3(-4, 0, 0), typeof(CannonShot_GoBackTranformCol)).GetComponent<CannonShot_GoBackTranformCol>().V3 = new Vector3(2, 0, 0);
        GameObject center = Obj("RoAroundCenter", level, new Vector3(0, 7, 0));
        CannonShot_GoBackRoAroundCol around = Obj("RoAround", level, new Vector3(1, 7, 0), typeof(CannonShot_GoBackRoAroundCol)).GetComponent<CannonShot_GoBackRoAroundCol>();
        around.AroundPos = center.transform;
        around.GoBack_TimeJianGe = 1;

        // Line gets the muzzle as child 0 and the guiji prefab. This relies on RegisterAssets
        // registering Prefabs/guiji before it builds the levels, as it does.
        GameObject line = Obj("Line", level, new Vector3(0, 8, 0), typeof(CannonShot_LineCol));
        Muzzle(line.transform);
        line.GetComponent<CannonShot_LineCol>().firePos = line.transform.GetChild(0);
        line.GetComponent<CannonShot_LineCol>().TrajectoryPointPrefeb = Resources.Load<GameObject>("Prefabs/guiji");
        // The Destroy trigger sits at y = -10, below every other object in the level.
        Trigger("Destroy", level, new Vector3(0, -10, 0), "Destroy");
        return level.gameObject;
    }

    /// <summary>The first scene: the loader.</summary>
    public static void Loading()
    {
        new GameObject("GameLoder", typeof(CannonShot_GameLoder));
    }

    public static void GameScene()
    {
        Camera("Main Camera", 10).tag = "MainCamera";
        Camera("UICamera", 9.6f);
        GameObject game = new GameObject("GameCol", typeof(CannonShot_GameCol));
        // Guan is a child of GameCol and is handed to the script directly rather than through
        // Wire.
        game.GetComponent<CannonShot_GameCol>().Guan = Obj("Guan", game.transform, Vector3.zero).transform;

        SpawnPool balls = Pool("Ball");
        SpawnPool skins = Pool("BallSkin");
        // 33 kinds times 3 variants give 99 prefabs per pool, named Ball1.1 to Ball33.3. Only the
        // Ball pool's copies are tagged Ball and carry CannonShot_BallCol; the skin pool's copies
        // carry SkinPanelBulletCol.
        for (int b = 1; b <= 33; b++)
        {
            for (int k = 1; k <= 3; k++)
            {
                GameObject ball = new GameObject("Ball" + b + "." + k, typeof(SphereCollider), typeof(Rigidbody), typeof(CannonShot_BallCol));
                ball.tag = "Ball";
                balls.AddPrefab(ball);
                skins.AddPrefab(new GameObject("Ball" + b + "." + k, typeof(SphereCollider), typeof(Rigidbody), typeof(SkinPanelBulletCol)));
            }
        }
        SpawnPool effects = Pool("TX");
        effects.AddPrefab(new GameObject("star"));
        effects.AddPrefab(new GameObject("Yan", typeof(CannonShot_TXDesCol)));
        effects.AddPrefab(new GameObject("shui", typeof(CannonShot_TXDesCol)));
        Pool("GuiJi").AddPrefab(new GameObject("guiji1", typeof(Rigidbody2D), typeof(CannonShot_GuiJiCol)));
        // The UIPool coin is built with UI, so it has a RectTransform and an Image, and it has no
        // parent.
        Pool("UIPool").AddPrefab(UI(null, "coin", typeof(Image)));

        // The whole canvas tree is built before Wire runs, so every name Wire looks for already
        // exists.
        Transform canvas = UI(null, "Canvas").transform;
        Canvas(canvas);
        Wire(canvas);
    }

    private static GameObject Camera(string name, float size)
    {
        // Every camera sits at z = -10; size sets its orthographic size.
        GameObject go = new GameObject(name, typeof(Camera));
        go.transform.position = new Vector3(0, 0, -10);
        go.GetComponent<Camera>().orthographicSize = size;
        return go;
    }

    private static SpawnPool Pool(string name) => new GameObject(name, typeof(SpawnPool)).GetComponent<SpawnPool>();

    private static GameObject UI(Transform parent, string name, params Type[] types)
    {
        // RectTransform is put first in the component list, so every node made here has one.
        GameObject go = new GameObject(name, types.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent, false);
        return go;
    }

    private static GameObject Btn(Transform p, string name, params string[] children)
    {
        GameObject go = UI(p, name, typeof(Image), typeof(Button));
        foreach (string child in children)
        {
            UI(go.transform, child, typeof(Image));
        }
        return go;
    }

    private static GameObject Txt(Transform p, string name) => UI(p, name, typeof(Text));
    private static GameObject Img(Transform p, string name) => UI(p, name, typeof(Image));

    private static GameObject Off(GameObject go)
    {
        // Returns its argument, so a builder call can be wrapped to disable what it makes.
        go.SetActive(false);
        return go;
    }

    /// <summary>A node named after an array field, holding its elements.</summary>
    private static Transform List(Transform p, string name, int count, Func<Transform, int, GameObject> make)
    {
        // The list node carries the array field's name; Wire fills the array from its children in
        // creation order.
        Transform list = UI(p, name).transform;
        for (int i = 0; i < count; i++)
        {
            make(list, i);
        }
        return list;
    }

    private static void Canvas(Transform c)
    {
        // mainPanel is the only panel left active; every other panel is built through Off.
        Transform main = UI(c, "mainPanel", typeof(CannonShot_MainPanel)).transform;
        Txt(main, "coinCount");
        Txt(main, "currentLv");
        Btn(main, "startBtn");
        Btn(main, "signBtn");
        Btn(main, "skinBtn");
        Btn(main, "addCoinsBtn");
        Btn(main, "musicBtn", "icon");
        Btn(main, "vibrationBtn", "icon");
        List(main, "keyImg", 3, (l, i) => Off(Img(l, "key" + i)));

        Transform game = Off(UI(c, "gamePanel", typeof(CannonShot_GamePanel))).transform;
        Txt(game, "currentLv");
        Btn(game, "addBulletBtn");
        Btn(game, "reStartBtn");
        Btn(game, "btnJieSuan");
        Btn(game, "passLvBtn");
        // starImg sits inside a stars node, one level deeper than the panel's other lists; Named
        // still finds it by name.
        List(UI(game, "stars").transform, "starImg", 2, (l, i) => UI(l, "bar" + i, typeof(Image), typeof(Animator)));
        List(game, "keyImg", 3, (l, i) => Off(UI(l, "key" + i, typeof(Image), typeof(Animator))));
        // Counter children follow the given order, so tong entries hold count, need and done,
        // while gun entries hold only count.
        List(game, "tongCount", 2, (l, i) => Counter(l, "tong" + i, "count", "need", "done"));
        List(game, "gunCount", 2, (l, i) => Counter(l, "gun" + i, "count"));
        List(game, "leaderTip", 2, (l, i) => Off(Img(l, "tip" + (i + 1))));

        Transform pass = Off(UI(c, "passPanel", typeof(CannonShot_PassPanel))).transform;
        Txt(pass, "currentLv");
        Txt(pass, "jinduTxt");
        Img(Img(pass, "skinBgImg").transform, "skinImg");
        List(pass, "key", 3, (l, i) => Off(Img(l, "key" + i)));
        List(pass, "starImg", 3, (l, i) => Off(Img(l, "star" + i)));
        foreach (string button in new[] { "nextBtn", "unlockBtn", "reStartBtn", "giveUpBtn", "boxBtn", "getCoinBtn" })
        {
            Btn(pass, button);
        }
        Promotions(pass);
        Transform comment = Off(UI(pass, "commentPanel")).transform;
        Btn(comment, "commentBtn");
        Btn(comment, "closeBtn");
        Img(pass, "tip1");
        Off(Img(pass, "tip2"));
        UI(Off(UI(pass, "pifu")).transform, "skinPos");

        Transform fail = Off(UI(c, "failPanel", typeof(CannonShot_FailPanel))).transform;
        Btn(fail, "reTryBtn");
        Promotions(fail);
        Txt(fail, "currentLv");
        List(fail, "keyImg", 3, (l, i) => Off(Img(l, "key" + i)));

        Transform revive = Off(UI(c, "revivePanel", typeof(CannonShot_RevivePanel))).transform;
        Btn(revive, "reviveBtn");
        Btn(revive, "giveUpBtn");
        Img(revive, "imgQuan");
        Txt(revive, "JiShiTxt");

        Transform lucky = Off(UI(c, "luckyBoxPanel", typeof(CannonShot_LuckyBoxPanel))).transform;
        Img(lucky, "luckValueImg");
        Txt(lucky, "luckValueTxt");
        Txt(lucky, "value");
        Btn(lucky, "openBtn");
        Btn(lucky, "giveUpBtn");
        UI(lucky, "boxPos", typeof(Animator));
        Transform prize = Off(UI(lucky, "coinPrizeBg")).transform;
        Img(prize, "bg");
        Txt(prize, "title");
        Counter(prize, "prize", "icon", "x", "count");
        Btn(prize, "getPrizeBtn");
        Btn(prize, "getByAdBtn");

        Transform got = Off(UI(c, "getPrizePanel", typeof(CannonShot_GetPrizePanel))).transform;
        Img(got, "skinImg");
        Btn(got, "sureBtn");

        Transform box = Off(UI(c, "openBoxPanel", typeof(CannonShot_OpenBoxPanel))).transform;
        Txt(box, "coinCount");
        Img(box, "bulletSkinImg");
        // Nine chests, chest1 to chest9, each built by Chest.
        List(box, "boxBtn", 9, (l, i) => Chest(l, i));
        Btn(box, "getKeyBtn");
        Btn(box, "giveUpBtn");
        List(box, "keyImg", 3, (l, i) => Counter(l, "key" + i, "key"));

        Transform sign = Off(UI(c, "signPanel", typeof(CannonShot_SignPanel))).transform;
        // Seven entries, named day1 to day7.
        List(sign, "items", 7, (l, i) => Counter(l, "day" + (i + 1), "bg", "coins", "tick"));
        Txt(sign, "coinCountTxt");
        Txt(sign, "day7countTxt");
        Btn(sign, "closeBtn");
        Btn(sign, "signBtn", "lock");
        Btn(sign, "signByAdsBtn", "lock");
        Counter(sign, "imgDiamond", "amount");

        Transform skin = Off(UI(c, "skinPanel", typeof(CannonShot_SkinPanel))).transform;
        // 19 gun items get itemId 0 to 18.
        List(UI(skin, "gunView").transform, "gunList", 19, (l, i) => Item<CannonShot_GunItems>(l, "gun", i));
        Transform bulletView = UI(skin, "bulletView").transform;
        // The four pages hold 9, 9, 9 and 6 bullets, 33 in all. Item i of page p gets id p * 9 +
        // i, so page 3 holds ids 27 to 32.
        List(bulletView, "bulletList", 4, (l, page) =>
            List(l, "page" + page, page < 3 ? 9 : 6, (p, i) => Item<CannonShot_BulletItems>(p, "bullet", page * 9 + i)).gameObject);
        Txt(skin, "tipTxt");
        Btn(skin, "gunBtn", "mark");
        Btn(skin, "bulletBtn", "mark");
        Btn(skin, "getCoinBtn");
        Btn(skin, "closeBtn");
        Txt(skin, "coinCountTxt");
        UI(skin, "curretnChoose");
        Transform tips = UI(bulletView, "tips").transform;
        Transform price = UI(tips, "price").transform;
        Txt(price, "buyBulletCoin");
        Btn(price, "unlockBtn");
        Off(Txt(tips, "tip2"));
        Off(Txt(tips, "tip3"));
        // skinPos holds 19 inactive previews, Gun1 to Gun19, each with a muzzle as child 0.
        List(skin, "skinPos", 19, (l, i) =>
        {
            GameObject preview = Off(Obj("Gun" + (i + 1), l, Vector3.zero, typeof(Animator), typeof(SkinPanelGunCol)));
            Muzzle(preview.transform);
            return preview;
        });
        UI(skin, "tanChuang", typeof(Animator), typeof(SkinTanChuangCol), typeof(BoxCollider));
    }

    /// <summary>A node whose children are the named texts and images, in that order.</summary>
    private static GameObject Counter(Transform p, string name, params string[] children)
    {
        GameObject go = UI(p, name);
        foreach (string child in children)
        {
            // A child named count, need, coins or amount gets a Text; any other name gets an
            // Image.
            UI(go.transform, child, child == "count" || child == "need" || child == "coins" || child == "amount" ? typeof(Text) : typeof(Image));
        }
        return go;
    }

    private static void Promotions(Transform panel)
    {
        // Each promotion button also holds a VideoPlayer, whose url Show prints when it is set.
        Btn(panel, "promoBtn1").AddComponent<VideoPlayer>();
        Btn(panel, "promoBtn2").AddComponent<VideoPlayer>();
    }

    /// <summary>A key chest: 0 the prize shown, 1 the chest's button, 2 the effect, 3 the closed chest.</summary>
    private static GameObject Chest(Transform list, int i)
    {
        // Chests are numbered from 1. The children are made in the order prize, boxBtn, effects,
        // box, which gives the child indices listed above.
        Transform chest = UI(list, "chest" + (i + 1), typeof(CannonShot_BoxBtnItems)).transform;
        Transform prize = Off(UI(chest, "prize")).transform;
        Transform coins = UI(prize, "coinPrize").transform;
        Img(coins, "coinImg");
        Txt(coins, "getCoinCount");
        Img(prize, "skinImg");
        Btn(chest, "boxBtn");
        Off(UI(chest, "effects"));
        UI(chest, "box", typeof(Animator));
        return chest.gameObject;
    }

    private static GameObject Item<T>(Transform list, string kind, int id) where T : MonoBehaviour
    {
        GameObject item = UI(list, kind + id, typeof(Button), typeof(T));
        // itemId is set by reflection, by name. T needs a public itemId field that accepts an int;
        // otherwise GetField returns null or SetValue fails, and this line throws.
        typeof(T).GetField("itemId").SetValue(item.GetComponent<T>(), id);
        Img(item.transform, "skin");
        Img(item.transform, "lock");
        return item;
    }

    /// <summary>
    /// Sets every empty public field of the game's scripts under root to the object named after
    /// it: first among the script's own children, then anywhere in the scene. An array field takes
    /// the children of the node of its name.
    /// </summary>
    private static void Wire(Transform root)
    {
        // Two fields whose names differ from their nodes are redirected: keyBoxPanel to
        // openBoxPanel, and getSkinPanel to getPrizePanel.
        Dictionary<string, string> aliases = new Dictionary<string, string> { { "keyBoxPanel", "openBoxPanel" }, { "getSkinPanel", "getPrizePanel" } };
        // Scripts on inactive objects are included, and only types from this assembly or the
        // game's assembly are wired; engine components are left alone.
        foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true).Where(s => s.GetType().Assembly == typeof(Scenes).Assembly || s.GetType().Assembly == typeof(CannonShot_GameCol).Assembly))
        {
            foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // For an array, its element type decides. Only UnityEngine.Object types are wired,
                // and a field that already has a value, including an assigned array, is kept.
                Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || field.GetValue(script) != null)
                {
                    continue;
                }
                string name = aliases.TryGetValue(field.Name, out string alias) ? alias : field.Name;
                // The script's own subtree is searched first. After that, each root is tried in
                // order, either by its own name or by its descendants.
                Transform found = Named(script.transform, name) ?? Engine.Roots.Select(r => r.name == name ? r.transform : Named(r.transform, name)).FirstOrDefault(t => t != null);
                if (found == null)
                {
                    continue;
                }
                if (field.FieldType.IsArray)
                {
                    // The array length equals the node's child count; a child lacking the
                    // component leaves null in its slot.
                    Array items = Array.CreateInstance(type, found.childCount);
                    for (int i = 0; i < found.childCount; i++)
                    {
                        items.SetValue(As(found.GetChild(i), type), i);
                    }
                    field.SetValue(script, items);
                }
                else
                {
                    field.SetValue(script, As(found, type));
                }
            }
        }
    }

    /// <summary>
    /// A GameObject field takes the object itself; any other type takes that component, or null if
    /// it is absent.
    /// </summary>
    private static object As(Transform t, Type type) => type == typeof(GameObject) ? t.gameObject : (object)t.GetComponent(type);

    /// <summary>Breadth first, so a panel's own node comes before a deeper one of the same name.</summary>
    private static Transform Named(Transform root, string name)
    {
        // The queue starts with the root's children, so the root itself never matches; this is why
        // Wire checks each root's own name separately.
        Queue<Transform> queue = new Queue<Transform>(root.Cast<Transform>());
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            if (t.name == name)
            {
                return t;
            }
            foreach (Transform child in t)
            {
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>The endless grid in a scroll view, and the callback that writes each slot's data index.</summary>
    public static void RankDemo()
    {
        // A 600 by 400 view whose Content holds ten text slots in a two-column grid of 300 by 100
        // cells with 10 units of vertical spacing.
        GameObject view = UI(null, "ScrollView", typeof(ScrollRect));
        view.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
        Transform viewport = UI(view.transform, "Viewport").transform;
        GameObject content = UI(viewport, "Content", typeof(InfinityGridLayoutGroupRank));
        view.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
        GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
        grid.constraintCount = 2;
        grid.cellSize = new Vector2(300, 100);
        grid.spacing = new Vector2(0, 10);
        for (int i = 0; i < 10; i++)
        {
            UI(content.transform, "Slot" + i, typeof(Text));
        }
        InfinityGridLayoutGroupRank rank = content.GetComponent<InfinityGridLayoutGroupRank>();
        // minAmount is non-public, so it is set by reflection to match the ten slots made above.
        typeof(InfinityGridLayoutGroupRank).GetField("minAmount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rank, 10);
        // Each slot's text shows the index it is given, so a slot handed index 12 reads "12".
        rank.updateChildrenCallback = (index, slot) => slot.GetComponent<Text>().text = index.ToString();
    }

    /// <summary>Cubes on layers 8, 9 and 10 and the sample scripts that select them.</summary>
    public static void EasyTouchDemo()
    {
        Camera("Main Camera", 5).tag = "MainCamera";
        // cam2 sees only Layer9's holder and cam3 only Layer10's; the main camera sees Layer8's.
        Camera("cam2", 5).transform.position = new Vector3(20, 0, -10);
        Camera("cam3", 5).transform.position = new Vector3(40, 0, -10);
        for (int layer = 8; layer <= 10; layer++)
        {
            GameObject holder = new GameObject("Layer" + layer);
            // (layer - 8) * 20 places the holders at x = 0, 20 and 40, the same x as the main
            // camera, cam2 and cam3.
            holder.transform.position = new Vector3((layer - 8) * 20, 0, 0);
            Shape("Cube", holder.transform, layer);
            Shape("Sphere", holder.transform, layer);
        }
        new GameObject("CubeSelect", typeof(CubeSelect));
        new GameObject("MultiLayerUI", typeof(MultiLayerUI));
        new GameObject("Ball", typeof(HedgehogTeam.EasyTouch.Ball));
        // Only MultiCameraUI is wired here. Its empty fields are filled from its own children
        // first, then from the roots by name.
        Wire(new GameObject("MultiCameraUI", typeof(MultiCameraUI)).transform);
    }

    private static void Shape(string name, Transform parent, int layer)
    {
        GameObject shape = Obj(name, parent, Vector3.zero, typeof(BoxCollider), typeof(Renderer));
        // The layer is set on each shape, not on its holder.
        shape.layer = layer;
        shape.GetComponent<Renderer>().sharedMaterial = new Material("Default") { color = CubeBlue };
    }
}
