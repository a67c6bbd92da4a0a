// The host's part of Unity's scene and prefab files (none are written here): builders that make each scene's objects
// with the project's components, setting only what a blank placeholder can't give.
using System.Collections.Generic;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes and prefabs in code. Register builds the prefabs (tile row, game pool,
/// music list items, popups, quest banner) and registers one builder per scene name for EngineHost
/// to call on load. Each scene builder ensures the Shared root exists; Shared makes it once and
/// marks it DontDestroyOnLoad. Each builder makes its own root inactive, adds and wires components,
/// then activates it. BuildPrefabs fills the prefab fields before any builder reads them, and
/// Shared sets topMenu, which Lobby shows and Game hides. Small helpers create, parent, size and
/// skin objects.
/// </summary>
public static class Scenes
{
    // Screen layout: world origin at the bottom centre of a 720 x 1280 canvas; tile rows are 285 high.
    const float Width = 720f, Height = 1280f, RowHeight = 285f;

    /// <summary>
    /// Prefabs made by BuildPrefabs and read by the scene builders, plus the Shared root and its
    /// top menu, which only Shared sets.
    /// </summary>
    static GameObject shared, topMenu, gamePool, tileRow, itemMusic, itemMusicNew, itemMusicLike;

    public static void Register()
    {
        // Clearing shared makes the next scene load build the shared managers anew instead of
        // keeping an earlier root.
        shared = null;
        // Prefabs are built before any scene can load, since the builders read tileRow, gamePool
        // and the item prefabs.
        BuildPrefabs();
        EngineHost.RegisterScene("FirstLoad", FirstLoad);
        EngineHost.RegisterScene("Lobby", Lobby);
        EngineHost.RegisterScene("Game", Game);
        EngineHost.RegisterScene("TestTool", TestTool);
    }

    static void FirstLoad()
    {
        GameObject root = Root("SceneFirstLoad");
        root.AddComponent<SceneFirstLoad>();
        Label(root.transform, "Title", "APP_NAME", 0, Height / 2);
        root.SetActive(true);
        // Shared is built after the first-load root is active; Lobby, Game and TestTool call it
        // before building their own root.
        Shared();

        // The consent popup keeps itself across loads; it shows its view when CheckGDPR asks for it.
        GameObject go = Root("GDPR");
        var gdpr = go.AddComponent<Dorteria.GDPR.PopupDorteriaGDPR>();
        Transform view = gdpr.ObjView.transform;
        // The texts, the accept toggle and both OK buttons are moved under the view object, so
        // showing or hiding the view shows or hides them together.
        foreach (Component c in new Component[] { gdpr.TextDesc1, gdpr.TextDesc2, gdpr.TextOutLinkPP, gdpr.ToggleAccept, gdpr.ObjButtonOKEnabled.transform, gdpr.ObjButtonOKDisabled.transform })
            c.transform.SetParent(view, false);
        // Wire finds this name with GetMethod, so it must match a public method on the popup
        // exactly as written.
        gdpr.ToggleAccept.gameObject.AddComponent<Wire>().Method = "OnToggleValueChagned";
        go.SetActive(true);
    }

    static void Lobby()
    {
        Shared();
        GameObject root = Root("SceneLobby");
        // The lobby UI is the uiLobby object that SceneLobby holds; everything below is built onto
        // it.
        UILobby lobby = root.AddComponent<SceneLobby>().uiLobby;
        Size(lobby.transform, Width, Height);
        // One ToggleGroup at y 1100 holds both tabs, so turning one on turns the other off.
        var group = Add<ToggleGroup>(lobby.transform, "TabMenu", 0, 1100);
        lobby.ToggleTabMenu = new Toggle[2];
        lobby.ObjListMenus = new GameObject[2];
        string[] keys = { "LOBBY_TAB_MUSIC", "LOBBY_TAB_LIKE" };
        for (int i = 0; i < 2; i++)
        {
            // Tabs sit at x = i * 360 - 180, that is -180 and 180.
            var tab = Add<Toggle>(group.transform, i == 0 ? "TabMusic" : "TabLike", i * 360 - 180, 0);
            Label(tab.transform, "Label", keys[i]);
            tab.isOn = i == 0;
            tab.group = group;
            tab.gameObject.AddComponent<Wire>().Method = "OnPressToggleTabMenu";
            lobby.ToggleTabMenu[i] = tab;

            // Index i ties the tab, the list with tabMenu (TabMenu)i, and their slots in
            // ToggleTabMenu and ObjListMenus together; list 0 starts shown and list 1 hidden.
            var list = Add<UIListMusic>(lobby.transform, i == 0 ? "ListMusic" : "ListLike", 0, 1000);
            list.tabMenu = (UILobby.TabMenu)i;
            // Use destroys each placeholder's object and returns the shared prefab, so both lists
            // instantiate the same three item prefabs.
            list.prefabItemListMusic = Use(list.prefabItemListMusic, itemMusic);
            list.prefabItemListMusicNew = Use(list.prefabItemListMusicNew, itemMusicNew);
            list.prefabItemListMusicLike = Use(list.prefabItemListMusicLike, itemMusicLike);
            list.gameObject.SetActive(i == 0);
            lobby.ObjListMenus[i] = list.gameObject;
        }
        foreach (GameObject button in new[] { lobby.ObjCrossPromotionIcon, lobby.objBuyVIPPackageButton, lobby.objBuyAdFreeButton, lobby.objBuyPeriodEventPackChristmas })
            Img(button, button.name);
        // The event's dressing: a decoration shown only in its window, and the background's Christmas sprite.
        Img(Go("DecoChristmas", lobby.transform, 0, 1040), "deco_xmas").AddComponent<UIActivateByPeriodEvent>().periodEvent = PeriodEvent.Christmas;
        GameObject bg = Img(Go("BG", lobby.transform, 0, Height / 2), "bg_lobby");
        // As first sibling, the background comes before the other lobby children.
        bg.transform.SetAsFirstSibling();
        bg.AddComponent<UIReplaceSpriteByPeriodEvent>().replaceSprites = new[] { Sp("bg_lobby_xmas") };
        // The title logo, drawn per language: the scene holds a Korean and a Japanese sprite for it.
        Img(Go("Logo", lobby.transform, 0, 1160), "logo").AddComponent<LocalizingImageSelector>();

        // The promotion banner: shown with the cached image once the promotion data says so.
        var banner = Add<FFCrossPromotionImage>(lobby.transform, "CrossPromotionBanner", 0, 60);
        banner.Source = FFXPMSource.Banner;
        // The banner switches its own object on and off and draws into a RawImage added to that
        // same object.
        banner.ActiveOrDeactiveGameObject = Use(banner.ActiveOrDeactiveGameObject, banner.gameObject);
        banner.TargetImage = Use(banner.TargetImage, banner.gameObject.AddComponent<RawImage>());

        // The top menu lives under Shared and outlasts loads, so each scene sets its visibility:
        // shown here, hidden in Game.
        topMenu.SetActive(true);
        root.SetActive(true);
    }

    static void Game()
    {
        Shared();
        topMenu.SetActive(false);
        GameObject root = Root("SceneGame");
        var scene = root.AddComponent<SceneGame>();
        // The placeholder pool prefab is replaced by the one BuildPrefabs made, which holds the
        // TilePool and ObjectPool.
        scene.PrefabGamePool = Use(scene.PrefabGamePool, gamePool);
        GameObject canvas = Go("Canvas", root.transform);
        Size(canvas.transform, Width, Height);

        var gm = Go("GameManager", canvas.transform).AddComponent<GameManager>();
        // The CanvasScaler is added to the canvas object and replaces the placeholder.
        gm.canvasScaler = Use(gm.canvasScaler, canvas.AddComponent<CanvasScaler>());
        gm.tileRowPrefab = Use(gm.tileRowPrefab, tileRow.GetComponent<TileRow>());
        // Sprites counts from 1, so this gives bg_tier_1 to bg_tier_3, and the Christmas set
        // bg_xmas_tier_1 to bg_xmas_tier_3.
        gm.arraySpriteBG = Sprites("bg_tier_", 3).ToArray();
        gm.arraySpriteBGEventChristmas = Sprites("bg_xmas_tier_", 3).ToArray();
        // The bottom bar: a missed row is brought back to it, and the resume row starts there.
        gm.ImgBG.sprite = Sp("bg_game");
        // The bottom bar and the start button are centred on the first row, at y = 285 / 2 =
        // 142.5.
        gm.ImgBG.transform.localPosition = new Vector3(0, RowHeight / 2);
        gm.PosStartButton.localPosition = new Vector3(0, RowHeight / 2);
        gm.ImgTierChageEffectBG.gameObject.SetActive(false);
        gm.UITier.transform.localPosition = new Vector3(0, 1180);
        for (int i = 0; i < 3; i++)
        {
            // Stars and crowns share three slots under the tier display at x = -60, 0 and 60, one
            // star and one crown per slot.
            Place(gm.ObjTierStar[i].transform, gm.UITier.transform, i * 60 - 60, 0);
            Place(gm.ObjTierCrown[i].transform, gm.UITier.transform, i * 60 - 60, 0);
            Img(gm.ObjTierStar[i], "icon_star_on");
            Img(gm.ObjTierCrown[i], "icon_crown_on");
        }
        gm.textScore.transform.localPosition = new Vector3(0, 1180);
        gm.textDesc.transform.localPosition = new Vector3(0, 1180);
        gm.UIJewel.transform.localPosition = new Vector3(0, 1100);
        // The jewel display gets a child Text named textJewel.
        Add<Text>(gm.UIJewel.transform, "textJewel");
        gm.EffDecreaseJewel = Use(gm.EffDecreaseJewel, Effect("EffDecreaseJewel"));
        gm.EffStarOn = Use(gm.EffStarOn, Effect("EffStarOn"));
        gm.EffCrownOn = Use(gm.EffCrownOn, Effect("EffCrownOn"));
        // The cancel button sits at the top left, at (-300, 1220) on the 1280-high canvas.
        Img(gm.objButtonStartCancel, "btn_cancel").transform.localPosition = new Vector3(-300, 1220);
        gm.tileGameTextures.whiteSprites = Sprites("tile_white_", 2).ToArray();
        gm.tileGameTextures.bonusTileSprites = Sprites("tile_bonus_", 2).ToArray();
        root.SetActive(true);
    }

    static void TestTool()
    {
        Shared();
        GameObject root = Root("SceneTestTool");
        var tool = root.AddComponent<SceneTestTool>();
        tool.PrefabGamePool = Use(tool.PrefabGamePool, gamePool);
        // The GameManager SongParser reads, not running a game (disabled, so it never starts one).
        Add<GameManager>(root.transform, "GameManager").enabled = false;
        var parser = Go("SongParser", root.transform).AddComponent<SongParser>();
        parser.isTestTool = true;
        parser.inputField.transform.localPosition = new Vector3(0, 700);
        // Each edit of the input field calls OnValueChanged on the first component at or above the
        // field that has it, here the parser.
        parser.inputField.gameObject.AddComponent<Wire>().Method = "OnValueChanged";
        parser.feedback.transform.localPosition = new Vector3(0, 600);
        root.SetActive(true);
    }

    // The managers and UI the whole game shares, made once and kept across loads.
    static void Shared()
    {
        // shared is tested by its Unity bool, so a null root is built anew and an existing one is
        // reused.
        if (shared)
            return;
        shared = Root("Shared");
        // Marked before its children are added, so the whole Shared tree survives scene loads.
        UnityEngine.Object.DontDestroyOnLoad(shared);
        GameObject m = Go("Managers", shared.transform);
        m.AddComponent<LocalizingStringManager>();
        var songs = m.AddComponent<SongData>();
        var files = new List<TextAsset>();
        // One song file per SongSheet row, loaded as "Songs/song" + Index (Index 12 loads
        // Songs/song12), in the sheet's order.
        foreach (SongSheetData d in Resources.Load<SongSheet>("SongSheet").dataArray)
            files.Add(Resources.Load<TextAsset>("Songs/song" + d.Index));
        // listMusicFile is non-public, so it is set by reflection; if the field were renamed,
        // GetField would return null and this line would throw.
        typeof(SongData).GetField("listMusicFile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(songs, files);
        var tiles = m.AddComponent<TileData>();
        // Each TileSheet row gets a lobby, a single and a long sprite, numbered from 1.
        int tileCount = Resources.Load<TileSheet>("TileSheet").dataArray.Length;
        tiles.listLobbyTileSprite = Sprites("tile_lobby_", tileCount);
        tiles.listSingleTileSprite = Sprites("tile_single_", tileCount);
        tiles.listLongTileSprite = Sprites("tile_long_", tileCount);
        m.AddComponent<PlayerDataManager>();
        m.AddComponent<AppEventManager>();
        var quest = m.AddComponent<QuestManager>();
        var ui = m.AddComponent<UIManager>();
        ui.PrefabGetJewelEffect = Use(ui.PrefabGetJewelEffect, Effect("GetJewelEffect"));
        m.AddComponent<FacebookManager>();
        m.AddComponent<GameServerLogManager>();
        m.AddComponent<LocalNotificationManager>();
        m.AddComponent<AdNetworkManager>();
        // The one EventSystem these builders create; GamePlayer refuses touch, set and call
        // commands while EventSystem.current is null.
        Add<EventSystem>(shared.transform, "EventSystem");

        GameObject canvas = Go("UI", shared.transform);
        Size(canvas.transform, Width, Height);
        // The top menu sits at y 1220 and stays hidden until Lobby shows it.
        topMenu = Go("TopMenu", canvas.transform, 0, 1220);
        topMenu.SetActive(false);
        var menu = topMenu.AddComponent<UITopMenu>();
        menu.toggleSound.gameObject.AddComponent<Wire>().Method = "OnPressButtonSoundOnOff";
        menu.jewelUpdate.gameObject.AddComponent<Text>();
        menu.objJewelTimeBonus.AddComponent<UIFreeJewelByTime>();
        menu.effDecreaseJewel.SetActive(false);
        // The quest alarm badge sits at (30, 30) on a daily-quest button made in the top menu.
        Place(quest.objDailyQuestClearAlarm.transform, Img(Go("ButtonDailyQuest", topMenu.transform), "btn_daily_quest").transform, 30, 30);
        Img(quest.objDailyQuestClearAlarm, "icon_alarm");
        Img(menu.objGoogleRank, "btn_rank");
        Img(menu.objVIPMail, "btn_vip_mail");
        menu.ImageJewelPlusForShop.sprite = Sp("btn_jewel_plus");
        // The loading modal is centred at (0, 640) and hidden; Place returns the transform, so it
        // can be deactivated in the same statement.
        Place(ui.modalLoading.transform, canvas.transform, 0, Height / 2).gameObject.SetActive(false);
        shared.SetActive(true);
    }

    static void BuildPrefabs()
    {
        // tileRow comes first because the TilePool below takes it as one of its prefabs.
        tileRow = TileRowPrefab();
        gamePool = EngineHost.CreatePrefab("GamePool");
        Pool("TilePool", tileRow, Effect("BonusTile_eff"));
        Pool("ObjectPool", Effect("face_eff"), Effect("sound_spot"));
        itemMusic = ItemMusicPrefab();
        itemMusicNew = Effect("ItemListMusicNew");
        itemMusicLike = Effect("ItemListMusicLike");
        // Popups uses the same helpers and registers one prefab per popup name.
        Popups.Build();
        GameObject banner = EngineHost.CreatePrefab("BannerQuestProgress");
        banner.AddComponent<BannerQuestProgress>();
        // Registered as "Banner/" plus the enum value's name.
        EngineHost.RegisterPrefab("Banner/" + BannerType.QuestProgress, banner);
    }

    /// <summary>
    /// Each pool is a child of the game pool prefab, with poolName equal to its object's name and
    /// the given prefabs appended.
    /// </summary>
    static void Pool(string name, params GameObject[] prefabs)
    {
        var pool = Add<SpawnPool>(gamePool.transform, name);
        pool.poolName = name;
        pool.prefabs.AddRange(prefabs);
    }

    // A row of four tiles; each tile has the gradation (fill and line) that long tiles size, and the row holds the start
    // buttons with their "TextMode" texts.
    static GameObject TileRowPrefab()
    {
        GameObject row = EngineHost.CreatePrefab("TileRow");
        Size(row.transform, Width, RowHeight);
        var tr = row.AddComponent<TileRow>();
        // Tiles 0 to 3, each a quarter of the width (180) and one row high (285).
        for (int i = 0; i < 4; i++)
        {
            var tile = Add<Tile>(row.transform, "Tile" + i);
            Size(tile.transform, Width / 4, RowHeight);
            // A right hit colours the tile white at 30% alpha.
            tile.rightHitColor = new Color(1f, 1f, 1f, 0.3f);
            Add<Image>(tile.objGradation.transform, "Gradation");
            Add<Image>(tile.objGradation.transform, "Line");
            Add<Text>(tile.objTextEffect.transform, "Text");
            // Each touch-space image is placed at local (0, 0) under its touch-space object.
            Place(tile.ImageTouchSpace.transform, tile.TouchSpace.transform, 0, 0);
            Place(tile.ImageTouchSpaceEmpty.transform, tile.TouchSpaceEmpty.transform, 0, 0);
            tr.tiles.Add(tile);
        }
        // The normal start button sits at x -180 and the endless one at x 180; both stay inactive
        // until the game shows them.
        StartButton(tr.buttonStartNormal, "GAME_MODE_NORMAL", -180);
        StartButton(tr.buttonStartEndless, "GAME_MODE_ENDLESS", 180);
        return row;
    }

    /// <summary>
    /// Skins the button with btn_start, adds a Button, positions it, adds a localized TextMode
    /// label and hides it.
    /// </summary>
    static void StartButton(GameObject button, string key, float x)
    {
        Img(button, "btn_start");
        button.AddComponent<Button>();
        button.transform.localPosition = new Vector3(x, 0);
        Label(button.transform, "TextMode", key);
        button.SetActive(false);
    }

    static GameObject ItemMusicPrefab()
    {
        GameObject p = EngineHost.CreatePrefab("ItemListMusic");
        Size(p.transform, Width, 152);
        var item = p.AddComponent<ItemListMusic>();
        // The play button gets an Animator, and both unlock buttons start hidden.
        Img(item.BtnPlay, "btn_play").AddComponent<Animator>();
        Img(item.BtnUnlockJewel, "btn_unlock_jewel").SetActive(false);
        Img(item.BtnUnlockAd, "btn_unlock_ad").SetActive(false);
        // The price text sits on the jewel unlock button and the step-open text on its badge,
        // which starts hidden.
        Place(item.textPrice.transform, item.BtnUnlockJewel.transform, 0, 0);
        Place(item.textStepOpenDesc.transform, item.LockStepOpenBadge.transform, 0, 0);
        item.textStepOpenDesc.gameObject.AddComponent<LocalizingFont>();
        item.LockStepOpenBadge.SetActive(false);
        // Each badge's sprite is named after its own object.
        foreach (GameObject badge in new[] { item.StarBadge, item.CrownBadge, item.LockBadge, item.LockStepOpenBadge, item.NewBadge, item.HotBadge })
            Img(badge, badge.name);
        // The grid layout goes on the tier icon object and replaces the placeholder.
        item.gridLayout = Use(item.gridLayout, item.iconTier.gameObject.AddComponent<GridLayoutGroup>());
        item.prefabActiveStar = Use(item.prefabActiveStar, Icon("IconStarOn"));
        item.prefabInactiveStar = Use(item.prefabInactiveStar, Icon("IconStarOff"));
        item.prefabActiveCrown = Use(item.prefabActiveCrown, Icon("IconCrownOn"));
        item.prefabinactiveCrown = Use(item.prefabinactiveCrown, Icon("IconCrownOff"));
        item.prefabTouchThis = Use(item.prefabTouchThis, Effect("TouchThis"));
        item.ToggleLike.gameObject.AddComponent<Wire>().Method = "OnPressToggleLike";
        return p;
    }

    // A tier icon: the list item counts its icons by LayoutElement.
    static GameObject Icon(string name)
    {
        GameObject p = Effect(name);
        p.AddComponent<LayoutElement>();
        return p;
    }

    // ---- small helpers, shared with Popups ----

    internal static GameObject Root(string name)
    {
        // A root starts inactive so its components are in place before activation; each builder
        // activates it once built.
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    internal static GameObject Go(string name, Transform parent, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // With false, SetParent keeps local values, so the (x, y) set next is relative to the
        // parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    internal static T Add<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
    {
        return Go(name, parent, x, y).AddComponent<T>();
    }

    internal static Text Label(Transform parent, string name, string key, float x = 0, float y = 0)
    {
        var text = Add<Text>(parent, name, x, y);
        text.gameObject.AddComponent<LocalizingText>().StringKey = key;
        return text;
    }

    internal static GameObject Img(GameObject go, string sprite)
    {
        (go.GetComponent<Image>() ?? go.AddComponent<Image>()).sprite = Sp(sprite);
        return go;
    }

    // A prefab holding one image, for effects and markers.
    internal static GameObject Effect(string name)
    {
        // The image's sprite has the prefab's own name: Effect("face_eff") holds sprite face_eff.
        return Img(EngineHost.CreatePrefab(name), name);
    }

    internal static Transform Place(Transform t, Transform parent, float x, float y)
    {
        t.SetParent(parent, false);
        t.localPosition = new Vector3(x, y);
        return t;
    }

    internal static void Size(Transform t, float w, float h)
    {
        ((RectTransform)t).sizeDelta = new Vector2(w, h);
    }

    internal static Sprite Sp(string name)
    {
        // A sprite carries only its name, which Tree prints.
        return new Sprite { name = name };
    }

    internal static List<Sprite> Sprites(string prefix, int count)
    {
        var list = new List<Sprite>();
        // Numbered from 1: Sprites("tile_white_", 2) gives tile_white_1 and tile_white_2.
        for (int i = 1; i <= count; i++)
            list.Add(Sp(prefix + i));
        return list;
    }

    // Puts value where a blank placeholder was made, and removes the placeholder's object.
    internal static T Use<T>(UnityEngine.Object placeholder, T value)
    {
        // The placeholder may be the GameObject itself or one of its components, and either way
        // its whole object is destroyed; a null placeholder destroys nothing.
        GameObject go = placeholder as GameObject ?? (placeholder as Component)?.gameObject;
        if (go)
            UnityEngine.Object.DestroyImmediate(go);
        return value;
    }
}

// Wires a control's value event (Toggle or InputField) to the method of that name on the nearest component at or above
// it, in each copy, as the scene's persistent listeners do.
public class Wire : MonoBehaviour
{
    /// <summary>
    /// Looked up with GetMethod(string), so it must name a public method; overloads of that name
    /// make the lookup throw AmbiguousMatchException.
    /// </summary>
    public string Method;

    void Awake()
    {
        // Searches from this object up to the root, and the first MonoBehaviour with a public
        // method of that name gets the listeners; the search stops there.
        for (Transform t = transform; t != null; t = t.parent)
            foreach (MonoBehaviour target in t.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = target.GetType().GetMethod(Method);
                if (m == null)
                    continue;
                // A Toggle and an InputField on the same object are both wired; with neither,
                // nothing is wired, yet the search still stops at the first match.
                var toggle = GetComponent<Toggle>();
                if (toggle != null)
                    toggle.onValueChanged.AddListener(v => Invoke(m, target, v));
                var input = GetComponent<InputField>();
                if (input != null)
                    input.onValueChanged.AddListener(v => Invoke(m, target, v));
                return;
            }
    }

    static void Invoke(MethodInfo m, object target, object value)
    {
        // A method without parameters is called without the value; otherwise the value is its
        // single argument, a bool from a Toggle or a string from an InputField. Any exception goes
        // through Guard.
        GamePlayer.Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }));
    }
}
