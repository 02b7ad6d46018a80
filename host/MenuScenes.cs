using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The builders of the menu scenes: LoadingScreen (the loader and the persistent singletons),
/// Menu, CampaignMap and Garage. Each makes what the Unity scene would hold: objects, components,
/// serialized references, children found by name and button listeners.
/// </summary>
public static class MenuScenes
{
    /// <summary>
    /// The campaign levels, in order: one a progress step (GameManager.PlayerProgress goes up to
    /// 21); BattleScenes registers scenes of these names.
    /// </summary>
    public static readonly string[] CampaignLevels = Enumerable.Range(1, 21).Select(i => "Level" + i).ToArray();

    static readonly string[] CarNames = { "Fighter", "Berserk", "Heavy" };

    public static void Register()
    {
        SceneManager.AddBuilder("LoadingScreen", BuildLoadingScreen);
        SceneManager.AddBuilder("Menu", BuildMenu);
        SceneManager.AddBuilder("CampaignMap", BuildCampaignMap);
        SceneManager.AddBuilder("Garage", BuildGarage);
    }

    // ------------------------------------------------------------------------------------------
    // LoadingScreen

    /// <summary>
    /// The first scene: the loader with its gate, progress bar and gear wheels, and the singletons
    /// that every later scene uses. MCSceneLoadingManager.Start then loads "Menu".
    /// </summary>
    static void BuildLoadingScreen()
    {
        // The loader keeps its root (and so the gate) across scenes with DontDestroyOnLoad.
        Transform canvas = Canvas("LoadingCanvas");
        MCSceneLoadingManager loader = canvas.gameObject.AddComponent<MCSceneLoadingManager>();

        LoadingGate gate = SceneKit.Ui("LoadingGate", canvas).AddComponent<LoadingGate>();
        gate.doorLeft = Door("DoorLeft", gate.transform);
        gate.doorRight = Door("DoorRight", gate.transform);
        loader.gate = gate;

        // LoadingProgressBar takes the first Image below it as the bar.
        GameObject progress = SceneKit.Ui("ProgressBar", canvas);
        Image("Fill", progress.transform);
        loader.progressBar = progress.AddComponent<LoadingProgressBar>();

        loader.loadingWheel1 = GearWheel("GearWheel1", canvas, GearWheelAnim.Dir.Left);
        loader.loadingWheel2 = GearWheel("GearWheel2", canvas, GearWheelAnim.Dir.Right);

        MCInput input = SceneKit.Add<MCInput>("MCInput");
        input.type = Host.InputType;

        BuildMusicManager();

        GameManager gameManager = SceneKit.Add<GameManager>("GameManager");
        gameManager.CampaignLevelNames = new List<string>(CampaignLevels);
        gameManager.CampaignLevelImages = new List<Sprite>();
        foreach (string level in CampaignLevels)
            gameManager.CampaignLevelImages.Add(SceneKit.Sprite(level + "Image"));

        SceneKit.Add<GarageData>("GarageData");
    }

    /// <summary>
    /// A loading door: an Animator with the states "Open"/"Close" and the closing sound; the end of
    /// "Close" calls GateDoor.OnCloseFinished, the clip's animation event.
    /// </summary>
    static GameObject Door(string name, Transform parent)
    {
        GameObject door = SceneKit.Ui(name, parent);
        door.AddComponent<Image>();
        GateDoor gateDoor = door.AddComponent<GateDoor>();
        door.AddComponent<Animator>().Played = state => { if (state == "Close") gateDoor.OnCloseFinished(); };
        gateDoor.onCloseAudioClip = SceneKit.Clip(name + "Close");
        return door;
    }

    static GearWheelAnim GearWheel(string name, Transform parent, GearWheelAnim.Dir dir)
    {
        GameObject go = SceneKit.Ui(name, parent);
        go.AddComponent<Image>();
        GearWheelAnim wheel = go.AddComponent<GearWheelAnim>();
        wheel.dir = dir;
        return wheel;
    }

