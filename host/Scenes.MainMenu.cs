// The start and the main menu: the "SceneController" prefab, the first scene (level data), the "Empty" scene
// between loads, the main menu with its profiles, settings and windows, the "Credits" scene, and the sound clips.
using System;
using System.Collections.Generic;
using Assets.Code;
using BoxIsland.IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The clip names that RegisterMainMenu turns into prefab paths under "Sounds/". For
        /// example, "ButtonClick" becomes "Sounds/ButtonClick".
        /// </summary>
        static readonly string[] s_sounds = { "Menu", "WorldMap", "Oasis", "Forest", "Volcano", "ButtonClick", "PlayButtonClick",
            "ColorPaletteClick", "TokenSpawnerClick", "Trash", "BridgeToLevelScene", "ResultScreenStar0", "ResultScreenStar1", "ResultScreenStar2" };

        /// <summary>The language buttons: each language in its own name.</summary>
        static readonly Dictionary<Language, string> s_languages = new Dictionary<Language, string>
        {
            { Language.English, "English" }, { Language.Icelandic, "Íslenska" }, { Language.Spanish, "Español" }, { Language.German, "Deutsch" },
            { Language.Italian, "Italiano" }, { Language.French, "Français" }, { Language.Finnish, "Suomi" }, { Language.Swedish, "Svenska" },
            { Language.Norwegian, "Norsk" }, { Language.Danish, "Dansk" }, { Language.Chinese, "中文" }, { Language.Brazilian, "Português (Brasil)" },
            { Language.Portuguese, "Português" }, { Language.Japanese, "日本語" }, { Language.Turkish, "Türkçe" }, { Language.Hindi, "हिन्दी" },
            { Language.Romanian, "Română" }, { Language.Korean, "한국어" }, { Language.Vietnamese, "Tiếng Việt" }, { Language.Indonesian, "Bahasa Indonesia" },
            { Language.Russian, "Русский" }, { Language.Czech, "Čeština" }, { Language.Greek, "Ελληνικά" }, { Language.Croatian, "Hrvatski" },
            { Language.Hungarian, "Magyar" }, { Language.Hebrew, "עברית" }, { Language.Dutch, "Nederlands" }, { Language.Polish, "Polski" },
            { Language.Ukranian, "Українська" },
        };

        /// <summary>
        /// Registers the sound prefabs, the SceneController prefab and four scenes. The builders
        /// are passed as delegates and are not called here.
        /// </summary>
        static partial void RegisterMainMenu()
        {
            foreach (var sound in s_sounds)
            {
                // Each lambda captures this copy of the entry, so every clip is named after its
                // own sound.
                var name = sound;
                StandIn.Prefab("Sounds/" + name, () => new AudioClip { name = name });
            }
            StandIn.Prefab("SceneController", SceneControllerPrefab);
            // The Empty scene's builder creates no objects.
            StandIn.Scene("Empty", () => { });
            StandIn.Scene(Program.FirstScene, () =>
            {
                // The loading canvas shows a Progress text that starts at "0%". The same Text is
                // handed to the AssetBundleLoadingScreen on the next line, which is how that
                // screen reaches its label.
                var progress = Build.Text("Progress", Build.Canvas("LoadingCanvas").transform, "0%");
                // The loading screen is added to the LevelInfoFetcher object itself rather than to
                // the canvas, so both components share one GameObject.
                Build.Object("LevelInfoFetcher", null, typeof(LevelInfoFetcher)).AddComponent<AssetBundleLoadingScreen>().ProgressText = progress;
            });
            StandIn.Scene("MainMenu", MainMenu);
            // The standalone Credits scene gets its own canvas and null as the menu, since this
            // scene has no menu to hide.
            StandIn.Scene("Credits", () => Credits(Build.Canvas("CreditsCanvas").transform, null));
        }

        /// <summary>The kept controller: loading panel (blocker image, leaf animator), downloads and the store.</summary>
        static GameObject SceneControllerPrefab()
        {
            // The controller is itself a canvas. Its Image, SceneController, DownloadController
            // and IAPController child all live under this one root, which is what the method
            // returns.
            var go = Build.Canvas("SceneController", 100).gameObject;
            go.AddComponent<Image>();
            go.AddComponent<SceneController>();
            // Kept so that the download screen and frame-rate objects built below can be assigned
            // to it.
            var downloads = go.AddComponent<DownloadController>();
            Build.Text("Text", Build.Panel("LeafPanel", go.transform, "ShowPanel").transform, "Loading...");
            Build.Object("IAPController", go.transform, typeof(IAPController));

            // The download screen has no parent, so it is not part of the returned hierarchy.
            // DownloadController only holds it as DownLoadScreenPrefab.
            var screen = Build.Ui("DownloadScreen", null, 0, 0, 1024, 768).AddComponent<DownloadScreenUI>();
            // The Slider and Text components go on plain panels, 400 by 30 and 600 by 60, so the
            // screen's progress and error fields point at real components.
            screen.ProgressBar = Build.Panel("ProgressBar", screen.transform, "Show", 400, 30).gameObject.AddComponent<Slider>();
            screen.ErrorText = Build.Panel("ErrorText", screen.transform, "Show", 600, 60).gameObject.AddComponent<Text>();
            downloads.DownLoadScreenPrefab = screen;
            // Like the download screen, the EnvironmentFPS object is built outside the
            // controller's hierarchy and is passed by its component.
            downloads.EnvironmentFpsPrefab = Build.Object("EnvironmentFPS", null, typeof(EnvironmentFPS)).GetComponent<EnvironmentFPS>();
            return go;
        }

        static void MainMenu()
        {
            var canvas = Build.Canvas("MainMenuCanvas").transform;
            // The control object is built before any button because every menu button below takes
            // one of its methods as its click handler.
            var control = Build.Object("MainMenuControl", null, typeof(MainMenuControl)).GetComponent<MainMenuControl>();

            var menu = Build.Ui("MainMenu", canvas, 0, 0, 1024, 768);
            // Play and Hour of Code sit 150 to either side of centre.
            Build.Button("BoxIslandButton", menu.transform, control.BoxIslandButtonClicked, -150, 0, "Play");
            Build.Button("HourOfCodeButton", menu.transform, control.HourOfCodeButtonClicked, 150, 0, "Hour of Code");
            // Hiro is a button without a label, 150 above centre. Its Animator goes to the control
            // as HiroController.
            var hiro = Build.Button("Hiro", menu.transform, control.HiroClicked, 0, 150);
            control.HiroController = hiro.gameObject.AddComponent<Animator>();

            // The age selector is a 200 by 160 box at (380, 250). It holds three toggles in one
            // ToggleGroup, stacked at y 50, 0 and -50, so at most one range is on at a time.
            control.AgeSelectorToggleGroup3d = Build.Ui("AgeSelector", menu.transform, 380, 250, 200, 160);
            var ageGroup = control.AgeSelectorToggleGroup3d.AddComponent<ToggleGroup>();
            control.Age6To8 = AgeToggle("MenuAge6To8", control.AgeSelectorToggleGroup3d.transform, 50, ageGroup, "6 - 8");
            control.Age9To11 = AgeToggle("MenuAge9To11", control.AgeSelectorToggleGroup3d.transform, 0, ageGroup, "9 - 11");
            control.Age12Plus = AgeToggle("MenuAge12Plus", control.AgeSelectorToggleGroup3d.transform, -50, ageGroup, "12+");
            // The selector is hidden only after its toggles exist, so the control holds references
            // to all three while it is off.
            control.AgeSelectorToggleGroup3d.SetActive(false);

            // This credits roll is given the menu object to hide, is switched off, and is handed
            // to the parents window as its Credits further down.
            var credits = Credits(canvas, menu);
            credits.gameObject.SetActive(false);
            UserProfiles(canvas);
            // The windows are built in this order on the same canvas, so each later one is a later
            // sibling and draws above the earlier ones.
            var parents = Window<ParentsWindow>("ParentsWindow", canvas);
            // The settings Parents button opens this lock window, not the parents window, so the
            // parents window is reached through the lock's hold button.
            var lockWindow = LockWindow(canvas, "ParentalLockWindow", parents);
            var reset = Window<ResetProgressWindow>("ResetProgressWindow", canvas);
            var language = Window<LanguageWindow>("LanguageWindow", canvas);
            var email = Window<EmailWindow>("EmailWindow", canvas);

            // A full-screen overlay, hidden at first, which SlidingButtonContainer receives as its
            // TransparencyPanel.
            var settingsOverlay = Build.Ui("SettingsOverlay", menu.transform, 0, 0, 1024, 768, typeof(Image), typeof(EventTrigger));
            settingsOverlay.SetActive(false);
            // Image and Animator are added when the object is created, so the container below can
            // take its ImageAnimator from this same object.
            var settings = Build.Ui("Settings", menu.transform, -440, -330, 80, 60, typeof(Image), typeof(Animator));
            var sliding = settings.AddComponent<SlidingButtonContainer>();
            sliding.TransparencyPanel = (RectTransform)settingsOverlay.transform;
            sliding.ImageAnimator = settings.GetComponent<Animator>();
            // One panel serves as both ButtonAnimator and ButtonContainer. It is raised 160 above
            // the settings button, and its four buttons sit inside it at y 90, 30, -30 and -90, 60
            // apart.
            sliding.ButtonAnimator = Build.Panel("SettingsButtons", settings.transform, "OnScreen", 120, 240);
            sliding.ButtonAnimator.transform.localPosition = new Vector3(0, 160, 0);
            sliding.ButtonContainer = sliding.ButtonAnimator.transform;
            // The two sound buttons differ only in SoundButtonType and in the prefix of their
            // sprite names.
            SoundButton("MusicButton", sliding.ButtonContainer, 90, SoundButtonType.musicVolume, "Music");
            SoundButton("SoundButton", sliding.ButtonContainer, 30, SoundButtonType.soundEffectsVolume, "Sound");
            Build.Button("LanguageButton", sliding.ButtonContainer, language.OpenWindow, 0, -30, "Language");
            Build.Button("ParentsButton", sliding.ButtonContainer, lockWindow.OpenWindow, 0, -90, "Parents");

            // The parents window holds the credits roll and the newsletter window so that its
            // Credits and Newsletter buttons can reach them.
            parents.Credits = credits;
            parents.SubscribeWindow = email;
            var panel = parents.Window.transform;
            // The parents panel's buttons form three rows at y 150, 80 and 0 within the 700 by 500
            // panel.
            Build.Button("FacebookButton", panel, parents.OpenFacebookPage, -200, 150, "Facebook");
            Build.Button("TwitterButton", panel, parents.OpenTwitterPage, 0, 150, "Twitter");
            Build.Button("RateButton", panel, parents.OpenAppListing, 200, 150, "Rate us");
            Build.Button("PrivacyButton", panel, parents.OpenPrivacyPolicy, -100, 80, "Privacy policy");
            Build.Button("EulaButton", panel, parents.OpenEULA, 100, 80, "Terms of use");
            Build.Button("CreditsButton", panel, parents.PlayCredits, -200, 0, "Credits");
            Build.Button("SubscribeButton", panel, parents.OpenSubscribeWindow, 0, 0, "Newsletter");
            // The reset button carries two handlers, CloseWindow passed here and reset.OpenWindow
            // added next. One click therefore closes the parents window and opens the reset
            // window.
            var resetButton = Build.Button("ResetProgressButton", panel, parents.CloseWindow, 200, 0, "Reset progress");
            resetButton.onClick.AddListener(reset.OpenWindow);

            reset.ParentsWindow = parents;
            // The question and its two buttons sit within the reset window's panel, with Reset and
            // Cancel 80 to either side of centre.
            Build.Text("Question", reset.Window.transform, "Reset the progress of this profile?", 0, 60);
            Build.Button("ConfirmResetButton", reset.Window.transform, reset.ConfirmResetProgess, -80, -40, "Reset");
            Build.Button("CancelResetButton", reset.Window.transform, reset.CancelResetProgess, 80, -40, "Cancel");

            // row counts the buttons in the dictionary's enumeration order and places them five to
            // a line.
            var row = 0;
            foreach (var pair in s_languages)
            {
                var button = Build.Button(pair.Key.ToString(), language.Window.transform, null, -260 + 130 * (row % 5), 150 - 60 * (row++ / 5), pair.Value).gameObject.AddComponent<LanguageButton>();
                button.Language = pair.Key;
                // Clicked is wired only once the LanguageButton component exists, which is why
                // Build.Button is given null.
                button.GetComponent<Button>().onClick.AddListener(button.Clicked);
                // Each language button gets its own Glow child.
                Glow(button.transform);
            }

            // The form reuses the close button that Window built under the panel. Find with a
            // plain name looks only at the panel's direct children, which is where Window put
            // CloseButton.
            EmailForm(email, email.Window.transform.Find("CloseButton").GetComponent<Button>());
        }

        /// <summary>The e-mail form in the window's panel: the address, the register button and its answers, hidden until one is given.</summary>
        static void EmailForm(EmailWindow email, Button exit)
        {
            var panel = email.Window.transform;
            // The address field is a 300 by 40 box, 40 below the panel's centre.
            email.EmailInput = Build.Ui("EmailInput", panel, 0, -40, 300, 40, typeof(Image)).AddComponent<InputField>();
            // Every change of text calls OnEmailUpdate, and the new text passed to the listener is
            // discarded.
            email.EmailInput.onValueChange.AddListener(_ => email.OnEmailUpdate());
            email.RegisterButton = Build.Button("RegisterButton", panel, email.OnRegister, 0, -90, "Subscribe");
            email.ExitButton = exit;
            // LoadingText is kept as a GameObject while the four messages are kept as Text, which
            // is why the loop below takes .gameObject for all but the first.
            email.LoadingText = Build.Text("LoadingText", panel, "Sending...", 0, -130).gameObject;
            // All five messages share the same spot at y -130, under the register button.
            email.InvaliEmailWarning = Build.Text("InvalidEmailText", panel, "That address does not look right.", 0, -130);
            email.AlreadyRegisteredWarning = Build.Text("AlreadyRegisteredText", panel, "That address is already subscribed.", 0, -130);
            email.NetWorkErrorWarning = Build.Text("NetworkErrorText", panel, "No connection. Try again later.", 0, -130);
            email.RegisterSuccess = Build.Text("RegisterSuccessText", panel, "Thank you for subscribing!", 0, -130);
            foreach (var warning in new[] { email.LoadingText, email.InvaliEmailWarning.gameObject, email.AlreadyRegisteredWarning.gameObject,
                email.NetWorkErrorWarning.gameObject, email.RegisterSuccess.gameObject })
                warning.SetActive(false);
        }

        /// <summary>A parental lock window: hold its LockButton to pass (on to the parents window, if one is given), or close it.</summary>
        static MainMenuWindow LockWindow(Transform canvas, string name, MainMenuWindow parents = null)
        {
            // The lock window is built like any other window, so its panel stays hidden until
            // OpenWindow is called.
            var window = Window<MainMenuWindow>(name, canvas);
            Build.Text("Text", window.Window.transform, "For parents: hold the button", 0, 100);
            // The hold target is a 100 by 100 image at the panel's centre, 100 below the
            // instruction text.
            var button = Build.Ui("LockButton", window.Window.transform, 0, 0, 100, 100, typeof(Image)).AddComponent<ParentalLockButton>();
            button.Window = window;
            // The main menu passes its parents window here; the default leaves ParentsWindow null.
            button.ParentsWindow = parents;
            // The button takes the Image of its own Glow child.
            button.Glow = Glow(button.transform).GetComponent<Image>();
            return window;
        }

        /// <summary>A window (Window panel inactive until opened) over a blocker, closed by its CloseButton.</summary>
        static T Window<T>(string name, Transform canvas) where T : MainMenuWindow
        {
            // The root stays active while its Blocker and Panel start hidden, so callers can reach
            // the T component and call OpenWindow on it.
            var window = Build.Ui(name, canvas, 0, 0, 1024, 768).AddComponent<T>();
            // The Blocker is added first, so the panel, as a later sibling, draws above it.
            window.Blocker = Build.Ui("Blocker", window.transform, 0, 0, 1024, 768, typeof(Image));
            window.Window = Build.Ui("Panel", window.transform, 0, 0, 700, 500, typeof(Image));
            // With the panel's half-sizes of 350 and 250, the position (300, 200) puts the close
            // button 50 short of the right and top edges.
            Build.Button("CloseButton", window.Window.transform, window.CloseWindow, 300, 200, "X");
            window.Blocker.SetActive(false);
            window.Window.SetActive(false);
            return window;
        }

        /// <summary>A glow behind a control, shown as "image Glow".</summary>
        static GameObject Glow(Transform parent)
        {
            // The glow is a 10 by 10 image centred on its parent.
            var glow = Build.Ui("Glow", parent, 0, 0, 10, 10, typeof(Image));
            glow.GetComponent<Image>().sprite = new Sprite { name = "Glow" };
            return glow;
        }

        /// <summary>
        /// Age toggles are centred horizontally; callers choose only the height and the label.
        /// </summary>
        static Toggle AgeToggle(string name, Transform parent, float y, ToggleGroup group, string text)
        {
            var toggle = Build.Toggle(name, parent, 0, y, group);
            Build.Text("Label", toggle.transform, text);
            return toggle;
        }

        static void SoundButton(string name, Transform parent, float y, SoundButtonType type, string sprite)
        {
            // The button is made without a click handler, and the SoundButton component added to
            // it holds the type and both sprites.
            var button = Build.Button(name, parent, null, 0, y).gameObject.AddComponent<SoundButton>();
            button.SoundButtonType = type;
            // The sprite names join the label with "On" or "Off", so "Music" gives MusicOn and
            // MusicOff.
            button.soundSprite = new Sprite { name = sprite + "On" };
            button.mutedSoundSprite = new Sprite { name = sprite + "Off" };
        }

        /// <summary>The profile screens: avatar selection, name, delete and age selection, each shown by its animator.</summary>
        static void UserProfiles(Transform canvas)
        {
            // The root Image is kept but disabled, so it draws nothing.
            var go = Build.Ui("UserProfiles", canvas, 0, 0, 1024, 768, typeof(Image));
            go.GetComponent<Image>().enabled = false;
            var profiles = go.AddComponent<UserProfileController>();

            profiles.AvatarSelectionScreen = Build.Panel("AvatarSelectionScreen", go.transform);
            var screen = profiles.AvatarSelectionScreen.transform;
            var avatars = new List<AvatarButton>();
            // Avatars are laid out in enum order, 200 apart from x -300, so the first three sit at
            // -300, -100 and 100. The same order fills AvatarButtons.
            foreach (AvatarType type in Enum.GetValues(typeof(AvatarType)))
            {
                var avatar = Build.Ui(type + "Avatar", screen, -300 + 200 * avatars.Count, 100, 150, 150, typeof(Image)).AddComponent<AvatarButton>();
                avatar.AvatarType = type;
                // The name starts empty and gets an Outline, and the avatar's glow starts hidden.
                avatar.AvatarName = Build.Text("Name", avatar.transform, "", 0, -100);
                avatar.AvatarName.gameObject.AddComponent<Outline>();
                avatar.GlowContainer = Glow(avatar.transform);
                avatar.GlowContainer.SetActive(false);
                avatars.Add(avatar);
            }
            profiles.AvatarButtons = avatars.ToArray();
            // Choose has an empty label, unlike Rename and Delete.
            profiles.ChooseButton = Build.Button("ChooseButton", screen, profiles.ChooseButtonClicked, 0, -150, "");
            profiles.EditButton = Build.Button("EditButton", screen, profiles.EditButtonClicked, -200, -150, "Rename");
            profiles.DeleteButton = Build.Button("DeleteButton", screen, profiles.DeleteButtonClicked, 200, -150, "Delete");

            profiles.EditNameScreen = Build.Panel("EditNameScreen", go.transform);
            screen = profiles.EditNameScreen.transform;
            profiles.EditNameAvatarImage = Build.Ui("AvatarImage", screen, 0, 100, 150, 150, typeof(Image)).GetComponent<Image>();
            profiles.EditNameInputField = Build.Ui("NameField", screen, 0, -20, 300, 40, typeof(Image)).AddComponent<InputField>();
            // CheckName runs on every change of the name text, while ConfirmNameButton starts
            // disabled.
            profiles.EditNameInputField.onValueChange.AddListener(profiles.CheckName);
            profiles.ConfirmNameButton = Build.Button("ConfirmNameButton", screen, profiles.FinshedInputtingName, 0, -100, "OK");
            profiles.ConfirmNameButton.interactable = false;

            profiles.DeleteAvatarScreen = Build.Panel("DeleteAvatarScreen", go.transform);
            screen = profiles.DeleteAvatarScreen.transform;
            profiles.BackgroundFade = Build.Ui("BackgroundFade", screen, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            // The fade image is built disabled inside the delete screen.
            profiles.BackgroundFade.enabled = false;
            profiles.DeleteAcatarImage = Build.Ui("AvatarImage", screen, 0, 100, 150, 150, typeof(Image)).GetComponent<Image>();
            profiles.DeleteAvatarName = Build.Text("Name", screen, "", 0, 0);
            profiles.DeleteAvatarName.gameObject.AddComponent<Outline>();
            Build.Text("Question", screen, "Delete this profile?", 0, -40);
            Build.Button("ConfirmDeleteButton", screen, profiles.ConfirmDeleteButtonClicked, -80, -120, "Delete");
            Build.Button("CancelDeleteButton", screen, profiles.CloseDeleteAvatarScreen, 80, -120, "Cancel");

            profiles.AgeSelectorScreen = Build.Panel("AgeSelectorScreen", go.transform);
            screen = profiles.AgeSelectorScreen.transform;
            // These three profile toggles share their own ToggleGroup, separate from the menu's
            // age selector, and carry empty labels.
            var group = screen.gameObject.AddComponent<ToggleGroup>();
            profiles.Age6To8 = AgeToggle("Age6To8", screen, 100, group, "");
            profiles.Age9To11 = AgeToggle("Age9To11", screen, 40, group, "");
            profiles.Age12Plus = AgeToggle("Age12Plus", screen, -20, group, "");
            profiles.ConfirmAgeButton = Build.Button("ConfirmAgeButton", screen, profiles.ConfirmAgeSelection, 0, -100, "OK");
            // The age screen's OK button also starts disabled.
            profiles.ConfirmAgeButton.interactable = false;
        }

        /// <summary>The credits roll; mainMenu is the menu it hides while it runs.</summary>
        static CreditsRoll Credits(Transform canvas, GameObject mainMenu)
        {
            // The root gets a CanvasGroup, which is handed to the roll as its CanvasGroup.
            var go = Build.Ui("Credits", canvas, 0, 0, 1024, 768, typeof(CanvasGroup));
            var credits = go.AddComponent<CreditsRoll>();
            credits.CanvasGroup = go.GetComponent<CanvasGroup>();
            credits.MainMenu = mainMenu;
            credits.ScrollDuration = 10;
            credits.AutoCloseDelay = 2;
            credits.BlackBackground = Build.Ui("BlackBackground", go.transform, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            var scroll = Build.Ui("CreditsScroll", go.transform, 0, 0, 1024, 768);
            credits.CreditsRectTransform = (RectTransform)scroll.transform;
            credits.CreditsScrollRect = scroll.AddComponent<ScrollRect>();
            // The content is 1600 tall inside a 768-tall scroll view, so it extends past the view
            // and can scroll.
            var content = Build.Ui("Content", scroll.transform, 0, 0, 1024, 1600);
            credits.CreditsScrollRect.content = (RectTransform)content.transform;
            // The logo sits at y 700 and the six lines at y = 500 - 200i: 500, 300, 100, -100,
            // -300 and -500, named Line1 to Line6. All of them lie inside the content's
            // half-height of 800.
            credits.Logo = Build.Ui("Logo", content.transform, 0, 700, 300, 150, typeof(Image)).GetComponent<Image>();
            var lines = new[] { "Credits", "Game design", "Programming", "Art and animation", "Music and sound", "Thank you for playing!" };
            for (var i = 0; i < lines.Length; i++) Build.Text("Line" + (i + 1), content.transform, lines[i], 0, 500 - 200 * i);
            return credits;
        }
    }
}
