// The host's stand-ins for the game's scene files: each builder creates the objects, names and
// wiring that the scene's scripts expect. Prefabs sit under an inactive holder.
using I2.Loc;
using pie;
using pie.Control;
using pie.IO;
using pie.ui;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Yarn.Unity;

public static class Scenes
{
    /// <summary>
    /// Binds each scene name to the builder that creates that scene's objects.
    /// </summary>
    public static void Register()
    {
        SceneManager.RegisterScene("GDPRConsent", Consent);
        SceneManager.RegisterScene("ResolutionPicker", Resolution);
        SceneManager.RegisterScene("Start", Start);
        SceneManager.RegisterScene("Store", Store);
        SceneManager.RegisterScene("Loading", Loading);
        SceneManager.RegisterScene("Episode", Episode);
    }

    /// <summary>
    /// The "__app" root, built inactive: activating it wakes Gameflow, which starts the game.
    /// </summary>
    public static GameObject BuildApp()
    {
        // Built inactive and with no parent, so all the components below are attached before any
        // of them wakes.
        var app = Obj("__app", null, false);
        app.AddComponent<Gameflow>();
        var currency = app.AddComponent<CurrencyManager>();
        app.AddComponent<StoryDataManager>();
        app.AddComponent<RemoteSettingsProvider>();
        app.AddComponent<NotificationManager>();
        app.AddComponent<KeyTimer>();
        app.AddComponent<DDOL>();
        // The dialog template lives under an inactive Prefabs child of the root, so it stays
        // hidden and out of the printed screen; its title and text are left null.
        currency.MessageDialog = MessageDialog("MessageDialog", Obj("Prefabs", app.transform, false).transform);
        return app;
    }

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent leaves the object a root; every object made here starts active unless
        // active is false.
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static TMP_Text Text(string name, Transform parent, string text)
    {
        var component = Obj(name, parent).AddComponent<TMP_Text>();
        component.text = text;
        return component;
    }