    /// <summary>
    /// MCMusicManager: its own AudioSource plays the effects, the children "AudioSource0" and
    /// "AudioSource1" crossfade the music; a clip for every MusicID and SoundID.
    /// </summary>
    static void BuildMusicManager()
    {
        GameObject go = SceneKit.Go("MCMusicManager", null, typeof(AudioSource));
        SceneKit.Go("AudioSource0", go.transform, typeof(AudioSource));
        SceneKit.Go("AudioSource1", go.transform, typeof(AudioSource));
        MCMusicManager music = go.AddComponent<MCMusicManager>();
        music.AudioSourceKlikJ = SceneKit.Clip("KlikJ");
        music.AudioSourceKlikB = SceneKit.Clip("KlikB");
        music.AudioSourceAccept = SceneKit.Clip("Accept");

        MCMusicManager.MusicID[] musicIds =
        {
            MCMusicManager.MusicID.MainMenu, MCMusicManager.MusicID.ComicsAndLevelChoose,
            MCMusicManager.MusicID.Gameplay, MCMusicManager.MusicID.GameplayBoss
        };
        music.MusicDatas = new MCMusicManager.MusicClipData[musicIds.Length];
        for (int i = 0; i < musicIds.Length; i++)
            music.MusicDatas[i] = new MCMusicManager.MusicClipData { id = musicIds[i], clip = SceneKit.Clip("Music" + musicIds[i]) };

        music.SoundDatas = new[]
        {
            new MCMusicManager.SoundData { id = MCMusicManager.SoundID.StartEngine, clip = SceneKit.Clip("StartEngine") },
            new MCMusicManager.SoundData { id = MCMusicManager.SoundID.TutorialWrong, clip = SceneKit.Clip("TutorialWrong") }
        };
    }

    // ------------------------------------------------------------------------------------------
    // Menu

    /// <summary>
    /// The main menu: the sliding main-menu popup with its buttons, the audio toggles, and the
    /// skirmish, rulebook, credits and controls panels (one shown at a time by GameMenu).
    /// </summary>
    static void BuildMenu()
    {
        EventSystem eventSystem = NewEventSystem();
        Transform canvas = Canvas("MenuCanvas");
        GameMenu menu = canvas.gameObject.AddComponent<GameMenu>();
        menu.eventSystem = eventSystem;
        menu.backgroundBW = Image("BackgroundBW", canvas);
        menu.backgroundColor = Image("BackgroundColor", canvas);

        SkirmishPanel skirmish = BuildSkirmishPanel(canvas, menu);
        RulebookPanel rulebook = BuildRulebookPanel(canvas, menu);
        menu.skirmishPanel = skirmish;
        menu.rulebookPanel = rulebook;

        menu.creditsPanel = InfoPanel("CreditsPanel", canvas, menu, "Credits",
            "Game design and code: the original team", "Art and music: the original artists", "Thanks for playing!");
        menu.CreditsBackButton = menu.creditsPanel.transform.Find("Back").GetComponent<ButtonSounds>();
        menu.controlsPanel = InfoPanel("ControlsPanel", canvas, menu, "Controls",
            "Left click: select a car, a square or a button", "Right drag: move the camera",
            "Mouse wheel: zoom", "Middle click: cancel");

        // The main menu: its buttons sit on the sliding popup.
        GameObject menuPanel = SceneKit.Ui("MenuPanel", canvas);
        menu.menuPanel = menuPanel;
        SceneKit.Text("GameTitle", menuPanel.transform, "Main menu");
        MainMenuPopup popup = Popup<MainMenuPopup>("MainMenuPopup", menuPanel.transform);
        menu.mainMenuPopup = popup;
        Button singlePlayer = MenuButton("SinglePlayer", popup.transform, menu.SinglePlayer, "Single player");
        Button skirmishButton = MenuButton("Skirmish", popup.transform, () => menu.ShowPanel(skirmish.gameObject), "Skirmish");
        skirmishButton.onClick.AddListener(skirmish.ShowButtonOnClick);
        Button rulebookButton = MenuButton("Rulebook", popup.transform, () => menu.ShowPanel(rulebook.gameObject), "Rulebook");
        rulebookButton.onClick.AddListener(rulebook.ShowButtonOnClick);
        MenuButton("Credits", popup.transform, menu.Credits, "Credits");
        MenuButton("Controls", popup.transform, menu.Controls, "Controls");
        MenuButton("Exit", popup.transform, menu.Exit, "Exit");
        popup.m_FirstSelected = singlePlayer;
        SceneKit.Serialized(menu, "m_firstSelectedItem", singlePlayer);

        // The audio toggles; GameMenu.Awake writes their labels from the saved options.
        GameObject audio = SceneKit.Ui("AudioSettings", canvas);
        menu.audioSettings = audio;
        menu.musicOnOffText = MenuButton("Music", audio.transform, menu.ChangeMusicSetting).GetComponentInChildren<Text>();
        menu.sfxOnOffText = MenuButton("Sound", audio.transform, menu.ChangeGameSoundSetting).GetComponentInChildren<Text>();
    }

