/*
 * Builds the whole scene under a root that is kept inactive: the managers, environment and theme,
 * the player and three AI actors, the stage prefabs from StageBuilder, the bonus crowd, the ad
 * manager, and the UI with the store. Objects are wired together through their fields while
 * nothing is active, so when the root is switched on every component starts with its references in
 * place. The level data is generated only after that. Node, Box and Set are internal and reused by
 * StageBuilder, and Set reaches non-public fields by name through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AI;
using Anims;
using DataScripts;
using Dreamteck.Splines;
using GameUI;
using RootMotion.FinalIK;
using TMPro;
using ToolScripts;
using ToolScripts.Explosion3D;
using ToolScripts.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the engine would load from the game's scene: every object with its components
/// and serialized fields (art left blank), under an inactive root that is then activated.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// X offsets of the four racers' characters: the player takes index 0 (-0.2), and AI1 to AI3
    /// take -0.6, 0.2 and 0.6.
    /// </summary>
    private static readonly float[] Lanes = { -0.2f, -0.6f, 0.2f, 0.6f };

    public static void Build()
    {
        var root = new GameObject("Scene");
        // While the root is inactive, components added below it get no Awake or OnEnable until the
        // root is activated at the end.
        root.SetActive(false);
        var prefabs = Node("Prefabs", root.transform);
        // Prefabs keeps its own inactive flag, so the templates under it stay dormant after the
        // root is switched on.
        prefabs.SetActive(false);

        // One LevelData instance is held by GameManager; its GenerateLevelData call waits until
        // the scene is active.
        var levelData = ScriptableObject.CreateInstance<LevelData>();
        Node("GameManager", root.transform, typeof(GameManager)).GetComponent<GameManager>().levelData = levelData;
        Node("FirebaseController", root.transform, typeof(FirebaseController));
        Node("AnalyticsManager", root.transform, typeof(AnalyticsManager));
        Node("FacebookInitializer", root.transform, typeof(FacebookInitializer));
        Node("BasicCoroutineHandler", root.transform, typeof(BasicCoroutineHandler));
        Node("TouchManager", root.transform, typeof(TouchManager));
        Node("SeasonManager", root.transform, typeof(SeasonManager));
        var gamePlayManager = Node("GamePlayManager", root.transform, typeof(GamePlayManager)).GetComponent<GamePlayManager>();
        Node("LevelManager", root.transform, typeof(LevelManager));
        // The explosion template sits under Prefabs so it never runs on its own.
        var explosionPrefab = Node("ExplosionParticle", prefabs.transform, typeof(Rigidbody), typeof(MeshRenderer));
        Node("ExplosionManager", root.transform, typeof(ExplosionManager)).GetComponent<ExplosionManager>().explosionPrefab = explosionPrefab;

        var water = Node("Water", root.transform, typeof(MeshRenderer));
        var ground = Node("Ground", root.transform, typeof(MeshRenderer));
        var theme = Node("ThemeManager", root.transform, typeof(ThemeManager)).GetComponent<ThemeManager>();
        theme.themeColors = new List<Color> { new Color(0.3f, 0.7f, 0.9f), new Color(0.9f, 0.6f, 0.3f), new Color(0.5f, 0.8f, 0.4f) };
        theme.themeRenderers = new List<Renderer> { water.GetComponent<Renderer>(), ground.GetComponent<Renderer>() };

        // The player has characters 0 and 1, and each AI has only character 0; the actors list
        // keeps the player first.
        var player = BuildActor("Player", root.transform, typeof(PlayerController), Lanes[0], 0, 1);
        var actors = new List<ActorControllerBase> { player };
        for (int i = 1; i < 4; i++)
            actors.Add(BuildActor("AI" + i, root.transform, typeof(AIController), Lanes[i], 0));

        gamePlayManager.actors = actors;
        gamePlayManager.waterGameObject = water;
        gamePlayManager.actorRespawnTime = 2;
        // Stages are built under the inactive Prefabs node, and the bonus stage is kept in its own
        // list.
        gamePlayManager.stages = StageBuilder.BuildStages(prefabs.transform);
        gamePlayManager.bonusStages = new List<StageScript> { StageBuilder.BuildBonusStage(prefabs.transform) };
        // Obstacle id 1 is the stageId that BuildBonusStage gives the bonus stage.
        gamePlayManager.bonusLevel = new Level { levelType = LevelType.BonusLevel, levelId = 1000, obstacleIds = new List<int> { 1 } };

        // The bonus crowd and the ad manager come before the UI because BuildUi hands the crowd to
        // the store and sets the banner on the ad manager.
        var bonus = BuildBonusCrowd(root.transform);
        var adManager = Node("AdManager", root.transform, typeof(AdManager)).GetComponent<AdManager>();
        BuildUi(root.transform, adManager, bonus);

        // Activation wakes everything at once with every field already set; the level data is
        // generated only after that.
        root.SetActive(true);
        levelData.GenerateLevelData();
    }

    /// <summary>
    /// The parent is set with worldPositionStays false, so the new object's local position,
    /// rotation and scale start as identity under its parent. Components are added in the order
    /// given.
    /// </summary>
    internal static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Adds a BoxCollider and a MeshRenderer. By default the object is Untagged with a solid
    /// collider; trigger true makes the collider a trigger volume.
    /// </summary>
    internal static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = "Untagged", bool trigger = false)
    {
        var go = Node(name, parent, typeof(BoxCollider), typeof(MeshRenderer));
        go.transform.localPosition = position;
        go.tag = tag;
        var box = go.GetComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Looks the field up by name on the runtime type, public or not. A misspelled name makes
    /// GetField return null and the call throw, and a private field declared only in a base class
    /// is not found this way.
    /// </summary>
    internal static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Each id gets one character under the actor, all on the same lane, and only the first stays
    /// active, so the player's ids 0 and 1 leave Character1 switched off. The controller type is
    /// passed in, so the same layout serves the player, the AI, the bonus actors and the searching
    /// displays.
    /// </summary>
    private static ActorControllerBase BuildActor(string name, Transform parent, Type controller, float lane, params int[] characterIds)
    {
        var go = Node(name, parent);
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.mass = 0.1f;
        var actor = (ActorControllerBase)go.AddComponent(controller);
        actor.characters = characterIds.Select(id => BuildCharacter(go.transform, id, lane)).ToList();
        actor.characters.Skip(1).ToList().ForEach(character => character.gameObject.SetActive(false));
        return actor;
    }

    /// <summary>
    /// Lays out Character{id} with Animator, RagdollUtility, the animations, AnimController and
    /// CharacterBase. Under it sits Inner, which carries the lane offset, a body without gravity,
    /// the capsule, and the Pelvis, Hands, Feet and Mesh children.
    /// </summary>
    private static CharacterBase BuildCharacter(Transform parent, int id, float lane)
    {
        var go = Node("Character" + id, parent, typeof(Animator), typeof(RagdollUtility));
        var inner = Node("Inner", go.transform);
        inner.transform.localPosition = new Vector3(lane, 0, 0);
        var innerBody = inner.AddComponent<Rigidbody>();
        innerBody.useGravity = false;
        var capsule = inner.AddComponent<CapsuleCollider>();
        // A capsule 1.8 tall centred at 0.9 spans from the feet at 0 to the head at 1.8.
        capsule.center = new Vector3(0, 0.9f, 0);
        capsule.radius = 0.2f;
        capsule.height = 1.8f;
        var pelvis = Node("Pelvis", inner.transform, typeof(Rigidbody)).GetComponent<Rigidbody>();
        pelvis.isKinematic = true;
        pelvis.transform.localPosition = new Vector3(0, 1, 0);
        // The hands sit at (0, 1.9, 0.1), the same vector the swing animation gets below as
        // actorPositionOffset, so the two must change together.
        var hands = Box("Hands", inner.transform, new Vector3(0, 1.9f, 0.1f), new Vector3(0.5f, 0.3f, 0.4f));
        var handBody = hands.AddComponent<Rigidbody>();
        handBody.useGravity = false;
        handBody.isKinematic = true;
        Box("Feet", inner.transform, new Vector3(0, 0.1f, 0), new Vector3(0.3f, 0.2f, 0.3f));
        var mesh = Node("Mesh", inner.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        mesh.sharedMaterial = new Material { name = "Character" + id };

        var anims = new List<AnimationBase>();
        // The array order is the MoveType order: index i becomes both moveType and layerIndex, and
        // anims[(int)MoveType.swing] below relies on it, so inserting a type shifts every later
        // one.
        var types = new[]
        {
            typeof(RunAnim), typeof(UnbalancedRunAnim), typeof(ClimbUpAnim), typeof(ClimbForwardAnim), typeof(LadderAnim),
            typeof(RopeAnim), typeof(ZiplineAnim), typeof(RampAnim), typeof(SwingAnim), typeof(DanceAnim)
        };
        for (int i = 0; i < types.Length; i++)
        {
            var anim = (AnimationBase)go.AddComponent(types[i]);
            anim.moveType = (MoveType)i;
            anim.layerIndex = i;
            // The run animation blends in and out with 0.1, and every other animation with 0.3.
            anim.startDuration = i == 0 ? 0.1f : 0.3f;
            anim.endDuration = i == 0 ? 0.1f : 0.3f;
            anims.Add(anim);
        }

        ((RunAnim)anims[0]).runAnimSmoothness = 0.05f;
        // The swing animation gets the hands' kinematic body as its hand collider.
        Set(anims[(int)MoveType.swing], "handColliders", new List<Rigidbody> { handBody });
        Set(anims[(int)MoveType.swing], "actorPositionOffset", new Vector3(0, 1.9f, 0.1f));

        var animController = go.AddComponent<AnimController>();
        animController.pelvis = pelvis;
        // anims, innerRigid and innerCapsule are written by name through Set, so renaming those
        // fields breaks this at run time.
        Set(animController, "anims", anims);
        Set(animController, "innerRigid", innerBody);
        Set(animController, "innerCapsule", capsule);
        var character = go.AddComponent<CharacterBase>();
        character.characterId = id;
        character.animController = animController;
        character.meshRenderer = mesh;
        return character;
    }

    /// <summary>
    /// Places six bonus actors in two rows of three: x = (i % 3 - 1) * 0.8 gives -0.8, 0 and 0.8,
    /// and integer division makes z 0 for i 0 to 2 and -0.8 for i 3 to 5. All of them share one
    /// material, which the controller also receives.
    /// </summary>
    private static BonusLevelCharactersController BuildBonusCrowd(Transform parent)
    {
        var finder = Node("PositionFinder", parent).AddComponent<PositionFinder>();
        var crowd = Node("BonusActors", parent);
        var material = new Material { name = "BonusActor" };
        var bonusActors = new List<ActorControllerBase>();
        for (int i = 0; i < 6; i++)
        {
            var actor = BuildActor("BonusActor" + i, crowd.transform, typeof(BonusLevelActor), 0, 0);
            actor.gameObject.AddComponent<ActorCollision>();
            actor.transform.localPosition = new Vector3((i % 3 - 1) * 0.8f, 0, -(i / 3) * 0.8f);
            actor.characters[0].meshRenderer.sharedMaterial = material;
            bonusActors.Add(actor);
        }

        // The finder gets the crowd object before FillPoints and FillPlayers run, so the actors
        // must already exist at this point.
        Set(finder, "bonusActors", crowd);
        finder.FillPoints();
        finder.FillPlayers();
        var controller = Node("BonusLevelCharactersController", parent).AddComponent<BonusLevelCharactersController>();
        controller.allActors = bonusActors;
        controller.bonusActorMaterial = material;
        return controller;
    }

    private static T Ui<T>(string name, Transform parent) where T : Component => Node(name, parent, typeof(T)).GetComponent<T>();

    private static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var label = Ui<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Each button gets a TextMeshProUGUI child named after it with Label added, e.g.
    /// OpenStoreButtonLabel.
    /// </summary>
    private static Button Button(string name, Transform parent, string label)
    {
        var button = Ui<Button>(name, parent);
        Text(name + "Label", button.transform, label);
        return button;
    }

    private static Image Image(string name, Transform parent, float width = 100, float height = 100)
    {
        var image = Ui<Image>(name, parent);
        image.rectTransform.sizeDelta = new Vector2(width, height);
        return image;
    }

    private static Sprite BlankSprite(float width, float height) => new Sprite { rect = new Rect(0, 0, width, height) };

    /// <summary>
    /// Builds the canvas content in order: banner, loading panel, progress bar, the UiManager
    /// object with the panels under it, the rate-us panel, and last the button listeners, which
    /// need the UiManager component.
    /// </summary>
    private static void BuildUi(Transform parent, AdManager adManager, BonusLevelCharactersController bonus)
    {
        var canvas = Node("Canvas", parent, typeof(Canvas)).transform;
        // The banner is 1080 wide and 0 high, and hidden from the start.
        adManager.bannerBackgroundGo = Image("BannerBackground", canvas, 1080, 0);
        adManager.bannerBackgroundGo.gameObject.SetActive(false);

        // LoadingPanel has a CanvasGroup, so GameHost's alpha and input checks apply to it and its
        // children.
        var loading = Node("LoadingPanel", canvas, typeof(CanvasGroup), typeof(LoadingPanel)).GetComponent<LoadingPanel>();
        loading.bgColor = Image("Background", loading.transform);
        loading.loadingText = Text("LoadingText", loading.transform);
        loading.loadingBarImage = Image("LoadingBar", loading.transform, 600, 40);

        var progressBar = Node("ProgressBar", canvas).AddComponent<ProgressBarScript>();
        progressBar.progressBarBg = Image("ProgressBarBackground", progressBar.transform, 800, 40);
        progressBar.emptyBarParent = Node("EmptyBars", progressBar.transform, typeof(HorizontalLayoutGroup)).GetComponent<RectTransform>();
        progressBar.filledBarParent = Node("FilledBars", progressBar.transform, typeof(HorizontalLayoutGroup)).GetComponent<RectTransform>();
        progressBar.progressBarPartSprite = BlankSprite(100, 40);
        progressBar.currentLevelText = Text("SeasonText", progressBar.transform);
        progressBar.nextLevelText = Text("NextSeasonText", progressBar.transform);
        progressBar.fillBarAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        var uiCamera = Node("UiCamera", parent, typeof(Camera)).GetComponent<Camera>();
        // The UiManager object also parents every panel; its component is added only after all the
        // panels exist.
        var uiManagerObject = Node("UiManager", canvas);
        var panels = uiManagerObject.transform;

        var mainMenu = Node("MainMenuUi", panels, typeof(MainMenuUi)).GetComponent<MainMenuUi>();
        mainMenu.progressBarScript = progressBar.gameObject;
        mainMenu.bonusLevelTitle = Text("BonusLevelTitle", mainMenu.transform, "BONUS LEVEL").gameObject;
        // MainPanel's CanvasGroup governs the tap-to-start trigger, nickname field, store, gold
        // and settings controls under it.
        mainMenu.mainPanel = Node("MainPanel", mainMenu.transform, typeof(CanvasGroup));
        // TapToStart is an EventTrigger, not a Button; GameHost presses it by running its
        // PointerDown entries.
        mainMenu.tapToStartTrigger = Ui<EventTrigger>("TapToStart", mainMenu.mainPanel.transform);
        Text("TapToStartLabel", mainMenu.tapToStartTrigger.transform, "Tap to start");
        mainMenu.nickNameInputField = Ui<TMP_InputField>("NicknameInput", mainMenu.mainPanel.transform);
        mainMenu.openStoreButton = Button("OpenStoreButton", mainMenu.mainPanel.transform, "Store");
        mainMenu.goldText = Text("GoldText", mainMenu.mainPanel.transform);
        var settingsButton = Button("SettingsButton", mainMenu.mainPanel.transform, "Settings");
        // StorePanel has no CanvasGroup; GameHost reads whether it is shown from
        // StoreManager.storePanel being active in the hierarchy.
        var storePanel = Node("StorePanel", mainMenu.transform);
        mainMenu.closeStoreButton = Button("CloseStoreButton", storePanel.transform, "Close");
        BuildStore(parent, storePanel, bonus);

        var searching = Node("SearchingUi", panels, typeof(SearchingUi)).GetComponent<SearchingUi>();
        searching.searchingText = Text("SearchingText", searching.transform);
        searching.tipText = Text("TipText", searching.transform);
        searching.loadingBar = Image("SearchingBar", searching.transform, 600, 30);
        // The search platform lies under the scene root, not the canvas. It holds four display
        // actors, each with characters 0 and 1, a bare ActorControllerBase, a world-space
        // TextMeshPro name label and its own platform.
        searching.searchPlatform = Node("SearchPlatform", parent);
        searching.players = new List<SearchingPlayer>();
        searching.playerPlatforms = new List<GameObject>();
        for (int i = 0; i < 4; i++)
        {
            var display = BuildActor("SearchingPlayer" + i, searching.searchPlatform.transform, typeof(ActorControllerBase), 0, 0, 1);
            var searchingPlayer = display.gameObject.AddComponent<SearchingPlayer>();
            searchingPlayer.actor = display;
            searchingPlayer.playerName = Ui<TextMeshPro>("PlayerName" + i, display.transform);
            searching.players.Add(searchingPlayer);
            searching.playerPlatforms.Add(Node("Platform" + i, searching.searchPlatform.transform, typeof(MeshRenderer)));
        }

        var bonusLoading = Node("BonusLoadingUi", panels, typeof(BonusLoadingUi)).GetComponent<BonusLoadingUi>();
        bonusLoading.loadingBar = Image("BonusLoadingBar", bonusLoading.transform, 600, 30).rectTransform;
        bonusLoading.bonusLetters = "BONUS".Select((letter, i) => (Transform)Text("Letter" + i, bonusLoading.transform, letter.ToString()).transform).ToList();
        bonusLoading.bonusAnimCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        bonusLoading.levelText = Text("BonusLevelText", bonusLoading.transform, "BONUS LEVEL").rectTransform;

        var gamePlay = Node("GamePlayUi", panels, typeof(GamePlayUi)).GetComponent<GamePlayUi>();
        gamePlay.scoreText = Text("ScoreText", gamePlay.transform);
        gamePlay.currentLevelText = Text("CurrentLevelText", gamePlay.transform);
        gamePlay.nextLevelText = Text("NextLevelText", gamePlay.transform);
        gamePlay.levelBarImage = Image("LevelBar", gamePlay.transform, 600, 20);
        gamePlay.countDownImage = Image("CountDown", gamePlay.transform);
        gamePlay.countDownSprites = Enumerable.Range(0, 4).Select(i => BlankSprite(200, 200)).ToList();
        gamePlay.holdToRunText = Text("HoldToRunText", gamePlay.transform, "Hold to run");

        var levelCompleted = Node("LevelCompletedUi", panels, typeof(LevelCompletedUi)).GetComponent<LevelCompletedUi>();
        levelCompleted.progressBarScript = progressBar;
        levelCompleted.tryAgainButton = Button("TryAgainButton", levelCompleted.transform, "Try Again");
        levelCompleted.tryAgainWithVideoButton = Button("TryAgainWithVideoButton", levelCompleted.transform, "Try Again (video)");
        levelCompleted.nextLevelButton = Button("NextLevelButton", levelCompleted.transform, "Next Level");
        levelCompleted.exitButton = Button("ExitButton", levelCompleted.transform, "Exit");
        levelCompleted.completeSeasonButton = Button("CompleteSeasonButton", levelCompleted.transform, "Complete Season");
        levelCompleted.triangle = Image("Triangle", levelCompleted.transform, 20, 20).rectTransform;
        levelCompleted.earnedGoldPanel = Node("EarnedGoldPanel", levelCompleted.transform);
        levelCompleted.earnedGoldText = Text("EarnedGoldText", levelCompleted.earnedGoldPanel.transform);
        // The leaderboard panel is taken from the component as created and filled in place; items
        // are appended to its existing list.
        var board = levelCompleted.leaderboardPanel;
        board.leaderBoardLayout = Ui<VerticalLayoutGroup>("Leaderboard", levelCompleted.transform);
        // The cast holds because the layout group gives the object a RectTransform; Image does the
        // same for each item below.
        board.leaderBoard = (RectTransform)board.leaderBoardLayout.transform;
        for (int i = 0; i < 4; i++)
        {
            var item = Node("LeaderboardItem" + i, board.leaderBoard, typeof(Image), typeof(LeaderboardItem)).GetComponent<LeaderboardItem>();
            ((RectTransform)item.transform).sizeDelta = new Vector2(600, 80);
            item.rankText = Text("Rank" + i, item.transform);
            item.playerNameText = Text("Name" + i, item.transform);
            item.crownImage = Image("Crown" + i, item.transform);
            item.skullImage = Image("Skull" + i, item.transform);
            item.strikeThrough = Image("StrikeThrough" + i, item.transform);
            board.leaderBoardItems.Add(item);
        }

        var bonusFinish = Node("BonusFinishUi", panels, typeof(BonusFinishUi)).GetComponent<BonusFinishUi>();
        bonusFinish.goldCountText = Text("BonusGoldText", bonusFinish.transform);
        bonusFinish.actorCountText = Text("SurvivorsText", bonusFinish.transform);
        bonusFinish.goldPerActorText = Text("GoldPerActorText", bonusFinish.transform);
        bonusFinish.raceAgainButton = Button("RaceAgainButton", bonusFinish.transform, "Race Again");
        bonusFinish.exitButton = Button("BonusExitButton", bonusFinish.transform, "Exit");

        var settings = Node("SettingsPanel", panels, typeof(SettingsPanel)).GetComponent<SettingsPanel>();
        var backButton = Button("BackButton", settings.transform, "Back");

        // Added last, to the object that holds the panels, with every reference set while the root
        // is still inactive.
        var uiManager = uiManagerObject.AddComponent<UiManager>();
        uiManager.uiCamera = uiCamera;
        uiManager.mainMenuUi = mainMenu;
        uiManager.searchingUi = searching;
        uiManager.bonusLoadingUi = bonusLoading;
        uiManager.gamePlayUi = gamePlay;
        uiManager.levelCompletedUi = levelCompleted;
        uiManager.bonusCompletedUi = bonusFinish;
        uiManager.settingsPanel = settings;
        // RateUsPanel is a direct child of the canvas and starts hidden; GameHost reports it as
        // RateUs while it is active.
        uiManager.rateUsPanel = Node("RateUsPanel", canvas);
        var rateButton = Button("RateButton", uiManager.rateUsPanel.transform, "Rate");
        var laterButton = Button("LaterButton", uiManager.rateUsPanel.transform, "Later");
        uiManager.rateUsPanel.SetActive(false);

        // Settings opens the settings panel and Back returns to the previous one; Rate calls
        // GoToStorePage and Later hides the rate-us panel.
        settingsButton.onClick.AddListener(() => uiManager.ShowPanel(UiManager.UiPanelType.Settings));
        backButton.onClick.AddListener(() => uiManager.ShowPanel(UiManager.UiPanelType.Previous));
        rateButton.onClick.AddListener(uiManager.GoToStorePage);
        laterButton.onClick.AddListener(() => uiManager.rateUsPanel.SetActive(false));
    }

    /// <summary>
    /// Seven items: characters 0 and 1, skins 0 to 2 with a texture and shirt color each, and
    /// finish dances 0 and 5; id 0 of each type costs nothing.
    /// </summary>
    private static void BuildStore(Transform parent, GameObject storePanel, BonusLevelCharactersController bonus)
    {
        var store = Node("StoreManager", parent).AddComponent<StoreManager>();
        store.storePanel = storePanel;
        store.bonusLevelCharactersController = bonus;
        store.items = new List<StoreItem>
        {
            new StoreItem { type = StoreItemType.Character, id = 0, price = 0 },
            new StoreItem { type = StoreItemType.Character, id = 1, price = 100 },
            new StoreItem { type = StoreItemType.SkinTexture, id = 0, price = 0, texture = new Texture2D { name = "Skin0" }, shirtColor = Color.red },
            new StoreItem { type = StoreItemType.SkinTexture, id = 1, price = 30, texture = new Texture2D { name = "Skin1" }, shirtColor = Color.blue },
            new StoreItem { type = StoreItemType.SkinTexture, id = 2, price = 500, texture = new Texture2D { name = "Skin2" }, shirtColor = Color.green },
            new StoreItem { type = StoreItemType.FinishDance, id = 0, price = 0 },
            new StoreItem { type = StoreItemType.FinishDance, id = 5, price = 40 }
        };
        // Each item gets a button under StorePanel named from its type and id, e.g.
        // StoreSkinTexture1 labelled "SkinTexture 1: 30".
        foreach (var item in store.items)
            item.button = Button($"Store{item.type}{item.id}", storePanel.transform, $"{item.type} {item.id}: {item.price}");
    }
}
