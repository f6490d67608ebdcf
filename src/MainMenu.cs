/*
 * Runs the main-menu scene with Unity's immediate-mode GUI. Awake sets up options, stores the
 * result of Game.TryGet in Game.inst, and registers every menu screen as a named window in
 * Windows. OnGUI then paints the background and calls win.Draw, which runs the current window's
 * draw method, and draws the header, settings button and fade-in overlay on top. Screens switch
 * through win.ShowWindow, and Escape and every back button go through ButtonBack, which maps each
 * window name to its parent. Sizes are recomputed from screen height each frame, and a few fields
 * carry choices and locks from one frame to the next.
 */
using System;
using System.Collections;
using System.Linq;
using static L;
using DalriVex.Center;
using UnityEngine;
using Object = UnityEngine.Object;


public class MainMenu: MonoBehaviour{
    /// <summary>
    /// Column width, button height and gap are set in Update from screen height only. On a
    /// 1080-pixel-tall screen they are 702, 91.26 and 18.252, and every draw method reads them.
    /// </summary>
    float buttonsWidth;
    float buttonsHeight;
    float padd;
    /// <summary>
    /// Windows are keyed by the draw methods' names as strings, and ButtonBack and OnGUI compare
    /// CurrentWindow against these exact strings, so a renamed key must change in all of them.
    /// </summary>
    Windows win;

    /// <summary>
    /// An empty string means no prompt. The only other value set is "start_new_game_message", which
    /// serves as both a state flag and the localization key passed to _().
    /// </summary>
    string message;
    /// <summary>
    /// Difficulty index (0, 1 or 2) picked in DiffBox. It is kept here so the Start button in
    /// DrawSelectAddons can pass the same value to Game.Init.
    /// </summary>
    int difficulty;

    /// <summary>
    /// Scroll offset of the add-on list. Update adds the touch drag delta, and BeginScrollView in
    /// DrawSelectAddons writes the clamped position back.
    /// </summary>
    Vector2 scroll;
    /// <summary>
    /// Set to true when a scene load begins and never cleared in this class. Together with the
    /// checks in OnGUI and DrawPlayGame, it greys out the controls so a second start or load can't
    /// be pressed while loading.
    /// </summary>
    bool disableGUI;
    /// <summary>
    /// True while ConnectTimer is waiting, which greys out the connect, leaderboard and
    /// achievements buttons.
    /// </summary>
    bool disableGpg;
    /// <summary>
    /// Fade-in amount: 1 in Start, lowered by 0.06 each FixedUpdate and drawn with alpha
    /// sqrt(shadow). After 10 steps shadow is 0.4 and alpha about 0.63, and the 17th step clamps it
    /// to 0.
    /// </summary>
    float shadow;
    Texture2D shadowImage;

    bool isInternet => Application.internetReachability != NetworkReachability.NotReachable;


    /// <summary>
    /// Options.Init runs first because later steps, and the draw methods, read Options. The main
    /// window is shown instantly with no transition.
    /// </summary>
    void Awake(){
        message = String.Empty;
        Options.Init();
        Game.inst = Game.TryGet();
        PluginManager.Init();
        win = new Windows();
        // The main window bundles two draw methods, so the social bar and add-on flags appear only
        // on the main screen.
        win.Add("DrawMainButtons", () => { DrawMainButtons(); DrawBorderButtons(); }, AnimationType.Transparent);
        win.Add("DrawOptions", DrawOptions, AnimationType.Transparent);
        win.Add("DrawPlayGame", DrawPlayGame, AnimationType.Transparent);
        win.Add("DrawNewGame", DrawNewGame, AnimationType.Transparent);
        win.Add("DrawSelectLanguage", DrawSelectLanguage, AnimationType.Transparent);
        win.Add("DrawSelectAddons", DrawSelectAddons, AnimationType.Transparent);
        win.ShowWindowInstant("DrawMainButtons");

        // For difficulties 0, 1 and 2, a stored total score is submitted only when it lies from 1
        // to 999. A missing key reads as 0 and is skipped, and so is any score of 1000 or more.
        if (PlayerPrefs.GetInt("total_score_0", 0) > 0 && PlayerPrefs.GetInt("total_score_0", 0) < 1000) SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_EASY", PlayerPrefs.GetInt("total_score_0", 0));
        if (PlayerPrefs.GetInt("total_score_1", 0) > 0 && PlayerPrefs.GetInt("total_score_1", 0) < 1000) SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_NORMAL", PlayerPrefs.GetInt("total_score_1", 0));
        if (PlayerPrefs.GetInt("total_score_2", 0) > 0 && PlayerPrefs.GetInt("total_score_2", 0) < 1000) SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_HARD", PlayerPrefs.GetInt("total_score_2", 0));
    }