    /// <summary>Skirmish setup: a Human/AI button per driver, the map choice, Play and Back.</summary>
    static SkirmishPanel BuildSkirmishPanel(Transform canvas, GameMenu menu)
    {
        GameObject go = SceneKit.Ui("SkirmishPanel", canvas);
        SkirmishPanel panel = go.AddComponent<SkirmishPanel>();
        panel.m_gameMenu = menu;
        SceneKit.Text("SkirmishTitle", go.transform, "Skirmish");

        SceneKit.Text("Driver0Label", go.transform, "Driver 1");
        panel.Player0Button = MenuButton("Player0", go.transform, panel.Player0ButtonOnClick, "Human");
        SceneKit.Text("Driver1Label", go.transform, "Driver 2");
        panel.Player1Button = MenuButton("Player1", go.transform, panel.Player1ButtonOnClick, "AI");

        panel.MapThumbnailImage = Image("MapThumbnail", go.transform);
        panel.MapNameText = SceneKit.Text("MapName", go.transform);
        panel.PrevMapButton = MenuButton("PrevMap", go.transform, panel.PrevMapButtonOnClick, "<");
        panel.NextMapButton = MenuButton("NextMap", go.transform, panel.NextMapButtonOnClick, ">");
        panel.prevMapButton = panel.PrevMapButton;
        panel.nextMapButton = panel.NextMapButton;

        panel.PlayButton = MenuButton("Play", go.transform, panel.PlayButtonOnClick, "Play");
        panel.MenuButton = BackButton(go.transform, panel.BackButtonOnClick);

        panel.skirmishMapDatas = new List<SkirmishMapData>
        {
            SkirmishMap("DesertRing", "Desert Ring", "Skirmish1"),
            SkirmishMap("ScrapYard", "Scrap Yard", "Skirmish2")
        };
        SceneKit.Serialized(panel, "m_firstSelectedItem", panel.Player0Button);

        go.SetActive(false);
        return panel;
    }

    static SkirmishMapData SkirmishMap(string assetName, string title, string scene)
    {
        SkirmishMapData map = SceneKit.Asset<SkirmishMapData>(assetName);
        map.Title = title;
        map.Thumbnail = SceneKit.Sprite(assetName + "Thumbnail");
        map.SceneToLoad = scene;
        return map;
    }

