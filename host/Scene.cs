/*
 * Makes by hand every object the scripts expect. Build creates the roots in a fixed order, fills
 * each script's fields with the objects made for it, and calls helpers for the game field, the
 * shop and the prefabs. Make places a named object at a local position under its parent and adds
 * components by type; Button, Grid and Task build the repeated pieces on top of it. Clicks are
 * resolved only against enabled BoxColliders, by their x, y extent and smallest z, so the sizes
 * and depths chosen here decide what a pointer at a given point reaches. Prefabs are ordinary
 * objects registered with Resources under the names the scripts load.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds in code the objects and prefabs that the scripts look up, as the Unity player would load
/// them from the scene (shared/scene.md). Art is blank: plain materials, no textures, silent clips.
/// Layout: the game field about the origin at z 0, buttons nearer (z -1, the pause menu -2), the
/// shop pivot behind (z 10); menu buttons along y 12, the shop's along y 15 and its trades along y -7.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        GameObject sound = new GameObject("SoundManager");
        SoundManager soundManager = sound.AddComponent<SoundManager>();
        // Twenty-one effect clips named Sound0 to Sound20, each half a second long, plus one
        // 60-second music clip; the looping AudioSource sits on the same object.
        soundManager.Sounds = new AudioClip[21];
        for (int i = 0; i < soundManager.Sounds.Length; i++)
        {
            soundManager.Sounds[i] = new AudioClip { name = "Sound" + i, length = 0.5f };
        }
        soundManager.Music = new[] { new AudioClip { name = "Music", length = 60 } };
        sound.AddComponent<AudioSource>().loop = true;

        // The camera sits at z -10, in front of everything else. Its rays start at that z and run
        // along +z, so every collider made here, from the pause menu at -2 to the shop pivot at
        // 10, is reachable. The tag is what Camera.main searches for.
        GameObject camera = Make("Main Camera", null, 0, 0, -10, typeof(Camera), typeof(Animation));
        camera.tag = "MainCamera";
        // Noise starts with its renderer off; having no BoxCollider, it never blocks a ray.
        Make("Noise", null, 0, 0, -5, typeof(Noise), typeof(Renderer)).renderer.enabled = false;

        GameObject background = Make("Background", null, 0, 0, 20);
        Background backgroundScript = background.AddComponent<Background>();
        // The three Sotes objects and DisplayEffect all sit at the background's origin, z 20, with
        // no colliders.
        backgroundScript.Sotes = new[] { Make("Sotes0", background, 0, 0, 0, typeof(Renderer)), Make("Sotes1", background, 0, 0, 0, typeof(Renderer)), Make("Sotes2", background, 0, 0, 0, typeof(Renderer)) };
        backgroundScript.DisplayEffect = Make("DisplayEffect", background, 0, 0, 0, typeof(Renderer));

        // Game is built before MainMenu because the menu's GamePole and ScoreBooster fields are
        // taken from children that BuildGame creates.
        GameObject gameObject = Make("Game", null, 0, 0, 0);
        Game game = gameObject.AddComponent<Game>();
        BuildGame(game);

        GameObject menuObject = Make("MainMenu", null, 0, 0, 0);
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        menu.GUI = new GameObject[0];
        menu.Background = background;
        menu.GamePole = gameObject.transform.Find("GamePolePivot").gameObject;
        menu.ScoreBooster = gameObject.transform.Find("ScoreBooster").gameObject;
        // Index 0 is white, from Material's default colour, and index 1 is mid grey.
        menu.TextMat = new[] { new Material { name = "TextWhite" }, new Material { name = "TextGrey", color = new Color(0.5f, 0.5f, 0.5f, 1) } };
        menu.LinkerText = Make("LinkerText", menuObject, 0, 8, -1, typeof(Renderer), typeof(Animation));
        // BlackBg covers x -10 to 10 and y -5 to 7 at z 8.5. That is behind the field and the
        // buttons but in front of the shop pivot at 10, so with its collider on it takes clicks
        // the pivot would otherwise get. It starts with both renderer and collider off.
        menu.BlackBg = Make("BlackBg", menuObject, 0, 1, 8.5f, typeof(Renderer), typeof(BoxCollider));
        menu.BlackBg.renderer.enabled = false;
        menu.BlackBg.GetComponent<BoxCollider>().enabled = false;
        menu.BlackBg.GetComponent<BoxCollider>().size = new Vector3(20, 12, 1);

        // Menu panels sit along y 12 at z -1, and their buttons are 3 apart along x. With boxes 2
        // wide this leaves a 1-unit gap between buttons; the Start button ends up at world (-24,
        // 12, -1).
        menu.StartMenu = Make("StartMenu", menuObject, -24, 12, -1, typeof(Animation));
        Button(menu.StartMenu, "Start", 0);
        menu.LeftMenu = Make("LeftMenu", menuObject, -21, 12, -1, typeof(Animation));
        Button(menu.LeftMenu, "Exit", 0);
        menu.ScoresText = new[] { Make("Score3x3Text", menu.LeftMenu, 0, 2, 0, typeof(TextMesh), typeof(Renderer)), Make("Score3x4Text", menu.LeftMenu, 3, 2, 0, typeof(TextMesh), typeof(Renderer)) };
        menu.RightMenu = Make("RightMenu", menuObject, -18, 12, -1, typeof(Animation));
        // Button returns the button object itself, so SwitchButton shares the object and collider
        // of the SwitchSound button. Its two images are the atlas strips at u 0 and 0.5.
        SwitchButton switchButton = Button(menu.RightMenu, "SwitchSound", 0).AddComponent<SwitchButton>();
        switchButton.Images = new[] { Uvs(0), Uvs(0.5f) };
        Make("SwitchSoundImg", switchButton.gameObject, 0, 0, 0, typeof(MeshFilter));
        Button(menu.RightMenu, "Rate", 3).name = "RateButton";

        menu.PlayMenu = Make("PlayMenu", menuObject, -12, 12, -1, typeof(Animation));
        Button(menu.PlayMenu, "Play3x3", 0);
        // Play3x4Text is a child of the Play3x4 button, not of the panel.
        Make("Play3x4Text", Button(menu.PlayMenu, "Play3x4", 3), 0, 0, 0, typeof(TextMesh), typeof(Renderer));
        Button(menu.PlayMenu, "ShowShop", 6);
        Button(menu.PlayMenu, "ShowHighScore", 9);
        Button(menu.PlayMenu, "CloseStart", 12);

        // The two side panels flank the field at x -9 and 9, level with it at y 0.
        menu.GamePoleLeft = Make("GamePoleLeft", menuObject, -9, 0, -1, typeof(Animation));
        GameObject reShow = Button(menu.GamePoleLeft, "ReShowGameTask", 0);
        // This overwrites the Button tag set by Button, so this one button carries ExtraButton
        // instead.
        reShow.tag = "ExtraButton";
        menu.GamePoleRight = Make("GamePoleRight", menuObject, 9, 0, -1, typeof(Animation));
        Button(menu.GamePoleRight, "PauseGame", 0);
        // The pause menu sits at z -2, nearer than any other button, with its three buttons at x
        // -3, 0 and 3 around the panel centre.
        menu.PauseMenu = Make("PauseMenu", menuObject, 0, -15, -2);
        Button(menu.PauseMenu, "UnpauseGame", -3);
        Button(menu.PauseMenu, "RestartGame", 0);
        Button(menu.PauseMenu, "ExitToMenu", 3);

        menu.GameScore = Make("GameScore", menuObject, 6, 12, -1, typeof(Animation));
        menu.GameScore.AddComponent<GameScore>();
        Make("GameScoreText", menu.GameScore, 0, 2, 0, typeof(TextMesh), typeof(Renderer));
        Make("CoinsText", menu.GameScore, 3, 2, 0, typeof(TextMesh), typeof(Renderer));
        Make("CoinsImg", menu.GameScore, 6, 2, 0, typeof(Renderer), typeof(Animation));
        Button(menu.GameScore, "RestartGameAfterShowScore", 0);
        Button(menu.GameScore, "ShowShopAfterScore", 3);
        Button(menu.GameScore, "ExitToMenuAfterShowScore", 6);

        menu.HighScoreMenu = Make("HighScoreMenu", menuObject, 18, 12, -1, typeof(Animation));
        HighScoreBoard board = menu.HighScoreMenu.AddComponent<HighScoreBoard>();
        board.HighScoreText = Make("HighScoreText", menu.HighScoreMenu, 0, 2, 0, typeof(TextMesh), typeof(Renderer));
        board.ScoreCountText = Make("ScoreCountText", menu.HighScoreMenu, 3, 2, 0, typeof(TextMesh), typeof(Renderer));
        board.Pointer = Make("Pointer", menu.HighScoreMenu, -1, 2, 0, typeof(TextMesh), typeof(Renderer));
        Button(menu.HighScoreMenu, "ExitToMenuAfterHighScore", 0);

        menu.Shop = BuildShop(menuObject);

        menu.PromoMenu = Make("PromoMenu", menuObject, 24, 12, -1, typeof(Animation));
        PromoMenu promo = menu.PromoMenu.AddComponent<PromoMenu>();
        promo.CodeText = Make("CodeText", menu.PromoMenu, 0, 2, 0, typeof(TextMesh), typeof(Renderer), typeof(Animation));
        foreach (string key in new[] { "L", "K", "R" })
        {
            // IndexOf places L, K and R at x 0, 3 and 6, each with the default 1 by 1 box; the
            // exit button follows at 9.
            Make(key, menu.PromoMenu, 3 * "LKR".IndexOf(key), 0, 0, typeof(BoxCollider)).tag = "PromoButton";
        }
        Button(menu.PromoMenu, "ExitToShopAfterPromo", 9);

        Make("Main", null, 0, 0, 0).AddComponent<Main>().GuiElements = new GameObject[0];

        // Prefabs are made last, after every scene object is in place.
        BuildPrefabs();
    }

    static void BuildGame(Game game)
    {
        GameObject root = game.gameObject;
        // Six colours in order: green, red, blue, yellow, orange, magenta.
        game.Colors = new[] { new Color(0, 1, 0, 1), new Color(1, 0, 0, 1), new Color(0, 0, 1, 1), new Color(1, 1, 0, 1), new Color(1, 0.5f, 0, 1), new Color(1, 0, 1, 1) };
        game.GyrosImgUVs = new[] { Uvs(0), Uvs(0.5f) };
        game.BonusImg = new AtlasUvs[8];
        for (int i = 0; i < game.BonusImg.Length; i++)
        {
            // Eight strips of the atlas, each one eighth wide; for example, i 3 gives u 0.375 to
            // 0.5.
            game.BonusImg[i] = Uvs(i / 8f);
        }
        // These tuning values (5, 10, 5 and a multiplier of 1) are set here rather than read from
        // anywhere else.
        game.ConnectsToImproveGyro = 5;
        game.StagesForBadLine = 10;
        game.StagesForAddMaxConn = 5;
        game.GameScoreMultiply = 1;

        GameObject pivot = Make("GamePolePivot", root, 0, 0, 0, typeof(Animation));
        GameObject time = Make("TimePivot", pivot, -6, 5, -1, typeof(Animation));
        Make("TimeText", time, 0, 0, 0, typeof(TextMesh), typeof(Renderer));
        Make("TimePointsText", time, 1, 0, 0, typeof(TextMesh), typeof(Renderer));
        GameObject score = Make("ScorePivot", pivot, 6, 5, -1, typeof(Animation));
        Make("ScoreText", score, 0, 0, 0, typeof(TextMesh), typeof(Renderer));
        Make("ScorePointsText", score, 1, 0, 0, typeof(TextMesh), typeof(Renderer));
        Make("GamePoleImg", pivot, 0, 1, 1, typeof(Renderer));
        Make("LevelMessageText", Make("LevelMessage", pivot, 0, 6, -1, typeof(Animation)), 0, 0, 0, typeof(TextMesh), typeof(Renderer));

        // Both grids share the rows at y 3, 1 and -1. With 3 columns x runs -2, 0, 2, and with 4
        // columns -3, -1, 1, 3. For example, Gyro3x4_5 is at column 1, row 1, which gives (-1, 1).
        game.Gyros3X3 = Grid(Make("Game3x3", root, 0, 0, 0), "Gyro3x3_", 3, 9);
        game.Gyros3X4 = Grid(Make("Game3x4", root, 0, 0, 0), "Gyro3x4_", 4, 12);
        // Task panels are at x 6, the 3x3 one higher at y 2.5 and the 3x4 one at y -1.5.
        Task(Make("GameTask3x3", root, 6, 2.5f, 0), "TaskPoint3x3_", 3, 9);
        Task(Make("GameTask3x4", root, 6, -1.5f, 0), "TaskPoint3x4_", 4, 12);

        GameObject booster = Make("ScoreBooster", root, -6, 0, 0, typeof(ScoreBooster), typeof(Animation));
        // The boost line hangs 2 below the booster and the lamp and lens sit 2 above. The lamp's
        // renderer and the lens flare start disabled.
        Make("BoostLine", Make("BoostLinePivot", booster, 0, -2, 0), 0, 0, 0, typeof(Renderer));
        Make("Lamp", booster, 0, 2, 0, typeof(Renderer)).renderer.enabled = false;
        Make("Lens", booster, 0, 2, 0, typeof(LensFlare)).GetComponent<LensFlare>().enabled = false;

        // Line, LinePoint and BadLine are roots, not children of Game, set just in front of the
        // field at z -0.2, -0.3 and -0.5.
        game.Line = Make("Line", null, 0, 0, -0.2f, typeof(LineRenderer));
        game.Line.renderer.materials = new[] { new Material(), new Material() };
        game.LinePoint = Make("LinePoint", null, 0, 0, -0.3f, typeof(Animation));
        // BadLine's default 1 by 1 box at z -0.5 is nearer than any gyro at 0, so where the boxes
        // overlap a ray hits BadLine first.
        game.BadLine = Make("BadLine", null, 0, 0, -0.5f, typeof(BoxCollider));
        game.BadLine.tag = "BadLine";
        BadLine badLine = game.BadLine.AddComponent<BadLine>();
        // MaxPoints is 29 for the bad line.
        badLine.MaxPoints = 29;
        badLine.BadLineEffect = Make("BadLineEffect", game.BadLine, 0, 0, 0, typeof(LineRenderer));
    }

    /// <summary>
    /// Gyros row by row from the top, 2 apart, the rows at y 3, 1 and -1 so that y 0 stays free
    /// for the shop pivot behind them. Their bonus images share one mesh, as a prefab's copies do.
    /// </summary>
    static GameObject[] Grid(GameObject parent, string name, int columns, int count)
    {
        GameObject[] gyros = new GameObject[count];
        // Each grid gets one Mesh for all its BonusImg filters. Writing through sharedMesh changes
        // every cell of the grid, while reading MeshFilter.mesh first gives that cell its own
        // copy.
        Mesh bonusMesh = new Mesh();
        for (int i = 0; i < count; i++)
        {
            gyros[i] = Make(name + i, parent, 2 * (i % columns) - (columns - 1), 3 - 2 * (i / columns), 0, typeof(BoxCollider));
            gyros[i].tag = "Gyro";
            // Boxes 1.5 wide on a 2-unit pitch leave a 0.5 gap between gyros, where a ray passes
            // on to whatever lies behind.
            gyros[i].GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1);
            // Id is the index in the returned array, counted row by row from the top left.
            gyros[i].AddComponent<Gyro>().Id = i;
            Make("GyroImg", gyros[i], 0, 0, 0, typeof(MeshFilter));
            Make("LampImg", gyros[i], 0, 0, 0, typeof(Renderer));
            // The bonus image and its background sit slightly in front of the gyro, at -0.1 and
            // -0.05.
            Make("BonusImg", gyros[i], 0, 0, -0.1f, typeof(Renderer), typeof(MeshFilter), typeof(Animation)).GetComponent<MeshFilter>().sharedMesh = bonusMesh;
            Make("BonusBgImg", gyros[i], 0, 0, -0.05f, typeof(Renderer), typeof(Animation));
        }
        return gyros;
    }

    /// <summary>
    /// The task panel: a small copy of the grid, each cell accepting its grid neighbours.
    /// </summary>
    static void Task(GameObject panel, string name, int columns, int count)
    {
        panel.tag = "GameTask";
        // The panel's 2 by 2 box is centred on its origin, but the points below start at that
        // origin. They run 0.4 apart to the right and down, for example x 0 to 1.2 and y 0 to -0.8
        // for 3x4.
        panel.AddComponent<BoxCollider>().size = new Vector3(2, 2, 1);
        panel.AddComponent<Animation>();
        GameTask task = panel.AddComponent<GameTask>();
        task.MaxGyros = count;
        task.TaskPoints = new GameObject[count];
        task.TaskConnects = new Connects[count];
        task.ConnectsBusy = new bool[count];
        task.RightTaskColor = new Color(0, 1, 0, 1);
        task.WrongTaskColor = new Color(0.3f, 0.3f, 0.3f, 1);
        task.TaskPointsId = new List<int>();
        for (int i = 0; i < count; i++)
        {
            task.TaskPoints[i] = Make(name + i, panel, 0.4f * (i % columns), -0.4f * (i / columns), -0.1f, typeof(Renderer));
            List<int> neighbours = new List<int>();
            // Neighbours are listed left, right, up, down where they exist. In 3x3, cell 4 gets 3,
            // 5, 1, 7, and corner 0 gets 1 and 3.
            if (i % columns > 0) neighbours.Add(i - 1);
            if (i % columns < columns - 1) neighbours.Add(i + 1);
            if (i >= columns) neighbours.Add(i - columns);
            if (i + columns < count) neighbours.Add(i + columns);
            task.TaskConnects[i] = new Connects { AcceptedConnects = neighbours.ToArray() };
        }
    }

    /// <summary>
    /// ShopPivot (tag "Shop") is dragged along x within 0 to 14; trade i sits 3 to the left of
    /// trade i - 1, its buy button nearer than the pivot. Trades 0 to 6 cost coins, 7 is the
    /// real-money no-ads trade.
    /// </summary>
    static GameObject BuildShop(GameObject menu)
    {
        GameObject shopObject = Make("Shop", menu, 0, 0, 0, typeof(Animation));
        Shop shop = shopObject.AddComponent<Shop>();
        shop.TextMats = new[] { new Material { name = "PriceWhite" }, new Material { name = "PriceRed", color = new Color(1, 0, 0, 1) } };
        // The shop's buttons run along world y 15 at z -1, with the coin count at x 9 of that row.
        GameObject buttons = Make("ShopMenu", shopObject, 0, 15, -1);
        shop.CoinsText = Make("ShopCoinsText", buttons, 9, 0, 0, typeof(TextMesh), typeof(Renderer));
        shop.ShopPivot = Make("ShopPivot", shopObject, 0, 0, 10, typeof(BoxCollider));
        shop.ShopPivot.tag = "Shop";
        // At 44 by 16 the pivot's box catches drags anywhere in the shop area not taken by a
        // nearer collider.
        shop.ShopPivot.GetComponent<BoxCollider>().size = new Vector3(44, 16, 1);
        // The last price, 1, belongs to trade 7, which RealPrice marks as paid with real money.
        int[] prices = { 100, 200, 300, 150, 250, 350, 500, 1 };
        shop.Trades = new GameObject[prices.Length];
        for (int i = 0; i < prices.Length; i++)
        {
            // Trade i is placed at x -3i, so trade 7 is at -21. Its buy button at local y -1 ends
            // up at world y -7, and at z 8.5 after the pivot's 10, the trade's -1 and its own
            // -0.5.
            shop.Trades[i] = Make("Trade" + i, shop.ShopPivot, -3 * i, -6, -1);
            Trade trade = shop.Trades[i].AddComponent<Trade>();
            trade.Id = i;
            trade.Price = prices[i];
            trade.RealPrice = i == 7;
            trade.BoughtImg = Make("BoughtImg" + i, shop.Trades[i], 0, 1, 0, typeof(Renderer));
            // Each trade's bought image starts inactive.
            trade.BoughtImg.active = false;
            trade.TradeImg = Make("TradeImg" + i, shop.Trades[i], 0, 0.5f, 0, typeof(Renderer));
            trade.TradePriceText = Make("TradePriceText" + i, shop.Trades[i], 0, -0.5f, 0, typeof(TextMesh), typeof(Renderer));
            trade.TradeBuyButton = Make("TradeBuyButton" + i, shop.Trades[i], 0, -1, -0.5f, typeof(BoxCollider));
            trade.TradeBuyButton.tag = "ShopButton";
            // The counter's Id equals the trade's Id, tying a buy button to its trade.
            trade.TradeBuyButton.AddComponent<IntCounter>().Id = i;
        }
        Button(buttons, "ExitToMenuAfterShop", 0);
        Button(buttons, "OpenPromo", 3);
        Button(buttons, "TestSale", 6);
        return shopObject;
    }

    static void BuildPrefabs()
    {
        GameObject colorPoint = Make("ColorPoint", null, 0, 0, 9);
        Make("ColorPointImg", colorPoint, 0, 0, 0, typeof(Renderer), typeof(Animation));
        Resources.Register("ColorPoint", colorPoint);
        Resources.Register("BonusEffect", Make("BonusEffect", null, 0, 0, 0, typeof(Renderer), typeof(AutoDestruct)));
        Resources.Register("Sparkles", Make("Sparkles", null, 0, 0, 0, typeof(Renderer), typeof(AutoDestruct)));
        Resources.Register("TimeShape", Make("TimeShape", null, 0, 0, 0, typeof(Renderer), typeof(Animation)));
        GameObject message = Make("TimeMessage", null, 0, 0, 0, typeof(Animation), typeof(AutoDestruct));
        Make("TimeMessageText", message, 0, 0, 0, typeof(TextMesh), typeof(Renderer));
        Resources.Register("TimeMessage", message);
        Resources.Register("CounterEffect", Make("CounterEffect", null, 0, 0, 0, typeof(ParticleSystem), typeof(Renderer)));
        Resources.Register("CounterTarget", Make("CounterTarget", null, 0, 0, 0, typeof(Renderer)));
        // The lifetime is set after registering, by loading each template back by name and setting
        // its AutoDestruct to 2 seconds.
        foreach (string name in new[] { "BonusEffect", "Sparkles", "TimeMessage" })
        {
            ((GameObject)Resources.Load(name)).GetComponent<AutoDestruct>().LifeTime = 2;
        }
    }

    /// <summary>
    /// A button of Main.StartButtonFunc named after its action, x along its panel.
    /// </summary>
    static GameObject Button(GameObject panel, string method, float x)
    {
        // Each button is named after its method plus Button, tagged Button, and given a 2 by 1
        // box, which leaves 1-unit gaps on the 3-unit spacing used by the panels.
        GameObject button = Make(method + "Button", panel, x, 0, 0, typeof(BoxCollider));
        button.tag = "Button";
        button.GetComponent<BoxCollider>().size = new Vector3(2, 1, 1);
        button.AddComponent<Button>().Method = method;
        return button;
    }

    static AtlasUvs Uvs(float u)
    {
        // This is a full-height strip one eighth wide, from (u, 0) up to (u + 0.125, 1); for
        // example, Uvs(0.5) covers u 0.5 to 0.625.
        return new AtlasUvs { AtlasUv = new[] { new Vector2(u, 0), new Vector2(u, 1), new Vector2(u + 0.125f, 1), new Vector2(u + 0.125f, 0) } };
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z, params System.Type[] components)
    {
        GameObject made = new GameObject(name);
        // The parent is set before localPosition, so x, y, z are relative to the parent, and a
        // null parent leaves the object a root.
        made.transform.parent = parent == null ? null : parent.transform;
        made.transform.localPosition = new Vector3(x, y, z);
        foreach (System.Type type in components)
        {
            // AddComponent<T> is closed over each requested type at run time, so components are
            // added in the order given.
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(made, null);
        }
        return made;
    }
}