    /// <summary>
    /// Starts the overlay fully opaque and builds the solid black texture it is drawn with.
    /// </summary>
    void Start(){
        SGAnalytics.NewDesignEvent("start");
        shadow = 1f;
        shadowImage = GUIPlus.GetFilledTexture(Color.black);
    }

    /// <summary>
    /// Starts authentication with no callback, then checks every 0.5 s for up to 3 s (six waits)
    /// and re-enables the buttons either on connection or on timeout. Success isn't checked here,
    /// because DrawMainButtons picks its buttons from IsConnected each frame.
    /// </summary>
    IEnumerator ConnectTimer(){
        SGStoreGameServices.Authenticate(null);
        disableGpg = true;
        var elapsedTime = 3f;
        while (!SGStoreGameServices.IsConnected && elapsedTime > 0f){
            yield return new WaitForSeconds(0.5f);
            elapsedTime -= 0.5f;
        }
        disableGpg = false;
    }

    /// <summary>
    /// The fade and window animations advance once per fixed step rather than once per rendered
    /// frame, so their speed follows the fixed timestep.
    /// </summary>
    void FixedUpdate(){
        shadow = Mathf.Clamp01(shadow - 0.06f);
        win.Update();
    }

    void Update(){
        buttonsWidth = UnityEngine.Screen.height * 0.65f;
        buttonsHeight = buttonsWidth * 0.13f;
        padd = buttonsHeight * 0.2f;

        // Unity reports the Android back key as Escape, so the hardware back button also goes
        // through ButtonBack.
        if (Input.GetKeyDown(KeyCode.Escape)) ButtonBack();
        if (TouchHelper.Instance != null) scroll += TouchHelper.Instance.scroll;
    }

    /// <summary>
    /// An open prompt is cleared first, so back dismisses it before any navigation happens. On the
    /// main window back quits the app, and any window not listed here is left as is.
    /// </summary>
    void ButtonBack(){
        if (message != String.Empty) message = String.Empty;
        else if ("DrawMainButtons" == win.CurrentWindow) Application.Quit();
        else if ("DrawPlayGame" == win.CurrentWindow || "DrawOptions" == win.CurrentWindow) win.ShowWindow("DrawMainButtons", true);
        else if ("DrawSelectLanguage" == win.CurrentWindow) win.ShowWindow("DrawOptions", true);
        else if ("DrawNewGame" == win.CurrentWindow) win.ShowWindow("DrawPlayGame", true);
        else if ("DrawStartGame" == win.CurrentWindow) win.ShowWindow("DrawPlayGame", true);
        else if ("DrawSelectAddons" == win.CurrentWindow) win.ShowWindow("DrawNewGame", true);
    }

    /// <summary>
    /// The title bar matches the button column's width, sits at 22% of screen height and is 0.8 of
    /// a button tall. Its style is rebuilt on every call.
    /// </summary>
    void DrawTitle(string text){
        var style = new GUIStyle("box");
        style.normal.background = Loader.GetTexture("menu_header_fon");
        style.fontSize = Mathf.RoundToInt(UnityEngine.Screen.height * 0.05f);
        style.normal.textColor = Color.white;

        var barWidth = buttonsWidth;
        GUI.Label(new Rect(UnityEngine.Screen.width / 2f - barWidth / 2f, UnityEngine.Screen.height * 0.22f, barWidth, buttonsHeight * 0.8f), text, style);
    }