    /// <summary>The rulebook: three RulebookPage children of PagesRoot, paged by PrevPage/NextPage.</summary>
    static RulebookPanel BuildRulebookPanel(Transform canvas, GameMenu menu)
    {
        string[,] rules =
        {
            { "Driving", "Each turn a car keeps its speed: it lands one square around the point its last move leads to." },
            { "Shooting", "A gun fires at an enemy inside its field of fire. Armour at the front, sides and rear takes off damage." },
            { "Winning", "Destroy every enemy car, or reach the finish when the level has one." }
        };

        GameObject go = SceneKit.Ui("RulebookPanel", canvas);
        RulebookPanel panel = go.AddComponent<RulebookPanel>();
        panel.m_gameMenu = menu;
        SceneKit.Text("RulebookTitle", go.transform, "Rulebook");

        panel.PagesRoot = SceneKit.Ui("Pages", go.transform).transform;
        for (int i = 0; i < rules.GetLength(0); i++)
        {
            GameObject page = SceneKit.Ui("Page" + (i + 1), panel.PagesRoot);
            page.AddComponent<RulebookPage>();
            SceneKit.Text("Page" + (i + 1) + "Title", page.transform, rules[i, 0]);
            SceneKit.Text("Page" + (i + 1) + "Text", page.transform, rules[i, 1]);
        }

        panel.PrevRuleButton = MenuButton("PrevPage", go.transform, panel.PrevRuleButtonOnClick, "<");
        panel.NextRuleButton = MenuButton("NextPage", go.transform, panel.NextRuleButtonOnClick, ">");
        panel.BackToMenuButton = BackButton(go.transform, panel.BackToMenuButtonOnClick);

        go.SetActive(false);
        return panel;
    }

    /// <summary>A static panel of texts with a Back button to the main menu (credits, controls).</summary>
    static GameObject InfoPanel(string name, Transform canvas, GameMenu menu, string title, params string[] lines)
    {
        GameObject go = SceneKit.Ui(name, canvas);
        SceneKit.Text(name + "Title", go.transform, title);
        for (int i = 0; i < lines.Length; i++)
            SceneKit.Text(name + "Line" + (i + 1), go.transform, lines[i]);
        BackButton(go.transform, menu.BackToMenu);
        go.SetActive(false);
        return go;
    }

    // ------------------------------------------------------------------------------------------
    // CampaignMap