    static Button Button(string name, Transform parent, string label = null, UnityAction onClick = null)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        if (label != null)
        {
            // The label is a child text named after the button, e.g. "Accept" gets "AcceptLabel",
            // printed one level below it.
            Text(name + "Label", button.transform, label);
        }
        if (onClick != null)
        {
            // Without onClick the button gets no listener here; some callers wire one afterwards
            // from a script they add.
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static RawImage Picture(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<RawImage>();
    }

    static Transform Canvas()
    {
        // Each scene's visible UI hangs from this root object named Canvas.
        return Obj("Canvas").AddComponent<Canvas>().transform;
    }

    static void Version(Transform parent)
    {
        var text = Text("Version", parent, string.Empty);
        // The text starts empty for the VersionText added beside it.
        text.gameObject.AddComponent<VersionText>().Text = text;
    }

    static BackgroundCloser Closer(GameObject owner, Transform prefabs, Button closeButton)
    {
        var closer = owner.AddComponent<BackgroundCloser>();
        // The background template is a plain button named after the owner, e.g.
        // "DetailBackground", kept under the inactive prefabs holder.
        closer.BackgroundPrefab = Button(owner.name + "Background", prefabs);
        closer.CloseButton = closeButton;
        return closer;
    }

    static MessageDialogUI MessageDialog(string name, Transform prefabs, string title = null, string description = null)
    {
        var dialog = Obj(name, prefabs).AddComponent<MessageDialogUI>();
        // Child names derive from name: "Explanation" gets "ExplanationTitle", "ExplanationText"
        // and "ExplanationClose", whose label reads OK.
        dialog.Title = Text(name + "Title", dialog.transform, title);
        dialog.Description = Text(name + "Text", dialog.transform, description);
        dialog.CloseButton = Button(name + "Close", dialog.transform, "OK");
        // The close button is handed to the closer as well, so the dialog and its closer refer to
        // the same button.
        dialog.Closer = Closer(dialog.gameObject, prefabs, dialog.CloseButton);
        dialog.Closer.DestroyOnClose = true;
        return dialog;
    }

    static AnimationClip Clip(float length, string eventFunction = null)
    {
        var clip = new AnimationClip { length = length };
        if (eventFunction != null)
        {
            // The event sits at the very end of the clip, so it fires when the clip reaches its
            // end.
            clip.AddEvent(new AnimationEvent { time = length, functionName = eventFunction });
        }
        return clip;
    }

    static Animation Animated(GameObject go, params string[] clips)
    {
        var animation = go.AddComponent<Animation>();
        foreach (var clip in clips)
        {
            // Every clip lasts 1; only the one named FadeAway00 gets an end event, which calls
            // FadeAwayFinished.
            animation.AddClip(Clip(1f, clip == "FadeAway00" ? "FadeAwayFinished" : null), clip);
        }
        // The first name becomes the default clip, so every caller passes at least one name.
        animation.clip = animation.GetClip(clips[0]);
        return animation;
    }

    static void Counters(Transform parent, bool showOnStart)
    {
        // Diamond and key counters share one shape: an indicator text, a store button and the
        // ShowOnStart flag, which is true in Store and false in Episode.
        var diamonds = Obj("DiamondContainer", parent).AddComponent<DiamondUI>();
        diamonds.Indicator = Text("Diamonds", diamonds.transform, string.Empty);
        diamonds.StoreButton = Button("DiamondShop", diamonds.transform);
        diamonds.ShowOnStart = showOnStart;
        var keys = Obj("KeyContainer", parent).AddComponent<KeyUI>();
        keys.Indicator = Text("Keys", keys.transform, string.Empty);
        // The key timer is an Image panel holding the NextKey text.
        keys.TimerPanel = Obj("KeyTimer", keys.transform).AddComponent<Image>();
        keys.TimerText = Text("NextKey", keys.TimerPanel.transform, string.Empty);
        keys.StoreButton = Button("KeyShop", keys.transform);
        keys.ShowOnStart = showOnStart;
    }

    static void Consent()
    {
        var canvas = Canvas();
        var prefabs = Obj("Prefabs", null, false).transform;
        Text("Consent", canvas, "We use your data to run the game and to improve it. Do you agree?");
        var accept = Button("Accept", canvas, "Accept");
        // The consent script sits on the Accept button itself, and its ClickedOK is the button's
        // listener.
        accept.onClick.AddListener(accept.gameObject.AddComponent<GDPRConsentButton>().ClickedOK);
        var explain = Button("Explain", canvas, "Why?");
        var explainer = explain.gameObject.AddComponent<GDPRExplainButton>();
        // The explanation dialog is built under the inactive Prefabs root, so it is a template
        // rather than a visible dialog.
        explainer.GDPRExplainDialog = MessageDialog("Explanation", prefabs, "Why we ask",
            "Your consent lets us keep your progress and see how the stories are read.");
        var dialog = explainer.GDPRExplainDialog.gameObject;
        // The dialog's back-button handler lists the dialog itself.
        dialog.AddComponent<DeviceBackButtonHandler>().InactivateIfActive = new[] { dialog };
        explain.onClick.AddListener(explainer.ShowExplanation);
    }

    static void Resolution()
    {
        var canvas = Canvas();
        var picker = canvas.gameObject.AddComponent<ResolutionPicker>();
        picker.ResolutionDropDown = Obj("Resolution", canvas).AddComponent<Dropdown>();
        // Each dropdown change reaches the picker; Finish calls its OnFinished.
        picker.ResolutionDropDown.onValueChanged.AddListener(picker.OnValueChanged);
        Button("Finish", canvas, "Start", picker.OnFinished);
    }

    static void Start()
    {
        var canvas = Canvas();
        Text("Loading", canvas, "Loading...");
        var loader = canvas.gameObject.AddComponent<StartLoader>();
        // The no-connection panel starts inactive under the canvas, so neither it nor its Retry
        // button prints until it is activated.
        loader.NoConnectionDialog = Obj("NoConnection", canvas, false);
        Text("NoConnectionText", loader.NoConnectionDialog.transform, "No connection. Check your internet and try again.");
        loader.RetryButton = Button("Retry", loader.NoConnectionDialog.transform, "Retry");
        Version(canvas);
    }

    static GameObject Row(string name, Transform parent, string title)
    {
        // Each row holds a RowTitle text and a Viewport with an empty Content child; every row
        // reuses these child names.
        var row = Obj(name, parent);
        Text("RowTitle", row.transform, title);
        Obj("Content", Obj("Viewport", row.transform).transform);
        return row;
    }

    static void Store()
    {
        var canvas = Canvas();
        var prefabs = Obj("Prefabs", null, false).transform;
        var top = Obj("TopBar", canvas);
        top.AddComponent<NotchAdjuster>();
        Counters(top.transform, true);
        var banner = Obj("Banner", canvas).AddComponent<BannerUI>();
        banner.BannerSlot = Picture("BannerImage", banner.transform);
        // The banner's button sits on the Banner object itself, with the BannerImage picture as
        // its child.
        banner.BannerButton = banner.gameObject.AddComponent<Button>();

        // StoreManager sits on its own root outside the canvas, while its catalog objects hang
        // under the canvas.
        var store = Obj("StoreManager").AddComponent<StoreManager>();
        store.Catalog = Obj("Catalog", canvas);
        store.Bookmarks = Row("Bookmarks", store.Catalog.transform, "Continue reading");
        store.ComingSoon = Text("ComingSoon", store.Catalog.transform, "More stories coming soon").gameObject;
        store.CrossPromo = Text("CrossPromo", store.Catalog.transform, "Try our other games").gameObject;
        store.BottomScrollFiller = Obj("BottomScrollFiller", store.Catalog.transform);
        // The series template is a row with an empty title, kept under the inactive prefabs
        // holder.
        store.SeriesPrefab = Row("Row", prefabs, string.Empty);
        var entry = Obj("SeasonEntry", prefabs).AddComponent<SeasonEntryUI>();
        entry.button = entry.gameObject.AddComponent<Button>();
        entry.title = Text("SeasonTitle", entry.transform, string.Empty);
        entry.image = Picture("Cover", entry.transform);
        // The slider sits two levels down, in ProgressBar under Progress.
        entry.progressBar = Obj("ProgressBar", Obj("Progress", entry.transform).transform).AddComponent<Slider>();
        store.SeasonPrefab = entry.gameObject;

        var settings = Obj("Settings", canvas).transform;
        var sound = settings.gameObject.AddComponent<SoundUI>();
        sound.MusicToggle = Obj("Music", settings).AddComponent<Toggle>();
        sound.SoundToggle = Obj("Sound", settings).AddComponent<Toggle>();
        var languages = settings.gameObject.AddComponent<LanguageSwitcher>();
        // The language buttons call the switcher's Debug_ methods directly.
        Button("English", settings, "English", languages.Debug_SwitchToEnglish);
        Button("Japanese", settings, "Japanese", languages.Debug_SwitchToJapanese);
        Button("Dutch", settings, "Dutch", languages.Debug_SwitchToDutch);
        var link = Button("Link", settings, "Rate us");
        var linker = link.gameObject.AddComponent<ExternalLinkButton>();
        linker.LinkAndroid = "https://play.google.com/store/apps/details?id=com.example.stories";
        linker.LinkApple = "https://apps.apple.com/app/id0000000000";
        // Rate us has both store links set and calls the linker's platform-specific handler.
        link.onClick.AddListener(linker.ClickedPlatformSpecificLink);
        Version(settings);

        var detail = Obj("Detail", canvas, false).AddComponent<DetailUI>();
        var t = detail.transform;
        detail.Cover = Picture("DetailCover", t);
        detail.Title = Text("DetailTitle", t, string.Empty);
        // The {[...]} fields are filled by LocalizationParamsManager.SetParameterValue, which
        // keeps the first text as its template: setting EPISODE_NUMBER to 2 gives "Episode 2 of
        // {[TOTAL_EPISODES]}" until TOTAL_EPISODES is set as well.
        detail.EpisodeTitle = Text("EpisodeNumber", t, "Episode {[EPISODE_NUMBER]} of {[TOTAL_EPISODES]}");
        detail.EpisodeTitle.gameObject.AddComponent<LocalizationParamsManager>();
        detail.SeasonLabel = Text("SeasonNumber", t, "Season {[SEASON_NUMBER]}");
        detail.SeasonLabel.gameObject.AddComponent<LocalizationParamsManager>();
        detail.Synopsis = Text("Synopsis", t, string.Empty);
        detail.ReleaseStatus = Text("ReleaseStatus", t, string.Empty);
        detail.PlayButton = Button("Play", t, string.Empty);
        // The key icon is a child of the Play button, as Bookmarked below is a child of Bookmark.
        detail.KeyImage = Obj("KeyIcon", detail.PlayButton.transform).AddComponent<Image>();
        detail.PlayButtonRestartState = Button("Replay", t, "Play again");
        detail.RestartButton = Button("Restart", t, "Restart");
        detail.BookmarkButton = Button("Bookmark", t, "Bookmark");
        detail.BookmarkButtonIcon = Obj("Bookmarked", detail.BookmarkButton.transform).AddComponent<Image>().gameObject;
        // The detail's closer gets a Close button inside the detail and a DetailBackground
        // template.
        detail.Background = Closer(detail.gameObject, prefabs, Button("CloseDetail", t, "Close"));
        store.Detail = detail;

        var restart = Obj("RestartDialog", canvas, false).AddComponent<RestartUI>();
        restart.EpisodeButton = Button("RestartEpisode", restart.transform, "Restart episode");
        restart.SeasonButton = Button("RestartSeason", restart.transform, "Restart season");
        // As with the detail, the closer uses the Cancel button and a RestartDialogBackground
        // template.
        restart.Background = Closer(restart.gameObject, prefabs, Button("CloseRestart", restart.transform, "Cancel"));
        detail.RestartDialog = restart;
        // One back-button handler on the canvas covers both panels, listing the restart dialog
        // ahead of the detail.
        Obj("BackButton", canvas).AddComponent<DeviceBackButtonHandler>().InactivateIfActive = new[] { restart.gameObject, detail.gameObject };
    }

    static void Loading()
    {
        var canvas = Canvas();
        // The downloader runs on the canvas root; its error panel starts inactive, and its Back
        // button gets no listener here.
        var downloader = canvas.gameObject.AddComponent<BatchDownloader>();
        downloader.ProgressText = Text("Progress", canvas, string.Empty);
        downloader.ErrorDialog = Obj("DownloadError", canvas, false);
        Text("DownloadErrorText", downloader.ErrorDialog.transform, "The episode could not be downloaded.");
        Button("Back", downloader.ErrorDialog.transform, "Back to the store");
    }

    static CharacterBubble Bubble(string side, Transform parent, DialogueUI ui)
    {
        // Names derive from side: "Left" gives LeftCharacter, LeftCrossfade, LeftPortrait,
        // LeftBubble and LeftName.
        var bubble = Obj(side, parent).AddComponent<CharacterBubble>();
        bubble.Character = Obj(side + "Character", bubble.transform);
        // FadeUp00 is the default clip; FadeAway00 ends with a FadeAwayFinished event on this
        // object, where CharacterAnimEventSink holds the dialogue UI.
        Animated(bubble.Character, "FadeUp00", "FadeAway00", "EmotionCrossFade00");
        bubble.Character.AddComponent<CharacterAnimEventSink>().dui = ui;
        // The crossfade picture is created before the portrait, so it comes first among the
        // character's children.
        bubble.CrossfadeImage = Picture(side + "Crossfade", bubble.Character.transform);
        bubble.CharacterImage = Picture(side + "Portrait", bubble.Character.transform);
        bubble.Bubble = Obj(side + "Bubble", bubble.transform);
        bubble.ActorName = Text(side + "Name", bubble.Bubble.transform, string.Empty);
        return bubble;
    }

    static GameObject Choice(string name, Transform prefabs, bool premium)
    {
        var choice = Obj(name, prefabs);
        choice.AddComponent<Button>();
        // The default clip is FadeInDialogueChoice00; none of these three names carries an end
        // event.
        Animated(choice, "FadeInDialogueChoice00", "FadeOutChosenChoice00", "FadeOutDialogueChoice00");
        Text("ChoiceText", choice.transform, string.Empty);
        if (premium)
        {
            // Only premium choices get a Price text, inside a PremiumImage object.
            Text("Price", Obj("PremiumImage", choice.transform).transform, string.Empty);
        }
        return choice;
    }

    /// <summary>
    /// The commands come before the dialogue in the hierarchy, so they are registered before the
    /// dialogue starts.
    /// </summary>
    static void Episode()
    {
        var canvas = Canvas();
        var prefabs = Obj("Prefabs", null, false).transform;
        var commands = Obj("Commands");
        var dialogue = Obj("Dialogue");
        var runner = dialogue.AddComponent<DialogueRunner>();
        var ui = dialogue.AddComponent<DialogueUI>();
        var player = dialogue.AddComponent<AudioPlayer>();
        var visual = dialogue.AddComponent<DialogueVisual>();
        // Variable storage, UI, audio player and visual all share the Dialogue object with the
        // runner.
        runner.variableStorage = dialogue.AddComponent<VarStorage>();
        runner.dialogueUI = ui;
        runner.sourceText = new TextAsset[1];

        var backgrounds = Obj("Backgrounds", canvas);
        // Backgrounds gets the crossfade animation and both background pictures, crossfade first;
        // the panner added to it later points at the same two pictures and at the Characters root.
        visual.BackgroundAnimation = Animated(backgrounds, "BackgroundCrossFade00");
        visual.BackgroundImageCrossFade = Picture("BackgroundCrossFade", backgrounds.transform);
        visual.BackgroundImage = Picture("Background", backgrounds.transform);
        var characters = Obj("Characters", canvas);
        visual.LeftCharacter = Bubble("Left", characters.transform, ui);
        visual.RightCharacter = Bubble("Right", characters.transform, ui);
        visual.Panner = backgrounds.AddComponent<BackgroundPanner>();
        visual.Panner.BackgroundImage = visual.BackgroundImage.gameObject;
        visual.Panner.BackgroundImageCrossFade = visual.BackgroundImageCrossFade.gameObject;
        visual.Panner.CharacterRoot = characters;
        // The dialogue text lives in a TextBox, and the ProgressiveText on the same object becomes
        // the UI's text.
        var text = Text("DialogueText", Obj("TextBox", canvas).transform, string.Empty);
        ui.DialogueText = text.gameObject.AddComponent<ProgressiveText>();
        Obj("ClickArea", canvas).AddComponent<ClickToContinue>().dui = ui;
        visual.DialogueChoicePanel = Obj("Choices", canvas);
        // Plain and premium choice templates differ only by the Price text.
        visual.DialogueChoicePrefab = Choice("Choice", prefabs, false);
        visual.DialoguePremiumChoicePrefab = Choice("PremiumChoice", prefabs, true);
        var home = Button("Home", canvas, "Home");
        // HomeButton gets the very button it sits on.
        home.gameObject.AddComponent<HomeButton>().ButtonHome = home;
        // Counters here get ShowOnStart false, unlike in Store.
        Counters(canvas, false);

        var end = Obj("EpisodeEnd", canvas, false).AddComponent<EpisodeEndUI>();
        end.Description = Text("EpisodeComplete", end.transform, "Episode complete! You earned diamonds.");
        end.DescriptionCompleted = Text("SeasonComplete", end.transform, "You finished the season!");
        // Only the episode text shows by default; the season text and EndHome start inactive
        // inside the inactive end panel.
        end.DescriptionCompleted.gameObject.SetActive(false);
        end.Continue = Button("EndContinue", end.transform, "Next episode");
        end.Restart = Button("EndRestart", end.transform, "Play again");
        end.Home = Button("EndHome", end.transform, "Home");
        end.Home.gameObject.SetActive(false);
        ui.endDialog = end;

        // The parser and all commands share the Commands object; most take the dialogue UI, while
        // CmdPlaySound takes the audio player.
        ui.CommandParser = commands.AddComponent<CommandParser>();
        commands.AddComponent<CmdSetScene>().dui = ui;
        commands.AddComponent<CmdSetBgColor>().dui = ui;
        commands.AddComponent<CmdSetMusic>().dui = ui;
        commands.AddComponent<CmdPlaySound>().Player = player;
        commands.AddComponent<CmdSetAlias>().dui = ui;
        commands.AddComponent<cmdSetMainActor>().dialogue = ui;
        var deal = commands.AddComponent<CmdDealWithIt>();
        deal.Player = player;
        deal.Yeah = new AudioClip("yeah");
        // The glasses template lives under the inactive prefabs holder, with yeah as its default
        // clip.
        deal.Glasses = Obj("Glasses", prefabs);
        Animated(deal.Glasses, "yeah", "unyeah");
        // The effect is tied to the left character's art object only.
        deal.CharacterArt = visual.LeftCharacter.Character;
    }
}