    /// <summary>
    /// The shop overlay and promo banner return early, so the menu isn't drawn beneath them.
    /// Controls are disabled while a purchase result is pending or disableGUI is set. The flag is
    /// restored to true right after win.Draw, so only window contents are greyed out.
    /// </summary>
    void OnGUI(){
        GUIPlus.CheckFonts();
        if (IAPManager.Instance.Shop.OnGUI()) return;
        if (SGPromo.IsShowingBanner) return;
        if (IAPManager.Instance.isWaitResult || disableGUI) GUI.enabled = false;

        // The difficulty and add-on screens use a different background from the other menu
        // screens.
        if(win.CurrentWindow == "DrawNewGame" || win.CurrentWindow == "DrawSelectAddons") GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("bg_1"), ScaleMode.ScaleAndCrop);
        else GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("menu_fon"), ScaleMode.ScaleAndCrop);



        // The custom style at index 11 of the skin gets a font size of 4% of screen height, set on
        // every repaint.
        GUI.skin.customStyles[11].fontSize = (int)(UnityEngine.Screen.height * 0.04f);

        var titleStyle = new GUIStyle("center");
        titleStyle.fontSize = Mathf.RoundToInt(UnityEngine.Screen.height * 0.1f);

        // headWidth is the width of the middle header piece (1.1 x screen height). blockWidth
        // fills each side: on a 1920x1080 screen this is 1188 wide, leaving 366 on each side, and
        // the header is 194 tall.
        float headWidth = Mathf.Round(UnityEngine.Screen.height * 1.1f);
        float headHeight = Mathf.Round(UnityEngine.Screen.height * 0.18f);
        float blockWidth = Mathf.Round(UnityEngine.Screen.width/2 - headWidth/2);

        // The window is drawn before the header, so the header pieces paint over any window
        // content that reaches the top.
        win.Draw();
        GUI.enabled = true;
        GUI.DrawTexture(new Rect(0, 0, blockWidth, headHeight), Loader.GetTexture("menu_upper_left"));
        GUI.DrawTexture(new Rect(blockWidth, 0, headWidth, headHeight), Loader.GetTexture("menu_upper_middle"));
        GUI.Label(new Rect(blockWidth, headHeight * 0.1f, headWidth, headHeight), "DICTATOR", titleStyle);
        GUI.DrawTexture(new Rect(blockWidth + headWidth, 0, blockWidth, headHeight), Loader.GetTexture("menu_upper_right"));

        var settingsSize = UnityEngine.Screen.height * 0.1f;
        // A square button, 10% of screen height, in the top-right corner, lowered by 20% of its
        // own size. It opens Options from any window.
        if (GUI.Button(new Rect(UnityEngine.Screen.width - settingsSize, settingsSize * 0.2f, settingsSize, settingsSize), string.Empty, "settings")){
            win.ShowWindow("DrawOptions", true);
        }

        // The overlay is drawn last, so it covers everything during the fade. Once shadow reaches
        // 0 it is skipped.
        if (shadow > 0f){
            GUI.color = new Color(0f, 0f, 0f, Mathf.Sqrt(shadow));
            GUI.DrawTexture(GUIPlus.ScreenRectFull, shadowImage, ScaleMode.StretchToFill);
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Draws a centred bar of link buttons along the bottom and a column of add-on purchase flags
    /// down the left edge. Each link button logs an analytics event before opening its page.
    /// </summary>
    void DrawBorderButtons(){
        var h = buttonsHeight * 1.2f;
        var shareBarStyle = new GUIStyle("label");
        shareBarStyle.normal.background = Loader.GetTexture("menu_share_fon");
        int sharePadding = Mathf.RoundToInt(UnityEngine.Screen.height * 0.037f);
        shareBarStyle.padding = new RectOffset(sharePadding*4, sharePadding*4, sharePadding, sharePadding);

        var optionsShare = new[]{GUILayout.Height(h), GUILayout.Width(h)};

        // At 1080 pixels high, h is 109.5 and sharePadding rounds 39.96 to 40, so the area starts
        // at y = 1080 - 109.5 - 80 = 890.5. The flexible spaces on both sides centre the bar.
        GUILayout.BeginArea(new Rect(0, UnityEngine.Screen.height - h - sharePadding*2, UnityEngine.Screen.width, buttonsHeight * 2 + sharePadding*2));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();


        GUILayout.BeginHorizontal(string.Empty, shareBarStyle);
        if (GUILayout.Button(String.Empty, "t_button", optionsShare)){
            SGAnalytics.NewDesignEvent("Menu:Twitter");
            Application.OpenURL("https://twitter.com/example_studio");
        }
        GUILayout.Space(UnityEngine.Screen.height * 0.05f);
        if (GUILayout.Button(String.Empty, "f_button", optionsShare)){
            SGAnalytics.NewDesignEvent("Menu:Facebook");
            Application.OpenURL("https://www.facebook.com/examplestudio");
        }
        GUILayout.Space(UnityEngine.Screen.height * 0.05f);
        if (GUILayout.Button(String.Empty, "v_button", optionsShare)){
            SGAnalytics.NewDesignEvent("Menu:Vk");
            Application.OpenURL("https://vk.com/examplestudio");
        }
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();


        // The flag column is 1.5 flag-heights wide (243 at 1080 high) and starts a quarter of the
        // way down the screen.
        var flagHeight = UnityEngine.Screen.height * 0.15f;
        GUILayout.BeginArea(new Rect(0, 0, flagHeight*1.5f, UnityEngine.Screen.height));
        GUILayout.Space(UnityEngine.Screen.height * 0.25f);

        var addonFlagStyle = new GUIStyle();
        addonFlagStyle.normal.background = Loader.GetTexture("menu_left_flag");
        int addonFlagPadding = Mathf.RoundToInt(flagHeight * 0.2f);
        addonFlagStyle.alignment = TextAnchor.MiddleRight;
        addonFlagStyle.padding = new RectOffset(addonFlagPadding, addonFlagPadding, addonFlagPadding, addonFlagPadding);
        addonFlagStyle.stretchHeight = false;
        addonFlagStyle.stretchWidth = true;
        // Only add-on 0 is offered; each unpurchased add-on gets a flag button that opens its
        // store item. The index is copied to addonId so the purchase callback keeps it.
        for (int i = 0; i < 1; i++){
            // A flag is shown only while the stored purchase flag for that index is 0. Any nonzero
            // value hides it.
            if (PlayerPrefs.GetInt("addon_purchased_" + i, 0) == 0){
                if (GUILayout.Button(Loader.GetTexture("icons/addon_" + i), addonFlagStyle, GUILayout.Height(flagHeight))){
                    if (i == 0) SGAnalytics.NewDesignEvent("IAP:DLC:War");
                    var addonId = i;
                    IAPManager.Instance.Shop.ShowPurchase("dlc_" + addonId, false, () => {
                        Debug.Log("Options.BuyAddon " + addonId);
                        Options.BuyAddon(addonId);
                    });
                }
                
                GUILayout.FlexibleSpace();
            }
        }
        GUILayout.EndArea();
        
        
    }

    /// <summary>
    /// Draws a centred column of buttons, with flexible spaces above and below to centre it
    /// vertically. The buttons shown depend on connection state, whether rating has been done, and
    /// full-version state.
    /// </summary>
    void DrawMainButtons(){
        GUILayout.BeginArea(new Rect(UnityEngine.Screen.width/2-buttonsWidth / 2f, 0, buttonsWidth, UnityEngine.Screen.height));

        GUILayout.FlexibleSpace();
        if (GUIPlus.Button(_("play"), "mainmenubutton",GUILayout.Height(buttonsHeight))){
                win.ShowWindow("DrawPlayGame", true);
        }

        GUILayout.Space(padd);
        // The outer enabled state is saved and combined with disableGpg, so a disable from OnGUI
        // still holds. It is restored after the services buttons so the buttons below are
        // unaffected.
        var guiEnabled = GUI.enabled;
        GUI.enabled = !disableGpg && GUI.enabled;
        // While not connected, a single connect button is shown. Once connected it is replaced by
        // leaderboard and achievements buttons.
        if (!SGStoreGameServices.IsConnected){
            if (GUIPlus.Button(new GUIContent(_("google_play_service"), Loader.GetTexture("play_games_logo")), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                SGAnalytics.NewDesignEvent("Connect");
                StartCoroutine(ConnectTimer());
            }
        } else{
            if (GUIPlus.Button(_("leaderboard"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                SGAnalytics.NewDesignEvent("Leaderboards");
                SGStoreGameServices.ShowLeaderboards();
            }
            GUILayout.Space(padd);
            if (GUIPlus.Button(_("achievements"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                SGAnalytics.NewDesignEvent("Achievements");
                SGStoreGameServices.ShowAchievements();
            }
        }

        GUI.enabled = guiEnabled;
        // The flag is saved before the store page opens, so the rate button disappears from the
        // next frame on.
        if (PlayerPrefs.GetInt("rate", 0) == 0){
            GUILayout.Space(padd);
            if (GUIPlus.Button(_("rate"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                PlayerPrefs.SetInt("rate", 1);
                PlayerPrefs.Save();
                Application.OpenURL(Options.GetMarketLink());
            }
        }

        if (!Options.IsFullVersion){
            GUILayout.Space(padd);
            if (GUIPlus.Button(_("buy_full"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                SGAnalytics.NewDesignEvent("IAP:Full:Menu");
                BuyFullAction();
            }
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws the sound toggle row, a language button when more than one locale exists, a restore
    /// button on iPhone, and back.
    /// </summary>
    void DrawOptions(){
        DrawTitle(_("options"));
        GUILayout.BeginArea(new Rect(UnityEngine.Screen.width/2-buttonsWidth / 2f, 0, buttonsWidth, UnityEngine.Screen.height));
        GUILayout.FlexibleSpace();

        // A copy of the menu button style with its backgrounds removed. Its text is grey when off
        // and red when on, so the row's own box is the only frame.
        var labelStyle = new GUIStyle("mainmenubutton");
        labelStyle.active.background = null;
        labelStyle.onActive.background = null;
        labelStyle.normal.background = null;
        labelStyle.normal.textColor = new Color32(100, 100, 100, 255);
        labelStyle.onNormal.textColor = new Color32(200, 0, 0, 255);
        labelStyle.stretchWidth = false;
        labelStyle.wordWrap =false;
        GUILayout.BeginHorizontal(String.Empty, "mainmenubutton");
        GUILayout.FlexibleSpace();
        // Speaker icons appear on both sides of the label only while sound is on.
        if (Options.SoundEffects){
            GUILayout.Label(Loader.GetTexture("settings_sound_left"), "right", GUILayout.Height(buttonsHeight), GUILayout.Width(buttonsHeight));
        }
        Options.SoundEffects = GUIPlus.Toggle(Options.SoundEffects, _("sound"), labelStyle, GUILayout.Height(buttonsHeight));
        if (Options.SoundEffects){
            GUILayout.Label(Loader.GetTexture("settings_sound_right"), "left", GUILayout.Height(buttonsHeight), GUILayout.Width(buttonsHeight));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        // GetLastRect here is the whole horizontal group, so this invisible button makes the icons
        // and the empty space of the row clickable too.
        if (GUI.Button(GUILayoutUtility.GetLastRect(), String.Empty, GUIStyle.none)) Options.SoundEffects = !Options.SoundEffects;

        GUILayout.Space(padd);
        if (L.Localization.Locales.Count > 1){
            if (GUIPlus.Button(_("language"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                win.ShowWindow("DrawSelectLanguage", true);
            }
        }

        GUILayout.Space(padd);
        if (Application.platform == RuntimePlatform.IPhonePlayer){
            if (GUIPlus.Button(_("restore"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                IAPManager.Instance.TryToRestore();
            }
        }

        GUILayout.Space(padd*2);
        if (GUIPlus.Button(_("back"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
            ButtonBack();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// The screen has two modes chosen by message: a yes/no confirmation box, or the new, load and
    /// back buttons.
    /// </summary>
    void DrawPlayGame(){
        DrawTitle(_("play_game"));
        GUILayout.BeginArea(new Rect(UnityEngine.Screen.width/2-buttonsWidth / 2f, 0, buttonsWidth, UnityEngine.Screen.height));

        GUILayout.FlexibleSpace();

        var messageStyle = new GUIStyle("center");
        messageStyle.wordWrap = true;
        // Yes moves on to the difficulty screen and leaves message set. No, like back, clears it
        // and returns to the button list.
        if (message == "start_new_game_message"){
            GUILayout.BeginVertical(String.Empty, "box");
            GUILayout.Label(_(message), messageStyle, GUILayout.ExpandWidth(true), GUILayout.Height(UnityEngine.Screen.height * 0.3f));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUIPlus.Button(_("yes"), "menuHardButton", GUILayout.Width(buttonsWidth * 0.4f), GUILayout.Height(buttonsHeight*0.8f))){
                win.ShowWindow("DrawNewGame", true);
            }
            GUILayout.FlexibleSpace();
            if (GUIPlus.Button(_("no"), "menuHardButton", GUILayout.Width(buttonsWidth * 0.4f), GUILayout.Height(buttonsHeight*0.8f))){
                message = String.Empty;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.Space(buttonsWidth * 0.05f);
            GUILayout.EndVertical();
        } else{
            if (GUIPlus.Button(_("new_game"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                // With no game in Game.inst the difficulty screen opens directly. Otherwise the
                // confirmation prompt is raised first.
                if (Game.inst == null){
                    win.ShowWindow("DrawNewGame", true);
                } else message = "start_new_game_message";
            }

            GUILayout.Space(padd);
            // Load is enabled only when Game.inst exists and no load has started. disableGUI is
            // set before LoadLevel, so the buttons grey out while the scene loads.
            GUI.enabled = Game.inst != null && !disableGUI;
            if (GUIPlus.Button(_("load_game"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                disableGUI = true;
                Application.LoadLevel("game");
            }

            GUI.enabled = !disableGUI;
            GUILayout.Space(padd*3);
            if (GUIPlus.Button(_("back"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                ButtonBack();
            }
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Draws one difficulty card. Its description is formatted with Game.DiffMoney[diff], so diff
    /// must be a valid index there. Difficulty 0 is always playable, and 1 and 2 need the full
    /// version.
    /// </summary>
    void DiffBox(int diff){

        var descriptionStyle = new GUIStyle("left");
        int descriptionPadding = Mathf.RoundToInt(UnityEngine.Screen.height * 0.01f);
        descriptionStyle.padding = new RectOffset(descriptionPadding*2, descriptionPadding, descriptionPadding, descriptionPadding);
        descriptionStyle.fontSize = Mathf.RoundToInt(UnityEngine.Screen.height * 0.02f);
        descriptionStyle.wordWrap = true;

        float widSmall = UnityEngine.Screen.width * 0.27f;

        GUILayout.BeginVertical(String.Empty, "redbox");
        GUILayout.Label(_("difficulty_" + diff), "center", GUILayout.Width(widSmall), GUILayout.Height(widSmall * 0.22f));
        GUILayout.Label(Loader.GetTexture("diff_" + diff), "center", GUILayout.Width(widSmall), GUILayout.Height(widSmall * 0.9f));
        GUILayout.Label(_("desc_difficulty_" + diff, Game.DiffMoney[diff]), descriptionStyle, GUILayout.Width(widSmall), GUILayout.Height(widSmall * 0.3f));
        GUILayout.Space(5);
        GUILayout.EndVertical();

        if (Options.IsFullVersion || diff == 0){
            // The last rect is the card's vertical group, so this invisible button covers the
            // whole card.
            if (GUI.Button(GUILayoutUtility.GetLastRect(), String.Empty, GUIStyle.none)){
                difficulty = diff;
                // With no add-on purchased the game starts at once. Otherwise the add-on screen
                // opens, and the difficulty stored above is kept for its Start button.
                if(Options.Addons.All(o=>!o.IsPurchased)){
                    disableGUI = true;
                    Game.Init(difficulty, Options.Addons.Where(o=>o.IsActive));
                    Application.LoadLevel("game");
                }else win.ShowWindow("DrawSelectAddons", true);
            }
        } else{
            var onlyInFullStyle = new GUIStyle("box");
            onlyInFullStyle.wordWrap = true;
            // A locked card gets a box-styled button over it with the "only in full" text, which
            // opens the full-version purchase.
            if (GUI.Button(GUILayoutUtility.GetLastRect(), _("only_in_full"), onlyInFullStyle)){
                SGAnalytics.NewDesignEvent("IAP.Full.Difficulty");
                BuyFullAction();
            }
        }
    }

    /// <summary>
    /// Three difficulty cards sit in one row with flexible spaces spreading them evenly, and a back
    /// button sits bottom-left in a white bar.
    /// </summary>
    void DrawNewGame(){
        GUILayout.BeginArea(GUIPlus.ScreenRectFull);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        DiffBox(0);
        GUILayout.FlexibleSpace();
        DiffBox(1);
        GUILayout.FlexibleSpace();
        DiffBox(2);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(UnityEngine.Screen.height * 0.05f);
        GUILayout.BeginHorizontal(String.Empty, "whitebutton");
        var backStyle = new GUIStyle("left");
        backStyle.normal.textColor = new Color32(200, 0, 0, 255);
        if (GUIPlus.Button(new GUIContent(_("back"), Loader.GetTexture("arrow_backward")), backStyle, GUILayout.Width(UnityEngine.Screen.width * 0.2f), GUILayout.Height(UnityEngine.Screen.height * 0.1f))){
            ButtonBack();
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// The current language is drawn between two arrows, and tapping it only returns to Options.
    /// Any other language switches the locale, saves it under "language", and then returns.
    /// </summary>
    void DrawSelectLanguage(){
        DrawTitle(_("select_language"));
        GUILayout.BeginArea(new Rect(UnityEngine.Screen.width/2-buttonsWidth / 2f, UnityEngine.Screen.height * 0.2f, buttonsWidth, UnityEngine.Screen.height * 0.8f));
        GUILayout.FlexibleSpace();
        foreach (var lang in L.Localization.Locales){
            if (lang == L.Localization.CurrentLanguage){
                GUILayout.BeginHorizontal(String.Empty, "mainmenubutton");
                GUILayout.Label(Loader.GetTexture("arrow_backward"), "right", GUILayout.Height(buttonsHeight));
                GUILayout.Label(lang.ToUpper(), "mainmenubutton", GUILayout.Height(buttonsHeight));
                GUILayout.Label(Loader.GetTexture("arrow_forward"), "left", GUILayout.Height(buttonsHeight));
                GUILayout.EndHorizontal();
                if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) win.ShowWindow("DrawOptions", true);
            } else if (GUIPlus.Button(lang.ToUpper(), "mainmenubutton", GUILayout.Height(buttonsHeight))){
                L.Localization.SwitchToLocale(lang);
                PlayerPrefs.SetString("language", lang);
                PlayerPrefs.Save();
                win.ShowWindow("DrawOptions", true);
            }
        }

        GUILayout.Space(buttonsHeight*0.5f);
        if (GUIPlus.Button(_("back"), "mainmenubutton", GUILayout.Height(buttonsHeight))){
            win.ShowWindow("DrawOptions", true);
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Lists purchased add-ons in a scroll view, each with a toggle for IsActive. Start launches
    /// the game with the difficulty kept from DiffBox and the add-ons left active.
    /// </summary>
    void DrawSelectAddons(){
        var addonStyle = new GUIStyle("left");
        addonStyle.normal.textColor = Color.white;
        addonStyle.stretchWidth = true;
        addonStyle.clipping = TextClipping.Clip;

        var addonTitleStyle = new GUIStyle("left");
        addonTitleStyle.normal.textColor = Color.red;
        addonTitleStyle.stretchWidth = true;
        addonTitleStyle.clipping = TextClipping.Clip;
        
        GUILayout.BeginArea(GUIPlus.ScreenRectFull);
        GUILayout.Space(UnityEngine.Screen.height * 0.25f);
        GUILayout.BeginVertical(string.Empty, "box");
        GUILayout.Space(5);
        scroll = GUILayout.BeginScrollView(scroll);

        var h = UnityEngine.Screen.height * 0.15f;
        foreach (var addon in Options.Addons.Where(o=>o.IsPurchased)){
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Loader.GetTexture("icons/addon_" + addon.Id), "center", GUILayout.Height(h), GUILayout.Width(h));

            // The rects reserved by layout, a left cap, a fixed gap of 70% of screen height and a
            // 4-pixel right cap, frame a three-part background. The middle piece stretches from
            // the left cap's right edge to the right cap's x.
            var leftCapRect = GUILayoutUtility.GetRect(h * 0.2f, h);
            GUILayout.Space(UnityEngine.Screen.height*0.7f);
            var rightCapRect = GUILayoutUtility.GetRect(4, h);
            
            var backRect = new Rect(leftCapRect.xMax, leftCapRect.y, rightCapRect.x - leftCapRect.xMax, leftCapRect.height);
            GUI.DrawTexture(leftCapRect, Loader.GetTexture("fat_button_pt_1"));
            GUI.DrawTexture(backRect, Loader.GetTexture("fat_button_pt_2"));
            GUI.DrawTexture(rightCapRect, Loader.GetTexture("fat_button_pt_3"));
            
            // The name fills the top 30% of the background rect and the description the remaining
            // 70%, both clipped to its width.
            GUI.Label(new Rect(backRect.x, backRect.y, backRect.width, backRect.height * 0.3f), _("addon_name_" + addon.Id), addonTitleStyle);
            GUI.Label(new Rect(backRect.x, backRect.y+backRect.height * 0.3f, backRect.width, backRect.height * 0.7f), _("addon_desc_" + addon.Id), addonStyle);
            GUILayout.Space(10);
            GUILayout.BeginVertical(GUILayout.Height(h));
            
            GUILayout.FlexibleSpace();
            // The toggle writes straight to addon.IsActive, which is what the Where filter passed
            // to Game.Init reads.
            addon.IsActive = GUILayout.Toggle(addon.IsActive, string.Empty, GUILayout.Height(buttonsHeight), GUILayout.Width(buttonsHeight));
            GUILayout.FlexibleSpace();
            
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            GUILayout.Space(buttonsHeight * 0.2f);
        }

        GUILayout.EndScrollView();
        GUILayout.Space(5);
        GUILayout.EndVertical();
        GUILayout.Space(UnityEngine.Screen.height * 0.05f);
        GUILayout.BeginHorizontal(String.Empty, "whitebutton");
        var style = new GUIStyle("center");
        style.alignment = TextAnchor.MiddleLeft;
        style.wordWrap = false;
        style.normal.textColor = new Color32(200, 0, 0, 255);
        GUILayout.BeginHorizontal();
        GUILayout.Label(Loader.GetTexture("arrow_backward"), GUIStyle.none, GUILayout.Height(UnityEngine.Screen.height * 0.1f), GUILayout.Width(UnityEngine.Screen.height * 0.1f));
        GUILayout.Label(_("back"), style, GUILayout.Height(UnityEngine.Screen.height * 0.1f));
        GUILayout.EndHorizontal();
        // The arrow and label are grouped so this invisible button covers both.
        if (GUI.Button(GUILayoutUtility.GetLastRect(), String.Empty, GUIStyle.none)){
            ButtonBack();
        }

        GUILayout.FlexibleSpace();
        style.alignment = TextAnchor.MiddleRight;
        GUILayout.BeginHorizontal();
        GUILayout.Label(_("start"), style, GUILayout.Height(UnityEngine.Screen.height * 0.1f));
        GUILayout.Label(Loader.GetTexture("arrow_forward"), "center", GUILayout.Height(UnityEngine.Screen.height * 0.1f), GUILayout.Width(UnityEngine.Screen.height * 0.1f));
        GUILayout.EndHorizontal();
        // Same start path as picking a difficulty with no purchased add-ons, except the active
        // filter now reflects the toggles above.
        if (GUI.Button(GUILayoutUtility.GetLastRect(), String.Empty, GUIStyle.none)){
            disableGUI = true;
            Game.Init(difficulty, Options.Addons.Where(o=>o.IsActive));
            Application.LoadLevel("game");
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }


    /// <summary>
    /// Opens the "full" purchase, whose callback removes the banner through Options.
    /// </summary>
    void BuyFullAction(){
        IAPManager.Instance.Shop.ShowPurchase("full", false, () => { Options.RemoveBanner(); });
    }
}