    /// <summary>
    /// The campaign map: a button per level (TempMenuButton; GameManager unlocks them by progress),
    /// the level popup with Play, the garage, story book and menu buttons, and the story book.
    /// </summary>
    static void BuildCampaignMap()
    {
        EventSystem eventSystem = NewEventSystem();
        Transform canvas = Canvas("MapCanvas");
        MapScript map = canvas.gameObject.AddComponent<MapScript>();
        canvas.gameObject.AddComponent<MusicChanger>();
        map.m_eventSystem = eventSystem;
        Image("MapBackground", canvas);
        map.LevelLabel = SceneKit.Text("LevelLabel", canvas);

        map.LevelButtons = new Button[CampaignLevels.Length];
        for (int i = 0; i < CampaignLevels.Length; i++)
        {
            Button level = MenuButton(CampaignLevels[i], canvas, null);
            level.onClick.AddListener(() => map.StartLoadMap(level));
            TempMenuButton temp = level.gameObject.AddComponent<TempMenuButton>();
            temp.SceneName = CampaignLevels[i];
            temp.MapIndex = i;
            map.LevelButtons[i] = level;
        }

        // The garage button shows the free upgrade points and pulses while one can be spent.
        Button garage = MenuButton("Garage", canvas, map.LoadGarage);
        map.GarageButton = garage.gameObject;
        map.GarageButtonSounds = garage.GetComponent<ButtonSounds>();
        GarageButton garageButton = garage.gameObject.AddComponent<GarageButton>();
        Text scrap = SceneKit.Text("ScrapIndicator", garage.transform);
        SceneKit.Serialized(garageButton, "m_ScrapIndicator", scrap);
        ScriptedAnimation(garage.gameObject, "MapGarageButton");
        ScriptedAnimation(scrap.gameObject, "MapGarageText");

        map.StoryBookButton = MenuButton("StoryBook", canvas, map.OnStoryBook, "Story book");
        map.MenuButton = MenuButton("Menu", canvas, map.LoadMenuScene).GetComponent<ButtonSounds>();

        // The level popup: its window lies on the backdrop, which SlideablePopup shows only
        // while the popup is open. Close stands for the pad's Down.
        GameObject popupRoot = SceneKit.Ui("CampaignMapPopup", canvas);
        CampaignMapPopup popup = popupRoot.AddComponent<CampaignMapPopup>();
        Image backdrop = Image("Backdrop", popupRoot.transform);
        backdrop.color = new Color(0f, 0f, 0f, 0.6f);
        GameObject window = SceneKit.Ui("Window", backdrop.transform);
        SetPopup(popup, (RectTransform)window.transform);
        SceneKit.Serialized(popup, "m_Backdrop", backdrop);
        SceneKit.Serialized(popup, "m_BackdropAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        SceneKit.Serialized(popup, "m_MapImage", Image("LevelImage", window.transform));
        SceneKit.Serialized(popup, "m_Title", SceneKit.Text("LevelTitle", window.transform));
        Button play = MenuButton("Play", window.transform, popup.PlayLevel);
        SceneKit.Serialized(popup, "m_PlayButton", play);
        popup.m_FirstSelected = play;
        MenuButton("Close", window.transform, popup.Hide);
        map.m_CampaignMapPopup = popup;

        map.storyBook = BuildStoryBook(canvas);

        // Last root, so it outlives the animated components that deregister when the scene goes.
        SceneKit.Add<AnimatedUIController>("AnimatedUIController");
    }

    /// <summary>The story book: one page per campaign level, turned by NextPage.</summary>
    static StoryBook BuildStoryBook(Transform canvas)
    {
        string[] story =
        {
            "The roads belong to the gangs now. You steal your first Fighter and head for the desert.",
            "The Scavengers want their car back. You keep it, and take two of theirs.",
            "In a scrap yard an old mechanic offers to fix up your cars, for a price.",
            "The Nomads ride in Berserks, wedges of steel made for ramming.",
            "A Heavy blocks the only bridge. Somebody has to move it."
        };

        GameObject go = SceneKit.Ui("StoryBookPanel", canvas);
        StoryBook book = go.AddComponent<StoryBook>();
        book.pages = new List<GameObject>();
        for (int i = 0; i < story.Length; i++)
        {
            GameObject page = SceneKit.Ui("StoryPage" + (i + 1), go.transform);
            SceneKit.Text("StoryPage" + (i + 1) + "Text", page.transform, story[i]);
            book.pages.Add(page);
        }
        MenuButton("NextPage", go.transform, book.Next, ">");
        go.SetActive(false);
        return book;
    }

    /// <summary>A SCRIPTED looping pulse that AnimatedUIController plays by its unique name.</summary>
    static void ScriptedAnimation(GameObject go, string uniqueName)
    {
        AnimatedUIComponent anim = go.AddComponent<AnimatedUIComponent>();
        SceneKit.Serialized(anim, "m_AnimationStartType", AnimatedUIComponent.AnimationStartType.SCRIPTED);
        SceneKit.Serialized(anim, "m_AnimationEndType", AnimatedUIComponent.AnimationEndType.LOOP);
        SceneKit.Serialized(anim, "m_UniqueName", uniqueName);
        SceneKit.Serialized(anim, "m_AnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
        SceneKit.Serialized(anim, "m_ForceElementOnTop", false);
        SceneKit.Serialized(anim, "m_TargetScale", new Vector3(1.1f, 1.1f, 1f));
    }

    // ------------------------------------------------------------------------------------------
    // Garage

    /// <summary>
    /// The garage: a column per car type, a row per panel (description, upgrades, stats), the big
    /// car pictures, the stats of the chosen car and the buttons that spend and refund points.
    /// </summary>
    static void BuildGarage()
    {
        NewEventSystem();
        Transform canvas = Canvas("GarageCanvas");
        GarageScript garage = canvas.gameObject.AddComponent<GarageScript>();
        garage.AudioClipAddUpgrPoint = SceneKit.Clip("AddUpgrPoint");
        garage.AudioClipRemoveUpgrPoint = SceneKit.Clip("RemoveUpgrPoint");
        garage.UpgradeBorderActive = SceneKit.Sprite("UpgradeBorderActive");
        garage.UpgradeBorderInactive = SceneKit.Sprite("UpgradeBorderInactive");

        // Columns: the car types; each button has a "CarIcon" child.
        UnityAction[] selectColumn = { garage.SelectColumn0, garage.SelectColumn1, garage.SelectColumn2 };
        garage.ColumnMarker = Image("ColumnMarker", canvas);
        garage.ColumnButtons = new Button[CarNames.Length];
        garage.BigCarPics = new Image[CarNames.Length];
        for (int i = 0; i < CarNames.Length; i++)
        {
            Button column = MenuButton("Column" + i, canvas, selectColumn[i], CarNames[i]);
            Image("CarIcon", column.transform).sprite = SceneKit.Sprite(CarNames[i] + "Icon");
            garage.ColumnButtons[i] = column;

            Image picture = Image("BigCarPic" + i, canvas);
            picture.sprite = SceneKit.Sprite(CarNames[i] + "Picture");
            picture.gameObject.AddComponent<BigCarPictureScript>();
            picture.gameObject.SetActive(i == 0);
            garage.BigCarPics[i] = picture;
        }
        garage.ColumnTitle = SceneKit.Text("ColumnTitle", canvas, "fighter");

        // Rows: the panels; only the chosen one is shown.
        string[] rowNames = { "Description", "Upgrades", "Stats" };
        UnityAction[] selectRow = { () => garage.SelectRow0(), () => garage.SelectRow1(), () => garage.SelectRow2() };
        garage.RowMarker = Image("RowMarker", canvas);
        garage.RowButtons = new Button[rowNames.Length];
        for (int i = 0; i < rowNames.Length; i++)
            garage.RowButtons[i] = MenuButton("Row" + i, canvas, selectRow[i], rowNames[i]);

        // Free points: icon 0 when some are left, icon 1 when none.
        garage.UpgradePointsIcon = new[] { Image("PointsAvailableIcon", canvas), Image("NoPointsIcon", canvas) };
        garage.UpgradePointsText = SceneKit.Text("UpgradePointsText", canvas, "0");

        // The stats of the chosen car, after its upgrades.
        string[] statNames = { "HitPoints", "FrontArmor", "SideArmor", "RearArmor", "Damage", "Range", "Speed", "Agility" };
        GameObject carStats = SceneKit.Ui("CarStats", canvas);
        garage.StatsText = new Text[statNames.Length];
        for (int i = 0; i < statNames.Length; i++)
            garage.StatsText[i] = SceneKit.Text("Stat" + statNames[i], carStats.transform);

        Image description = Image("DescriptionContent", canvas);
        SceneKit.Text("DescriptionHeading", description.transform, "About the car");
        garage.CenteredContentParent0 = Image("LongDescriptionPanel", canvas);
        garage.LongDescription = SceneKit.Text("LongDescription", garage.CenteredContentParent0.transform);
        garage.UpgradesContent = BuildUpgradesContent(canvas, garage);
        garage.StatsContent = BuildStatsContent(canvas);
        garage.ContentParents = new[] { description, garage.UpgradesContent, garage.StatsContent };

        // Two sprites (active, inactive) per upgrade, four upgrades per car.
        garage.UpgradeIcons = new Sprite[CarNames.Length * 8];
        for (int i = 0; i < garage.UpgradeIcons.Length; i++)
            garage.UpgradeIcons[i] = SceneKit.Sprite(CarNames[i / 8] + "Upgrade" + (i % 8 / 2 + 1) + (i % 2 == 0 ? "Active" : "Inactive"));

        BackButton(canvas, garage.BackToMap);
    }

    /// <summary>
    /// AddPointsBtn, RemovePointsBtn and Upgrade1..4, each with UpgradeName, LongDescription,
    /// UpgradeText and an "Upgrade{i}Btn" border Image holding the "BtnIcon" Image.
    /// </summary>
    static Image BuildUpgradesContent(Transform canvas, GarageScript garage)
    {
        Image content = Image("UpgradesContent", canvas);
        MenuButton("AddPointsBtn", content.transform, garage.AddUpgrPoint, "+");
        MenuButton("RemovePointsBtn", content.transform, garage.RemoveUpgrPoint, "-");
        for (int i = 1; i <= 4; i++)
        {
            GameObject upgrade = SceneKit.Ui("Upgrade" + i, content.transform);
            SceneKit.Text("UpgradeName", upgrade.transform);
            SceneKit.Text("LongDescription", upgrade.transform);
            SceneKit.Text("UpgradeText", upgrade.transform);
            Image border = Image("Upgrade" + i + "Btn", upgrade.transform);
            Image("BtnIcon", border.transform);
        }
        return content;
    }

    /// <summary>Stat1..4, each with StatName, LongDescription, BasicValue, BonusValue and NewValue.</summary>
    static Image BuildStatsContent(Transform canvas)
    {
        Image content = Image("StatsContent", canvas);
        for (int i = 1; i <= 4; i++)
        {
            GameObject stat = SceneKit.Ui("Stat" + i, content.transform);
            foreach (string name in new[] { "StatName", "LongDescription", "BasicValue", "BonusValue", "NewValue" })
                SceneKit.Text(name, stat.transform);
        }
        return content;
    }

    // ------------------------------------------------------------------------------------------
    // Helpers

    /// <summary>A root UI object with a Canvas.</summary>
    static Transform Canvas(string name)
    {
        GameObject go = SceneKit.Go(name, null, typeof(RectTransform));
        go.AddComponent<Canvas>();
        return go.transform;
    }

    /// <summary>The scene's EventSystem with its StandaloneInputModule (MCInput turns them on or off).</summary>
    static EventSystem NewEventSystem()
    {
        GameObject go = SceneKit.Go("EventSystem");
        EventSystem eventSystem = go.AddComponent<EventSystem>();
        go.AddComponent<StandaloneInputModule>();
        return eventSystem;
    }

    static Image Image(string name, Transform parent)
    {
        Image image = SceneKit.Ui(name, parent).AddComponent<Image>();
        image.sprite = SceneKit.Sprite(name);
        return image;
    }

    /// <summary>A button with ButtonSounds; its accept sound plays on click, after the handler.</summary>
    static Button MenuButton(string name, Transform parent, UnityAction onClick, string label = null)
    {
        Button button = SceneKit.Button(name, parent, onClick, label);
        ButtonSounds sounds = button.gameObject.AddComponent<ButtonSounds>();
        button.onClick.AddListener(sounds.PlayOnAccept);
        return button;
    }

    /// <summary>A "Back" button that the pad's Down also presses (MCUIBackButton).</summary>
    static Button BackButton(Transform parent, UnityAction onClick)
    {
        Button button = MenuButton("Back", parent, onClick);
        button.gameObject.AddComponent<MCUIBackButton>();
        return button;
    }

    /// <summary>A slideable popup that slides its own RectTransform.</summary>
    static T Popup<T>(string name, Transform parent) where T : SlideablePopup
    {
        GameObject go = SceneKit.Ui(name, parent);
        T popup = go.AddComponent<T>();
        SetPopup(popup, (RectTransform)go.transform);
        return popup;
    }

    /// <summary>What every SlideablePopup needs: the rect it slides and an ease-in-out slide.</summary>
    static void SetPopup(SlideablePopup popup, RectTransform slidingRect)
    {
        SceneKit.Serialized(popup, "m_PopupRect", slidingRect);
        SceneKit.Serialized(popup, "m_PopupAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
    }
}
