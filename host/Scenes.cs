/*
 * Builds the game's content in code for the Engine. Register runs once and records factories for
 * the cell, icon, level button and popup assets and for the "mainmenu" and "game" scenes. Each
 * scene function creates objects with Node, Text and Button and stores them in the game
 * components' fields, filling in the references those components read. A button is either handed
 * to a component field or told to send a named message to a target object when clicked. The
 * challenge, bonus and options screens start inactive, so at first only the main menu's buttons
 * are visible.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The engine's part of the game: the assets and the two scenes, built in code from the game's
/// classes with their fields set as the inspector would.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Guards against registering assets and scenes twice when Start runs more than once.
    /// </summary>
    private static bool registered;

    public static void Register()
    {
        if (registered)
        {
            return;
        }
        registered = true;
        Engine.RegisterAsset("Cell", () =>
        {
            var cell = new GameObject("Cell");
            cell.AddComponent<SpriteRenderer>();
            cell.AddComponent<StoneShiftCell>().Dimensions = new Vector2(100f, 100f);
            return cell;
        });
        Engine.RegisterAsset("Icon", () =>
        {
            var icon = new GameObject("Icon");
            icon.AddComponent<SpriteRenderer>();
            return icon;
        });
        Engine.RegisterAsset("LevelObject", () =>
        {
            // A level button carries a number text and a "cleared" check-mark text as children,
            // both wired into LevelObject.
            var levelObject = Button("LevelObject", null);
            var level = levelObject.gameObject.AddComponent<LevelObject>();
            level.button = levelObject;
            level.levelNumTextMesh = Text("Number", levelObject.transform);
            level.checkMark = Text("CheckMark", levelObject.transform, "cleared").gameObject;
            return levelObject.gameObject;
        });
        // The victory screen uses the same layout as an ordinary popup under another name.
        Engine.RegisterAsset("Popup", () => Popup("Popup"));
        Engine.RegisterAsset("VictoryScreen", () => Popup("VictoryScreen"));
        Engine.RegisterScene("mainmenu", MainMenuScene);
        Engine.RegisterScene("game", GameScene);
    }

    private static GameObject Popup(string name)
    {
        // The popup's text and both buttons, each with a child "Label" text, are the fields Host's
        // Render reads when it prints the popup.
        var popup = Node(name, null).AddComponent<Popup>();
        popup.background = Node("Background", popup.transform);
        popup.text = Text("Text", popup.transform);
        popup.button1 = Button("Button1", popup.transform);
        popup.label1 = Text("Label", popup.button1.transform);
        popup.button2 = Button("Button2", popup.transform);
        popup.label2 = Text("Label", popup.button2.transform);
        return popup.gameObject;
    }

    private static void MainMenuScene()
    {
        var menu = Node("MainMenu", null).AddComponent<MainMenu>();
        // PopupManager and SoundManager are created the same way in both scenes through Managers.
        Managers();
        var music = Node("MusicManager", null).AddComponent<MusicManager>();
        music.audioSource = music.gameObject.AddComponent<AudioSource>();
        music.clips = new[] { Resources.Load<AudioClip>("menu") };
        menu.clickShield = Node("ClickShield", menu.transform);
        // One loading text is shared by all three sub-screens and hidden once they are all wired.
        var loading = Text("LoadingScreen", null, "Loading...").gameObject;
        foreach (var name in new[] { "Challenge", "Bonus", "Options", "LightWorld", "DarkWorld" })
        {
            // Each menu button sends "Handle" + name + "Button" to the menu object, e.g. Options
            // sends HandleOptionsButton.
            Button(name, menu.transform, menu.gameObject, "Handle" + name + "Button");
        }

        // Created inactive, so it and everything under it stay out of Visible until the menu shows
        // it.
        var challenge = Node("ChallengeScreen", null, false).AddComponent<ScreenChallenge>();
        var t = challenge.transform;
        menu.screenChallenge = challenge.gameObject;
        challenge.loadingScreen = loading;
        challenge.backButton = Button("Back", t);
        challenge.buttonsContainer = Node("Levels", t).transform;
        challenge.hideContainer = Node("Unlocked", t).transform;
        challenge.practiceContainer = Node("Practice", t);
        var practice = challenge.practiceContainer.transform;
        challenge.prevRank = Button("PrevRank", practice);
        challenge.rankText = Text("Rank", practice);
        challenge.nextRank = Button("NextRank", practice);
        challenge.darkWorldToggle = Button<tk2dUIToggleControl>("DarkWorldToggle", practice);
        // The five dark heroes come with the Dark World purchase.
        challenge.heroObjects = Enum.GetValues(typeof(ActorType)).Cast<ActorType>().Take(MainMenu.DarkWorldPurchased() ? 10 : 5).Select(type =>
        {
            // Each hero is a toggle named after its type that sends "HeroToggled" to the challenge
            // screen.
            var toggle = Button<tk2dUIToggleControl>(type.ToString(), practice, challenge.gameObject);
            toggle.SendMessageOnToggleMethodName = "HeroToggled";
            var hero = toggle.gameObject.AddComponent<HeroObject>();
            hero.toggleControl = toggle;
            hero.type = type;
            return hero;
        }).ToArray();
        challenge.goButton = Button("Go", practice);
        challenge.placementMatchContainer = Node("Placement", t);
        // The placement buttons go into no field; they act only through the message they send to
        // the challenge screen.
        Button("LightPlacement", challenge.placementMatchContainer.transform, challenge.gameObject, "HandleLightWorldPlacementMatch");
        Button("DarkPlacement", challenge.placementMatchContainer.transform, challenge.gameObject, "HandleDarkWorldPlacementMatch");

        var bonus = Node("BonusScreen", null, false).AddComponent<ScreenBonus>();
        t = bonus.transform;
        menu.screenBonus = bonus.gameObject;
        bonus.loadingScreen = loading;
        bonus.backButton = Button("Back", t);
        bonus.lightHighScore = Text("LightHighScore", t);
        bonus.lightEndlessButton = Button("LightEndless", t);
        bonus.darkHighScore = Text("DarkHighScore", t);
        bonus.darkEndlessButton = Button("DarkEndless", t);
        bonus.lightTimedHighScore = Text("LightTimedHighScore", t);
        bonus.lightTimedEndlessButton = Button("LightTimedEndless", t);
        bonus.darkTimedHighScore = Text("DarkTimedHighScore", t);
        bonus.darkTimedEndlessButton = Button("DarkTimedEndless", t);
        bonus.statsText = Text("Stats", t);

        var options = Node("OptionsScreen", null, false).AddComponent<ScreenOptions>();
        t = options.transform;
        menu.screenOptions = options.gameObject;
        options.loadingScreen = loading;
        options.screenChallenge = challenge;
        options.mainMenuAudioSource = music.audioSource;
        options.backButton = Button("Back", t);
        // Host's slide command finds sliders by object name, here SoundVolume and MusicVolume.
        options.soundSlider = Node("SoundVolume", t).AddComponent<tk2dUIScrollbar>();
        options.muteButton = Button("MuteSound", t);
        options.musicSlider = Node("MusicVolume", t).AddComponent<tk2dUIScrollbar>();
        options.musicMuteButton = Button("MuteMusic", t);
        options.previousResolutionButton = Button("PrevResolution", t);
        options.resolutionLabel = Text("Resolution", t);
        options.nextResolutionButton = Button("NextResolution", t);
        options.fullscreenToggle = Button<tk2dUIToggleControl>("Fullscreen", t);
        options.applyResolutionButton = Button("ApplyResolution", t);
        options.resetButton = Button("ResetSave", t);
        Button("ResetLightRank", t, options.gameObject, "SetLightRankClicked");
        Button("ResetDarkRank", t, options.gameObject, "SetDarkRankClicked");
        options.versionNumber = Text("Version", t);
        // Hidden only after every screen holds a reference to it.
        loading.SetActive(false);
    }

    private static void GameScene()
    {
        var game = Node("Game", null).AddComponent<Game>();
        var t = game.transform;
        var board = Node("Board", null).AddComponent<Board>();
        board.cellPrefab = Resources.Load<StoneShiftCell>("Cell");
        board.playersTransform = Node("Players", board.transform).transform;
        board.unitsTransform = Node("Units", board.transform).transform;
        board.cursor = Node("Cursor", board.transform);
        // Parked at FAR_POS, which Render treats as a hidden cursor.
        board.cursor.transform.position = Constants.FAR_POS;
        Managers();
        Node("RankManager", null).AddComponent<RankManager>().rankText = Text("Rank", null);
        var music = Node("MusicManager", null).AddComponent<MusicManager>();
        music.audioSource = music.gameObject.AddComponent<AudioSource>();
        music.clips = new[] { Resources.Load<AudioClip>("battle1"), Resources.Load<AudioClip>("battle2") };
        game.victoryClip = Resources.Load<AudioClip>("victory");
        game.defeatClip = Resources.Load<AudioClip>("defeat");

        game.scoreTextMesh = Text("Score", t);
        game.turnsTextMesh = Text("Turns", t);
        // The goal text starts hidden by the next line.
        game.goalObject = Text("Goal", t, "Defeat every enemy captain (*) before the turns run out.").gameObject;
        game.goalObject.SetActive(false);
        game.scrollObject = Node("Scroll", t);
        game.scrollText = Text("ScrollText", game.scrollObject.transform);
        game.retryText = Text("Retry", t, "Press R to restart the level.");
        game.undoButton = Button("Undo", t);
        game.helpButton = Button("Help", t);
        game.helpPingPong = game.helpButton.gameObject.AddComponent<PingPongMover>();
        game.helpPingPong.offset = new Vector3(10f, 0f);
        game.resetButton = Button("Menu", t);
        // Divider and Controls have no field; clicks reach Game only through the named messages.
        Button("Divider", t, game.gameObject, "HandleDividerButton");
        Button("Controls", t, game.gameObject, "ControlsButtonClicked");
        game.dividerObject = Text("DividerLine", t, "----------------").gameObject;
        game.androidHud = Node("AndroidHud", t);
        // An empty array rather than null.
        game.androidObjects = new GameObject[0];
        game.versionText = Text("Version", t);
        game.helpObject = Text("HelpPage", t, "Help: tap a hero (upper case) to see its moves (o), tap a move, then a target (x). "
            + "Tap the hero again to end its action, or undo. Hold the right button on an enemy to see where it strikes (!).").gameObject;
        game.helpObject.SetActive(false);
        // HelpPage receives the same help text object that Game holds, still inactive.
        Node("HelpPage", null).AddComponent<HelpPage>().currentHelpObject = game.helpObject;
    }

    private static void Managers()
    {
        Node("PopupManager", null).AddComponent<PopupManager>();
        var sound = Node("SoundManager", null).AddComponent<SoundManager>();
        sound.audioSource = sound.gameObject.AddComponent<AudioSource>();
    }

    private static GameObject Node(string name, Transform parent, bool active = true)
    {
        var node = new GameObject(name);
        // A null parent leaves the object at the scene root.
        node.transform.parent = parent;
        // Deactivating a parent hides all its children from activeInHierarchy too, which is how
        // the sub-screens stay hidden.
        node.SetActive(active);
        return node;
    }

    private static tk2dTextMesh Text(string name, Transform parent, string text = "")
    {
        var mesh = Node(name, parent).AddComponent<tk2dTextMesh>();
        // Texts default to empty; Render skips empty texts, and a button whose text is empty is
        // labelled by its object name.
        mesh.text = text;
        return mesh;
    }

    private static tk2dUIItem Button(string name, Transform parent, GameObject target = null, string method = "")
    {
        return Button<tk2dUIItem>(name, parent, target, method);
    }

    private static T Button<T>(string name, Transform parent, GameObject target = null, string method = "") where T : tk2dUIItem
    {
        // With no target and an empty method name, the button sends no message and acts only
        // through the field it is stored in.
        var button = Node(name, parent).AddComponent<T>();
        button.sendMessageTarget = target;
        button.SendMessageOnClickMethodName = method;
        return button;
    }
}
