/*
 * Runs one game session's screens as a state machine: the GameProgress coroutine takes each month
 * through phases kept in Game.inst.Progress (0 decision, 1 police report, 2 actions, 3 month
 * advance, 4 war, 5 revolution and killer, 6 achievements and news) and saves after most of them,
 * so a reload resumes at the same phase. Each phase shows a named window registered in Awake and
 * then blocks in WaitForNext until a button callback sets the shared nextWindow flag. OnGUI draws
 * the current window on every GUI pass, layering a loading screen, cinematic mode, help overlay
 * and menu through the isWait, showVideo, helpText and menu flags. Touch callbacks set one-shot
 * swipe flags that BottomPanel turns into its back and next actions. The save file is written on
 * pause and destroy until ShowEndGame deletes it and sets dontSave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameBehaviour : MonoBehaviour
{
    /// <summary>
    /// Registry of named window callbacks; OnGUI and Update compare its CurrentWindow string
    /// against the names added in Awake, so a renamed window must be changed in all three places.
    /// </summary>
    private Windows win;
    /// <summary>
    /// The one handshake between GUI callbacks and the coroutines: button lambdas set it to true,
    /// and WaitForNext ends its loop on it and resets it to false.
    /// </summary>
    private bool nextWindow;
  
    /// <summary>
    /// The decision or political action currently on screen. DrawDecision casts it to Decision, so
    /// it must hold a Decision whenever that window is shown; ActionButtonFunc replaces it with the
    /// chosen PoliticalAction.
    /// </summary>
    private IAdvice currentAdvice;

    private News currentNews;
    private List<PoliticalAction> currentActionList;
   

    private GameMenu menu;
    /// <summary>
    /// Empty means no help overlay; otherwise it holds a "help_N" key that HelpWindow looks up.
    /// While it is non-empty, OnGUI and BottomPanel disable the rest of the GUI.
    /// </summary>
    private string helpText = string.Empty;
    /// <summary>
    /// en-US number format with a space as group separator, so "#,0" renders 1234567 as "1 234 567"
    /// for every money label.
    /// </summary>
    private NumberFormatInfo nfi;
    /// <summary>
    /// While true, OnGUI skips the backgrounds, help overlay and menu and draws only the current
    /// window over the cinematic prefab that the running sequence instantiated.
    /// </summary>
    private bool showVideo;
    /// <summary>
    /// Set by DecisionButtonFunc for any applied or rejected decision and cleared at the end of
    /// phase 1, so phase 3 shows the police report again only when a decision was made during the
    /// actions phase.
    /// </summary>
    private bool needShowPoliceReport;
    /// <summary>
    /// Action group 0 to 3 picked in DrawActions; group 0 adds the fraction tabs to DrawActionList
    /// and group 3 can show the all-credits-requested message.
    /// </summary>
    private int selectedGroup;
    /// <summary>
    /// Filter for group 0 in DrawActionList; it keeps the enum's default value until a tab is
    /// toggled.
    /// </summary>
    private FractionEnum selectedFraction;
    /// <summary>
    /// Caption read by DrawTitledWindow and DrawMoneyResult; each sequence sets it just before
    /// showing one of those windows.
    /// </summary>
    private string windowTitleText;
    private Vector2 scroll;
    /// <summary>
    /// Realtime stamp taken at the end of each GameProgress loop; DrawDayScore measures its
    /// floating recurring-money animation from it.
    /// </summary>
    private float startFlow;
    /// <summary>
    /// Formatted credit amount shown by DrawMoneyResult; empty while the request is pending, after
    /// a rejection and after the money is paid out.
    /// </summary>
    private string creditMoney;
    /// <summary>
    /// True from Awake until GameProgress finishes its opening three-second wait and ad step; OnGUI
    /// shows only the loading screen meanwhile.
    /// </summary>
    private bool isWait;
    /// <summary>
    /// Ends the wait loops in MoneyRequestCoroutine: in the first stage only its timer sets it, in
    /// the second only the Next button in DrawMoneyResult does.
    /// </summary>
    private bool passMoneyVideo;
    /// <summary>
    /// Becomes true five seconds into the second stage of MoneyRequestCoroutine; until then
    /// DrawMoneyResult leaves an empty space instead of the button.
    /// </summary>
    private bool showMoneyNextButton;
    /// <summary>
    /// Picks the "tip_of_day_N" text on the loading screen; the integer Random.Range excludes its
    /// upper bound, so the value is 0–18, or 1–18 in the full version.
    /// </summary>
    private int tipId;
    /// <summary>
    /// Set by ShowEndGame after it deletes the save, so that OnDestroy does not write the finished
    /// game back to disk.
    /// </summary>
    private bool dontSave;

    /// <summary>
    /// On going to the background the session is saved through OnDestroy, and non-full versions
    /// draw a new tip for the loading screen.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("pause");
        if (pauseStatus)
        {
            OnDestroy();
            if (!Options.IsFullVersion)
            {
                tipId = UnityEngine.Random.Range(Options.IsFullVersion ? 1 : 0, 19);
            }
        }
    }

    /// <summary>
    /// Also runs from OnApplicationPause, so the save is written on every pause as well as on scene
    /// unload.
    /// </summary>
    private void OnDestroy()
    {
        if (!dontSave)
        {
            Options.SerializeToFile(Game.inst, Game.SavePath);
        }
    }

    /// <summary>
    /// Registers every window name that ShowWindow and SlideTo use later; a name passed there that
    /// is missing here has no callback to draw. The coroutine starts last because GameProgress
    /// needs win and menu on its first line.
    /// </summary>
    private void Awake()
    {
        
        // Integer Random.Range excludes the maximum: the tip index is 0–18, or 1–18 when the full
        // version is active.
        tipId = UnityEngine.Random.Range(Options.IsFullVersion ? 1 : 0, 19);
      
        // An existing Game.inst is kept; only when none is set does Game.TryGet supply the
        // session.
        if (Game.inst == null)
        {
            Game.inst = Game.TryGet();
        }

        Options.Init();
        isWait = true;
        // A fresh en-US NumberFormatInfo, so changing the separator here does not alter any shared
        // culture object.
        nfi = new CultureInfo("en-US", false).NumberFormat;
        nfi.NumberGroupSeparator = " ";
        menu = new GameMenu();
        win = new Windows();

        // Windows added with one callback draw only their body; the transparent animation is
        // passed for each.
        win.Add("DrawTitledWindow", DrawTitledWindow, AnimationType.Transparent);
        win.Add("DrawEndGame", DrawEndGame, AnimationType.Transparent);
        win.Add("DrawRunSuccess", DrawRunSuccess, AnimationType.Transparent);
        win.Add("DrawRunFail", DrawRunFail, AnimationType.Transparent);
        win.Add("DrawSelectAlly", DrawSelectAlly, AnimationType.Transparent);
        win.Add("DrawRevolutionSuccess", DrawRevolutionSuccess, AnimationType.Transparent);
        win.Add("DrawRevolutionFail", DrawRevolutionFail, AnimationType.Transparent);
        win.Add("DrawMoneyResult", DrawMoneyResult, AnimationType.Transparent);
        win.Add("DrawRevolutionBegin", DrawRevolutionBegin, AnimationType.Transparent);
        win.Add("DrawKillerSuccess", DrawKillerSuccess, AnimationType.Transparent);
        win.Add("DrawKillerFail", DrawKillerFail, AnimationType.Transparent);
        win.Add("DrawDayScore", DrawDayScore, AnimationType.Transparent);
        // The four-argument form pairs a body callback with a panels callback (TopPanel and
        // BottomPanel) and gives an animation type for each; the slide value those callbacks
        // receive comes from here.
        win.Add("DrawDecision", DrawDecision, DrawDecisionPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawAdvice", DrawAdvice, DrawAdvicePanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawFullInfo", DrawFullInfo, DrawFullInfoPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawActions", DrawActions, DrawActionsPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawActionList", DrawActionList, DrawActionListPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawRequestFullInfo", DrawRequestFullInfo, DrawRequestFullInfoPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawRequestMoney", DrawRequestMoney, DrawRequestMoneyPanels, AnimationType.Transparent, AnimationType.Transparent);
        win.Add("DrawRateUs", DrawRateUs, AnimationType.Transparent);
        win.Add("DrawTheWarBegin", DrawTheWarBegin, AnimationType.Transparent);
        win.Add("DrawTheWarWin", DrawTheWarWin, AnimationType.Transparent);
        win.Add("DrawTheWarDefeat", DrawTheWarDefeat, AnimationType.Transparent);
        win.Add("DrawNews", DrawNews, AnimationType.Transparent);
        StartCoroutine(GameProgress());
    }
    /// <summary>
    /// One percent of screen height. On a 1080-pixel screen it is 10.8 px: a swipe needs more than
    /// 54 px of horizontal travel, and a drag longer than 10.8 px blocks Box and ActionButton
    /// clicks.
    /// </summary>
    private float GestureLength
    {
        get
        {
            return Screen.height * 0.01f;
        }
    }
    /// <summary>
    /// Touch gestures. A swipe counts only when its horizontal travel is more than 5 ×
    /// GestureLength and more than twice its vertical travel. In that case it sets the one-shot
    /// rightSlide or leftSlide flag, which BottomPanel consumes on the next GUI pass.
    /// </summary>
    private void Start()
    {
        // A new touch clears any pending swipe and anchors both the start point and the
        // drag-length measurement.
        TouchHelper.Instance.OnTouchDownEvent += (pos, fingerId) =>
        {
            rightSlide = false;
            leftSlide = false;
            dragPos = pos;
            startPos = pos;
            dragLen = 0;
        };
        // Example on a 1080-pixel screen: start (300, 500), end (100, 540) gives px 200 and py 40;
        // 200 > 54 and 200 > 80, so it is a swipe, and pos.x < startPos.x passes true, setting
        // rightSlide.
        TouchHelper.Instance.OnTouchUpEvent += (pos, fingerId) =>
        {
            float py = Mathf.Abs(pos.y - startPos.y);
            float px = Mathf.Abs(pos.x - startPos.x);
            if (px > GestureLength * 5 && px > py * 2)
            {
                rightSlide = false;
                leftSlide = false;
                GestureHorizontal(pos.x < startPos.x);
            }
            // The drag length is reset half a second later rather than at once, so a button click
            // handled on the same release still sees the long drag and is ignored.
            StartCoroutine(DelayAction(0.5f, () => { dragLen = 0f; }));
        };

        // dragLen sums the travelled path, not the straight-line distance, and every drag step
        // clears the slide flags, so only the release can raise a swipe.
        TouchHelper.Instance.OnDragEvent += (pos, fingerId) =>
        {
            dragLen += Vector2.Distance(pos, dragPos);
            dragPos = pos;
            rightSlide = false;
            leftSlide = false;
        };
    }
    
    /// <summary>
    /// Swipes are dropped while the menu is open, so they cannot trigger back or next behind it.
    /// </summary>
    private void GestureHorizontal(bool isRight)
    {
        if (menu.IsShow)
        {
            return;
        }
        rightSlide = isRight;
        leftSlide = !isRight;
    }

    /// <summary>
    /// Runs the action once after the delay; it is used to postpone the dragLen reset.
    /// </summary>
    private IEnumerator DelayAction(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action.Invoke();
    }


    /// <summary>
    /// startPos anchors the swipe test; dragPos is the previous drag point used to add up dragLen.
    /// </summary>
    private Vector2 startPos;
    private Vector2 dragPos;
    private float dragLen;
    private bool rightSlide;
    private bool leftSlide;
    /// <summary>
    /// Each phase has its own if on Progress rather than else-if, so one loop pass falls through
    /// all remaining phases in order; a save resumed with Progress 3 runs phases 3 to 6 and wraps
    /// to 0. Every phase writes the next Progress value before Save, so a reload skips finished
    /// phases.
    /// </summary>
    private IEnumerator GameProgress()
    {
        // The day-score window is set behind the loading screen, which stays up while isWait is
        // true.
        win.ShowWindow("DrawDayScore", true);
        yield return new WaitForSeconds(3);
        // Non-full versions show the promo when it is ready and otherwise an ad video if one is
        // ready; the loop continues without waiting for either.
        if (!Options.IsFullVersion)
        {
            if (DalriVex.Center.SGPromo.IsPromoReady)
            {
                DalriVex.Center.SGPromo.ShowPromo(null);
            }
            else if (DalriVex.Center.SGAds.IsVideoReady(false))
            {
                DalriVex.Center.SGAds.ShowVideo(false, null);
            }
        }
        isWait = false;
        while (true)
        {
            // Clears any tap left over from the previous window so the new day score is not
            // skipped.
            nextWindow = false;
            // From month 20 on, the achievement for difficulty 0, 1 or 2 is unlocked on every loop
            // pass; any other difficulty unlocks none.
            if (Game.inst.MonthCount >= 20)
            {
                if (Game.inst.Difficulty == 0)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_20_MONTHS_EASY", true);
                }
                else if (Game.inst.Difficulty == 1)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_20_MONTHS_NORMAL", true);
                }
                else if (Game.inst.Difficulty == 2)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_20_MONTHS_HARD", true);
                }
            }
            win.ShowWindow("DrawDayScore", true);
            // Help 12 and 13 belong to the first two months and help 11 to a balance of exactly
            // zero; ShowHelp shows each key only once ever, so later months pass through.
            if (Game.inst.MonthCount == 1)
            {
                yield return StartCoroutine(ShowHelp(12));
            }
            if (Game.inst.MonthCount == 2)
            {
                yield return StartCoroutine(ShowHelp(13));
            }
            if (Game.inst.Money == 0)
            {
                yield return StartCoroutine(ShowHelp(11));
            }
            // Waits for the invisible full-screen button in DrawDayScore.
            yield return StartCoroutine(WaitForNext());
            if (Game.inst.Progress == 0)
            {
                // GetNewDecision may return null, in which case phase 0 only advances Progress to
                // 1 and saves.
                currentAdvice = Game.inst.GetNewDecision();
                if (currentAdvice != null)
                {
                    // For a Decision, DecisionButtonFunc sets nextWindow after applying it, which
                    // ends this wait.
                    win.SlideTo("DrawDecision", false);
                    yield return StartCoroutine(ShowHelp(0));
                    yield return StartCoroutine(WaitForNext());
                }
                Game.inst.Progress = 1;
                Game.inst.Save();
            }
            if (Game.inst.Money == 0)
            {
                yield return StartCoroutine(ShowHelp(11));
            }
            if (Game.inst.Progress == 1)
            {
                // Either button ends this phase: rejecting sets nextWindow directly, while buying
                // slides to DrawFullInfo whose Next button sets it.
                win.SlideTo("DrawRequestFullInfo", false);
                yield return StartCoroutine(ShowHelp(1));
                yield return StartCoroutine(WaitForNext());
                // Cleared after the report so that only decisions made from here on can request
                // the second report in phase 3.
                needShowPoliceReport = false;
                Game.inst.Progress = 2;
                Game.inst.Save();
            }
            if (Game.inst.Progress == 2)
            {
                // The action list, advice and credit screens run inside this phase through SlideTo
                // and never set nextWindow; only the Next button on DrawActionsPanels ends it.
                win.SlideTo("DrawActions", false);
                yield return StartCoroutine(ShowHelp(3));
                yield return StartCoroutine(WaitForNext());
                Game.inst.Progress = 3;
                Game.inst.Save();
            }
            if (Game.inst.Money == 0)
            {
                yield return StartCoroutine(ShowHelp(11));
            }
            if (Game.inst.Progress == 3)
            {
                    // A second police report appears only when a decision was applied or rejected
                    // during the actions phase; then the month advances before the save.
                    if (needShowPoliceReport)
                    {
                        needShowPoliceReport = false;
                        win.SlideTo("DrawRequestFullInfo", false);
                        yield return StartCoroutine(WaitForNext());
                    }
                    Game.inst.Progress = 4;
                    Game.inst.NextMonth();
                    Game.inst.Save();
            }
           
            if (Game.inst.Progress == 4)
            {
                // The war sequence runs once: TheWarElapsed is set to -2 and saved before any
                // screen, so a reload during the sequence finds it nonzero and skips the whole
                // block.
                if (Game.inst.TheWarElapsed == 0 && Game.inst.ContainAddon(0))
                {
                    
                        Game.inst.TheWarElapsed = -2;
                        Game.inst.Save();
                        showVideo = true;
                        GameObject theWarBegin = null;
                        SoundManager.inst.PlayCinematicMusic("the_war");
                        theWarBegin = Instantiate(Resources.Load("screen_savers/Prefabs/war_with_rumbia_begin")) as GameObject;
                        windowTitleText = L._("the_war_begin_title");
                        win.ShowWindow("DrawTitledWindow", true);
                        // WaitForNext(5) ends after five seconds or on an earlier tap; the untimed
                        // wait below needs the window's button.
                        yield return StartCoroutine(WaitForNext(5));
                        win.ShowWindow("DrawTheWarBegin", true);
                        yield return StartCoroutine(WaitForNext());
                        // The opening prefab is destroyed here and the variable is reused for the
                        // win or defeat prefab, which the shared cleanup below destroys.
                        Destroy(theWarBegin);

                        // Win branch: fanfare, title and win message, then play continues into
                        // phase 5.
                        if (Game.inst.IsTheWarWinned)
                        {
                            theWarBegin = Instantiate(Resources.Load("screen_savers/Prefabs/war_with_rumbia_win")) as GameObject;
                            SoundManager.inst.PlayCinematicMusic("fanfare");
                            windowTitleText = L._("the_war_win_title");
                            win.ShowWindow("DrawTitledWindow", true);
                            yield return StartCoroutine(WaitForNext(5));
                            win.ShowWindow("DrawTheWarWin", true);
                            yield return StartCoroutine(WaitForNext());
                            SoundManager.inst.StopCinematicMusic();
                        }
                        else
                        {
                            theWarBegin = Instantiate(Resources.Load("screen_savers/Prefabs/war_with_rumbia_loose")) as GameObject;

                            SoundManager.inst.PlayCinematicMusic("funeral");
                        windowTitleText = L._("the_war_defeat_title");
                            win.ShowWindow("DrawTitledWindow", true);
                            yield return StartCoroutine(WaitForNext(5));
                            win.ShowWindow("DrawTheWarDefeat", true);
                            yield return StartCoroutine(WaitForNext());
                            // Defeat ends the game: ShowEndGame deletes the save and shows
                            // DrawEndGame. Neither that window nor DrawRateUs sets nextWindow, so
                            // the coroutine stays in the following wait until their buttons load
                            // the main menu.
                            ShowEndGame(false);
                            showVideo = false;
                            yield return StartCoroutine(ShowHelp(10));
                            yield return StartCoroutine(WaitForNext());
                        }
                        Destroy(theWarBegin);
                        SoundManager.inst.StopCinematicMusic();
                        showVideo = false;
                   
                }
                // Progress 5 is saved together with the end of phase 5.
                Game.inst.Progress = 5;
            }
            if (Game.inst.Progress == 5)
            {
                // The revolution flag is cleared only after ShowRevolution returns, so a reload
                // inside the sequence replays it from Revolt.Progress.
                if (Game.inst.IsRevolutionBegin)
                {
                    yield return StartCoroutine(ShowRevolution());
                    Game.inst.IsRevolutionBegin = false;
                }
                // Any killer status other than None plays the killer sequence; its result comes
                // from Game.inst.killer.
                if (Game.inst.killer != KillerStatus.None)
                {
                    yield return StartCoroutine(ShowKillerVideo());
                }
                Game.inst.Progress = 6;
                Game.inst.Save();


            }
            if (Game.inst.Progress == 6)
            {
                // Loyalty achievements unlock at a loyalty of exactly 10, power ones at a power of
                // exactly 10, and the no-loyalty one only when workers, landowners and army are
                // all at 0.
                if (Game.inst.GetFractionLoyal(FractionEnum.Worker) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_WORKER_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.Landowner) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LANDOWNER_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.Army) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_ARMY_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.FSO) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_FSO_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.Rumbia) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_RUMBIA_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.Russian) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_RUSSIAN_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.American) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_AMERICAN_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.FSO) == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_FSO_LOYALTY", true);
                }
                if (Game.inst.GetFractionLoyal(FractionEnum.Worker) == 0 &&
                Game.inst.GetFractionLoyal(FractionEnum.Landowner) == 0 &&
                Game.inst.GetFractionLoyal(FractionEnum.Army) == 0)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_NO_LOYALTY", true);
                }
                if (Game.inst.GetFraction(FractionEnum.Worker).Power == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_WORKER_POWER", true);
                }
                if (Game.inst.GetFraction(FractionEnum.Landowner).Power == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LANDOWNER_POWER", true);
                }
                if (Game.inst.GetFraction(FractionEnum.Army).Power == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_ARMY_POWER", true);
                }
                if (Game.inst.GetFraction(FractionEnum.FSO).Power == 10)
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_FSO_POWER", true);
                }

                // When GetNews returns an item, the news window's close button applies it and ends
                // the wait; when it returns null, the no-news achievement unlocks instead.
                currentNews = Game.inst.GetNews();
                if (currentNews != null)
                {
                    win.SlideTo("DrawNews", false);
                    yield return StartCoroutine(WaitForNext());
                }
                else
                {
                    DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_NO_NEWS", true);
                }
                Debug.Log("next month");
                // Resetting Progress to 0 and saving starts the next month's cycle on the next
                // loop pass.
                Game.inst.Progress = 0;
                Game.inst.Save();
            }
            // Restarts the recurring-money animation in DrawDayScore for the day score shown at
            // the top of the next pass.
            startFlow = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// Shows help "help_&lt;id&gt;" once per install, tracked in PlayerPrefs, and skips id 10 while
    /// game services are connected. The caller's yield waits only the three seconds before the
    /// overlay can close; the overlay stays up, blocking the GUI, until the player taps it.
    /// </summary>
    private IEnumerator ShowHelp(int id)
    {
        
        yield return new WaitForSeconds(0.01f);
        string hName = "help_" + id;
        bool needPass = id == 10 && DalriVex.Center.SGStoreGameServices.IsConnected;
        if (PlayerPrefs.GetInt(hName, 0) == 0 && !needPass)
        {
            // Setting helpText makes HelpWindow show the overlay on the next GUI pass and disables
            // the rest of the GUI.
            helpText = hName;
            canCloseHelp = false;
            // The overlay cannot be dismissed for three seconds; the key is stored only after
            // that, so quitting earlier shows this help again later.
            yield return new WaitForSeconds(3);
            canCloseHelp = true;

            PlayerPrefs.SetInt(helpText, 1);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Plays the killer cutscene: a five-second title over the arrival prefab, then either death
    /// and the end screen or a survival screen. showVideo stays true throughout so OnGUI draws only
    /// these windows over the prefab.
    /// </summary>
    private IEnumerator ShowKillerVideo()
    {
        showVideo = true;
        SoundManager.inst.PlayCinematicMusic("assassination");
        GameObject killerCome = Instantiate(Resources.Load("screen_savers/Prefabs/came_to_kill")) as GameObject;
        windowTitleText = L._("killer_has_arrived_title");
        win.ShowWindow("DrawTitledWindow", true);
        yield return StartCoroutine(WaitForNext(5));
        Destroy(killerCome);
        // Success ends the game through ShowEndGame; the coroutine then waits on the end screen,
        // whose buttons leave the scene without setting nextWindow.
        if (Game.inst.killer == KillerStatus.Success)
        {   
            SoundManager.inst.PlayCinematicMusic("funeral");
            DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_KILLED", true);
            win.ShowWindow("DrawKillerSuccess", true);
            yield return StartCoroutine(WaitForNext());
            ShowEndGame(false);
            yield return StartCoroutine(ShowHelp(10));
            yield return StartCoroutine(WaitForNext());
        }
        else
        {
           
            DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_KILLER_FAILED", true);
            windowTitleText = L._("killer_fail_title");
            win.ShowWindow("DrawTitledWindow", true);
            // Survival swaps in a second prefab, which the shared cleanup below destroys.
            killerCome = Instantiate(Resources.Load("screen_savers/Prefabs/win_after_attempt")) as GameObject;
            yield return StartCoroutine(WaitForNext(5));
            win.ShowWindow("DrawKillerFail", true);
            yield return StartCoroutine(WaitForNext());
        }
        Destroy(killerCome);
        SoundManager.inst.StopCinematicMusic();
        showVideo = false;
    }


    /// <summary>
    /// Plays the revolution in saved steps of Revolt.Progress: 0 opening title, 1 run-or-fight
    /// choice, 2 escape animation or ally choice, 3 outcome. Each step saves the next value, so a
    /// reload resumes at the unfinished step. The background prefab lives in a local, so later
    /// steps instantiate it again when resuming past step 0.
    /// </summary>
    private IEnumerator ShowRevolution()
    {
        showVideo = true;
        GameObject revolutionBegin = null;
        if (Game.inst.Revolt.Progress == 0)
        {
            SoundManager.inst.PlayCinematicMusic("revolution");
            revolutionBegin = Instantiate(Resources.Load("screen_savers/Prefabs/revolution_begin")) as GameObject;
            windowTitleText = L._("revolution_started_title");
            win.ShowWindow("DrawTitledWindow", true);
            yield return StartCoroutine(WaitForNext(5));
            Game.inst.Revolt.Progress = 1;
            Game.inst.Save();
        }
        // DrawRevolutionBegin sets Revolt.TryToRun before it sets nextWindow, so the branch below
        // reads the player's choice.
        if (Game.inst.Revolt.Progress == 1)
        {
            if (revolutionBegin == null)
            {
                revolutionBegin = Instantiate(Resources.Load("screen_savers/Prefabs/revolution_begin")) as GameObject;
            }
            win.ShowWindow("DrawRevolutionBegin", true);
            yield return StartCoroutine(WaitForNext());
            Game.inst.Revolt.Progress = 2;
            Game.inst.Save();
        }

        if (Game.inst.Revolt.Progress >= 2)
        {
            // Escape branch: CalcRunSuccess runs once at step 2 and its result is saved with step
            // 3, so a reload shows the same outcome. A purchased helicopter selects the helicopter
            // prefab and music, otherwise the car ones.
            if (Game.inst.Revolt.TryToRun)
            {
                Destroy(revolutionBegin);
                if (Game.inst.Revolt.Progress == 2)
                {
                    Game.inst.CalcRunSuccess();
                    GameObject goby;
                    if (Game.inst.HelicopterPurchased)
                    {
                        SoundManager.inst.PlayCinematicMusic("escape_helicopter");
                        goby = Instantiate(Resources.Load("screen_savers/Prefabs/go_by_helicopter")) as GameObject;
                    }
                    else
                    {
                        SoundManager.inst.PlayCinematicMusic("escape_car");
                        goby = Instantiate(Resources.Load("screen_savers/Prefabs/go_by_car")) as GameObject;
                    }
                    windowTitleText = L._("you_try_to_run");
                    win.ShowWindow("DrawTitledWindow", true);
                    yield return StartCoroutine(WaitForNext(5));
                    Destroy(goby);

                    Game.inst.Revolt.Progress = 3;
                    Game.inst.Save();
                }

                if (Game.inst.Revolt.Progress == 3)
                {

                    // Both outcomes end the game; only a successful escape passes true to
                    // ShowEndGame, which records the president as alive.
                    if (Game.inst.Revolt.IsRunSuccess)
                    {
                        if (Game.inst.HelicopterPurchased)
                        {
                            DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_HELICOPTER_ESCAPE", true);
                        }

                        win.ShowWindow("DrawRunSuccess", true);
                        yield return StartCoroutine(WaitForNext());
                        ShowEndGame(true);
                        yield return StartCoroutine(ShowHelp(10));
                        yield return StartCoroutine(WaitForNext());
                    }
                    else
                    {
                          if (Game.inst.HelicopterPurchased)
                        {
                            DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_HELICOPTER_FAIL", true);
                        }
                        win.ShowWindow("DrawRunFail", true);
                        yield return StartCoroutine(WaitForNext());
                        ShowEndGame(false);
                        yield return StartCoroutine(ShowHelp(10));
                        yield return StartCoroutine(WaitForNext());
                    }
                }
            }
            else
            {
                // Fight branch: the ally picked in DrawSelectAlly (or none for fighting alone) is
                // stored on Revolt before step 3 is saved.
                if (revolutionBegin == null)
                {
                    revolutionBegin = Instantiate(Resources.Load("screen_savers/Prefabs/revolution_begin")) as GameObject;
                }
                if (Game.inst.Revolt.Progress == 2)
                {
                    win.ShowWindow("DrawSelectAlly", true);
                    yield return StartCoroutine(WaitForNext());
                    Game.inst.Revolt.Progress = 3;
                    Game.inst.Save();
                }
                if (Game.inst.Revolt.Progress >= 3)
                {
                    windowTitleText = L._("revolution_fight_title");
                    win.ShowWindow("DrawTitledWindow", true);
                    yield return StartCoroutine(WaitForNext(5));
                    

                    // CalcRevolution runs every time step 3 or later is reached, including after a
                    // reload at that step.
                    Game.inst.CalcRevolution();
                    Destroy(revolutionBegin);
                   
                    if (Game.inst.Revolt.IsRevolitionSuccess)
                    {
                        SoundManager.inst.PlayCinematicMusic("funeral");
                        DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_REVOLUTION_SUCCESS", true);

                        win.ShowWindow("DrawRevolutionSuccess", true);
                        yield return StartCoroutine(WaitForNext());
                        ShowEndGame(false);
                        yield return StartCoroutine(ShowHelp(10));
                        yield return StartCoroutine(WaitForNext());
                    }
                    else if (Game.inst.Revolt.Progress == 3)
                    {
                        DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_REVOLUTION_FAILED", true);

                        revolutionBegin = Instantiate(Resources.Load("screen_savers/Prefabs/win_after_revolution")) as GameObject;
                        
                        windowTitleText = L._("revolution_fail_title");
                        win.ShowWindow("DrawTitledWindow", true);
                        yield return StartCoroutine(WaitForNext(5));
                        win.ShowWindow("DrawRevolutionFail", true);
                        SoundManager.inst.StopCinematicMusic();
                        yield return StartCoroutine(WaitForNext());
                        Game.inst.Revolt = null;
                        Game.inst.Save();
                    }
                }
                Destroy(revolutionBegin);
            }
        }
        // Cleanup common to every path: music stops and normal drawing resumes.
        SoundManager.inst.StopCinematicMusic();
        showVideo = false;
    }
    /// <summary>
    /// Polls nextWindow every Options.FixedDeltaTime seconds. With wait 0 it waits for a tap
    /// indefinitely; with wait 5 and a step of 0.02 it sets nextWindow itself after about 250
    /// steps. A flag already true returns at once, and the flag is reset on exit so the next wait
    /// needs a fresh signal.
    /// </summary>
    private IEnumerator WaitForNext(float wait = 0)
    {
        float elapsed = wait;
        while (!nextWindow)
        {
            yield return new WaitForSeconds(Options.FixedDeltaTime);
            elapsed -= Options.FixedDeltaTime;
            if (wait > 0 && elapsed < 0)
            {
                nextWindow = true;
            }
        }
        nextWindow = false;
    }

   

    /// <summary>
    /// Credit sequence started by DecisionButtonFunc for actions 45, 46 and 47; it runs alongside
    /// GameProgress without touching nextWindow. Stage one plays the "wait" prefab for a fixed five
    /// seconds; stage two plays "give" or "gone" by CreditStatus and waits for the Next button that
    /// DrawMoneyResult shows after five more seconds. Finally it moves the credit into Money and
    /// returns to the action list.
    /// </summary>
    private IEnumerator MoneyRequestCoroutine(int id)
    {
        string name=string.Empty;
        // The id selects both the music and the prefab name prefix; the three prefabs per lender
        // end in "wait", "give" and "gone".
        if (id == 45)
        {
            SoundManager.inst.PlayCinematicMusic("usa_credit");
            name = "money_amerika_";
            
        }
        else if (id == 46)
        {
            SoundManager.inst.PlayCinematicMusic("rus_credit");
            name = "money_russia_";
            
        }
        else if (id == 47)
        {
            SoundManager.inst.PlayCinematicMusic("rum_credit");
            name = "money_rumbia_";
           
        }

        showVideo = true;

       
        // The amount is read before the sequence and added to Money at the end, after CreditMoney
        // is zeroed.
        int credit = Game.inst.CreditMoney;
        windowTitleText = L._("request_money");
        win.ShowWindow("DrawMoneyResult", true);

        GameObject moneyPerson;
        moneyPerson = Instantiate(Resources.Load("screen_savers/Prefabs/"+name+"wait")) as GameObject;
        showMoneyNextButton = false;
        passMoneyVideo = false;
        float elapsed = 5;
        while (!passMoneyVideo)
        {
            yield return new WaitForSeconds(Options.FixedDeltaTime);
            elapsed -= Options.FixedDeltaTime;
            if (elapsed < 0)
            {
                passMoneyVideo = true;
            }
        }
        // DestroyImmediate removes the waiting prefab in this frame, before the result prefab is
        // created.
        DestroyImmediate(moneyPerson);
        
        if (Game.inst.CreditStatus == CreditStatusEnum.Accepted)
        {
            creditMoney = credit.ToString("#,0", nfi);
            windowTitleText = L._("recive_money_credit");
            SoundManager.inst.PlayEffect("credit_accept");
            win.ShowWindow("DrawMoneyResult", true);
            moneyPerson = Instantiate(Resources.Load("screen_savers/Prefabs/" + name + "give")) as GameObject;
        }
        else
        {
            creditMoney = string.Empty;
            windowTitleText = L._("credit_rejected");
            SoundManager.inst.PlayEffect("credit_reject");
            win.ShowWindow("DrawMoneyResult", true);
            moneyPerson = Instantiate(Resources.Load("screen_savers/Prefabs/" + name + "gone")) as GameObject;
        }
       
        passMoneyVideo = false;
        elapsed = 5;
        while (!passMoneyVideo)
        {
            yield return new WaitForSeconds(Options.FixedDeltaTime);
            elapsed -= Options.FixedDeltaTime;
            if (elapsed < 0)
            {
                showMoneyNextButton = true;
            }
        }
        // Money is updated and saved only after the player leaves the result screen.
        Game.inst.CreditMoney = 0;
        Game.inst.Money += credit;
        Game.inst.Save();
        creditMoney = string.Empty;
        DestroyImmediate(moneyPerson);
        showVideo = false;
        SoundManager.inst.StopCinematicMusic();
        win.ShowWindow("DrawActionList", true);
    }

    /// <summary>
    /// Window slide animations and the menu advance on the fixed time step, independent of frame
    /// rate.
    /// </summary>
    private void FixedUpdate()
    {
        win.Update();
        menu.Update();
    }

    /// <summary>
    /// Touch scrolling is added to the shared scroll position used by the action list's scroll
    /// view.
    /// </summary>
    private void Update()
    {
        if (TouchHelper.Instance != null)
        {
            scroll += TouchHelper.Instance.scroll;
        }
        // Escape handling by priority: close an open menu, step back from a political action's
        // advice to its list, step back from the list to the action groups, otherwise open the
        // menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menu.IsShow)
            {
                menu.IsShow = false;
            }
            else if (win.CurrentWindow == "DrawAdvice" && currentAdvice is PoliticalAction)
            {
                win.SlideTo("DrawActionList", true);
            }
            else if (win.CurrentWindow == "DrawActionList")
            {
                win.SlideTo("DrawActions", true);
            }
            else
            {
                menu.IsShow = true;
            }
        }

    }

    /// <summary>
    /// Drawing order per GUI pass: an open shop and a promo banner suppress everything, then the
    /// loading screen, then cinematic mode, then the normal background, window, help overlay and
    /// menu.
    /// </summary>
    private void OnGUI()
    {
        GUIPlus.CheckFonts();
        if (IAPManager.Instance.Shop.OnGUI())
        {
            return;
        }
        if (DalriVex.Center.SGPromo.IsShowingBanner)
        {
            return;
        }
        if (isWait)
        {
            // Loading screen: a five-slot moving highlight over the progress frame plus the tip
            // chosen by tipId.
            GUIStyle s = new GUIStyle("center");
            s.fontSize = Mathf.RoundToInt(Screen.height * 0.1f);
            GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("loading"), ScaleMode.ScaleAndCrop);

            
            float w = Screen.height * 0.7f;
            float sz = w / 7;
            float h = Screen.height * 0.3f;
            // ind cycles 1 to 5 five times a second; the frame is split into seven slots of width
            // sz. Example: at t = 0.62 s, RoundToInt(3.1) = 3, so ind = 4 and the highlight sits
            // four slots in.
            float ind = Mathf.RoundToInt(Time.timeSinceLevelLoad * 5) % 5 + 1;
            GUI.DrawTexture(new Rect((Screen.width / 2) - w / 2 , Screen.height / 2 - h / 2, w, h), Loader.GetTexture("progress_fon"));
            GUI.DrawTexture(new Rect((Screen.width / 2) - w / 2 + sz*ind , Screen.height / 2 - h / 2, sz, h), Loader.GetTexture("progress_up"));
            GUI.Label(new Rect((Screen.width / 2) - w / 2, Screen.height / 2 - h * 0.52f, w, h), L._("loading"), s);

            GUIStyle tipStyle = new GUIStyle("center");
            tipStyle.wordWrap = true;
            tipStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
            GUI.Label(new Rect(Screen.width * 0.1f, Screen.height * 0.7f, Screen.width * 0.8f, Screen.height * 0.3f), L._("tip_of_day_" + tipId), tipStyle);
            return;
        }
        if (showVideo)
        {
            win.Draw();
            return;
        }
        // The background depends on the window: police-report screens, audience screens, or the
        // default.
        if (win.CurrentWindow == "DrawRequestFullInfo" || win.CurrentWindow == "DrawFullInfo")
        {
            GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("Fon_police_report"), ScaleMode.ScaleAndCrop);
        }
        else if(win.CurrentWindow == "DrawDecision"|| win.CurrentWindow == "DrawActions" || win.CurrentWindow == "DrawAdvice")
        {
            GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("audience"), ScaleMode.ScaleAndCrop);
        }
        else
        {
            GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("bg_1"), ScaleMode.ScaleAndCrop);
        }
        // The window is drawn disabled under the menu or the help overlay; HelpWindow re-enables
        // the GUI for its own button.
        GUI.enabled = !menu.IsShow &&  helpText == string.Empty;
        win.Draw();
        HelpWindow();
        GUI.enabled = true;
        // The menu sits on a full-screen box that dims the screen and catches clicks behind it.
        if (menu.IsShow)
        {
            GUI.Box(GUIPlus.ScreenRectFull, string.Empty);
            menu.Draw();
        }

    }

    #region Draw Methods

    /// <summary>
    /// Reserves an automatic-layout rect of the given size and stretches the named texture into it.
    /// </summary>
    private void DrawTexture(float w, float h, string name)
    {
        GUI.DrawTexture(GUILayoutUtility.GetRect(w, h), Loader.GetTexture(name), ScaleMode.StretchToFill);
    }
    private void DrawTexture(Rect pos, string name)
    {
        GUI.DrawTexture(pos, Loader.GetTexture(name), ScaleMode.StretchToFill);
    }

    /// <summary>
    /// Draws a list row as a flat three-part button: a left cap h wide, a flexible centre with the
    /// text, and a right end 2h wide with an arrow when an action is given. h is 10% of screen
    /// height, so 108 px on a 1080-pixel screen; space adds 0.2h margins.
    /// </summary>
    private void Box(string text, Action rightButton = null, bool space = true)
    {
        float h = Screen.height * 0.1f;
        GUILayout.BeginHorizontal();
        if (space)
        {
            GUILayout.Space(h * 0.2f);
        }
            
        Rect left = GUILayoutUtility.GetRect(h, h);
        GUILayout.FlexibleSpace();
        Rect right = GUILayoutUtility.GetRect(h * 2, h);
        // The centre fills the gap between the caps, so the text area stretches with the layout
        // width.
        Rect center = new Rect(left.xMax, left.y, right.x - left.xMax, left.height);
        GUI.DrawTexture(left, Loader.GetTexture("flat_button_left"), ScaleMode.StretchToFill);
        GUI.DrawTexture(right, Loader.GetTexture("flat_button_right"), ScaleMode.StretchToFill);
        GUI.DrawTexture(center, Loader.GetTexture("flat_button_center"), ScaleMode.StretchToFill);
        if (rightButton != null)
        {
            GUI.Label(right, new GUIContent(Loader.GetTexture("arrow_forward")), "right");
        }
        GUIStyle ls = new GUIStyle("label");
        ls.alignment = TextAnchor.MiddleLeft;
        GUI.Label(center, text, ls);
        if (space)
        {   
            GUILayout.Space(h * 0.2f);
        }
            
        GUILayout.EndHorizontal();
        // A style with only an active background makes the button invisible except for a highlight
        // while pressed; GetLastRect covers the whole horizontal group just closed.
        GUIStyle st = new GUIStyle();
        st.active.background = Loader.GetTexture("flat_button_a");

        // Clicks after a drag longer than GestureLength are ignored so that scrolling the list
        // does not trigger a button.
        if (rightButton != null && dragLen < GestureLength && GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, st))
        {
            rightButton();
        }
    }

    /// <summary>
    /// Newspaper screen: the text height is measured at a width of half the screen height, and the
    /// close button applies the news as accepted and ends the phase 6 wait.
    /// </summary>
    private void DrawNews(float slide)
    {
        GUIStyle newsStyle = new GUIStyle("title");
        newsStyle.wordWrap = true;
        newsStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.025f);
        newsStyle.normal.textColor = Color.black;
        newsStyle.alignment = TextAnchor.MiddleLeft;
        string message = currentNews.Description;
       
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("news_fon"), ScaleMode.ScaleAndCrop);
        float w = Screen.height * 0.5f;
        float h = newsStyle.CalcHeight(new GUIContent(message), w);
        float y = Screen.height * 0.3f;
        GUI.Label(new Rect(Screen.width / 2 - (w / 2), y, w, h), message, newsStyle);
        GUI.DrawTexture(new Rect(0, h - (Screen.height * 0.1f), Screen.width, Screen.height), Loader.GetTexture("news_text"), ScaleMode.ScaleAndCrop);
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.FlexibleSpace();
        Box(L._("news_close_button"), () =>
        {
            Game.inst.ApplyDecision(currentNews, true);
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }

    /// <summary>
    /// End-of-game table from Game.inst.scoreResult, where column 0 is the shown value and column 1
    /// its score; rows 0 loyalty, 1 duration, 3 bank money (full version only) and 2 alive. The
    /// divider between the columns is hh×5 high with the bank row and hh×4 without, one hh per row
    /// including the header.
    /// </summary>
    private void DrawEndGame(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("expulsion"), ScaleMode.ScaleAndCrop);

        float hh = Screen.height * 0.06f;
        float w = Screen.height * 0.9f;
        TopPanel("game_score", slide);
        GUILayout.BeginArea(new Rect(0, Screen.height * 0.1f + Options.BannerHeight, Screen.width, (Screen.height * 0.9f) - Options.BannerHeight));

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal(string.Empty, "box");

        GUILayout.BeginVertical();
        ScoreRow(string.Empty, string.Empty, w, hh);
        Line(w * 0.8f, 3);
        ScoreRow(L._("total_loyal"), Game.inst.scoreResult[0, 0], w, hh);
        Line(w * 0.8f, 1);
        ScoreRow(L._("play_duration"), Game.inst.scoreResult[1, 0], w, hh);

        if (Options.IsFullVersion)
        {
            Line(w * 0.8f, 1);
            ScoreRow(L._("money_in_bank", string.Empty), Game.inst.scoreResult[3, 0], w, hh);
        }
        Line(w * 0.8f, 1);
        ScoreRow(L._("is_alive"), Game.inst.scoreResult[2, 0], w, hh);
        GUILayout.EndVertical();

        Line(3, Options.IsFullVersion ? hh * 5 : hh * 4);

        GUILayout.BeginVertical();

        GUILayout.Label(L._("score"), "center", GUILayout.Width(w * 0.4f), GUILayout.Height(hh));
        Line(w * 0.2f, 3);
        GUILayout.Label(Game.inst.scoreResult[0, 1], "center", GUILayout.Width(w * 0.4f), GUILayout.Height(hh));
        Line(w * 0.2f, 1);
        GUILayout.Label(Game.inst.scoreResult[1, 1], "center", GUILayout.Width(w * 0.4f), GUILayout.Height(hh));
        if (Options.IsFullVersion)
        {
            Line(w * 0.2f, 1);
            GUILayout.Label(Game.inst.scoreResult[3, 1], "center", GUILayout.Width(w * 0.4f), GUILayout.Height(hh));
        }
        Line(w * 0.2f, 1);
        GUILayout.Label(Game.inst.scoreResult[2, 1], "center", GUILayout.Width(w * 0.4f), GUILayout.Height(hh));

        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUIStyle scoreTextStyle = new GUIStyle("title");
        scoreTextStyle.alignment = TextAnchor.MiddleCenter;
        scoreTextStyle.stretchWidth = true;
        scoreTextStyle.normal.textColor = new Color(0.7f, 0f, 0f);

        GUIStyle scoreStyle = new GUIStyle(scoreTextStyle);
        scoreStyle.fontSize = (int)(Screen.height * 0.1f);
        GUILayout.BeginHorizontal(string.Empty, "whitebutton");
        GUILayout.Label(L._("current_score"),  scoreTextStyle, GUILayout.Height(Screen.height * 0.15f));
        GUILayout.Label(Game.inst.TotalScore.ToString(),  scoreStyle, GUILayout.Height(Screen.height * 0.15f));
        // A tie with the previous score counts as no record, so the previous score is shown.
        if (Game.inst.PrevScore >= Game.inst.TotalScore)
        {
            GUILayout.Label(L._("prev_score", Game.inst.PrevScore), scoreTextStyle, GUILayout.Height(Screen.height * 0.15f));
        }
        else
        {
            GUILayout.Label(L._("new_record_score"), scoreTextStyle, GUILayout.Height(Screen.height * 0.15f));
        }

        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        GUILayout.Label(L._("share_score"), "box", GUILayout.Height(Screen.height * 0.05f));
        GUILayout.Space(Screen.height * 0.02f);
        GUILayoutOption[] opt = new GUILayoutOption[2]{ GUILayout.Height(Screen.height*0.2f), GUILayout.Width(Screen.height * 0.2f) };
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (GUILayout.Button(string.Empty, "t_button", opt))
        {
            DalriVex.Center.SGAnalytics.NewDesignEvent("Share:Twitter");
            Application.OpenURL(Options.GetWinTextTw(Game.inst.MonthCount.ToString(), Game.inst.TotalScore.ToString()));
        }
        GUILayout.Space(Screen.height * 0.05f);
        if (GUILayout.Button(string.Empty, "f_button", opt))
        {
            DalriVex.Center.SGAnalytics.NewDesignEvent("Share:Facebook");
            Application.OpenURL(Options.GetWinTextFB(Game.inst.MonthCount.ToString(), Game.inst.TotalScore.ToString()));
        }
        GUILayout.Space(Screen.height * 0.05f);
        if (GUILayout.Button(string.Empty, "v_button", opt))
        {
            DalriVex.Center.SGAnalytics.NewDesignEvent("Share:Vk");
            Application.OpenURL(Options.GetWinTextVk(Game.inst.MonthCount.ToString(), Game.inst.TotalScore.ToString()));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        float bw = Screen.width*0.5f;
        float rw = (Screen.width-bw) /2;
        float bh = Screen.height * 0.15f;
        GUILayout.FlexibleSpace();

        GUI.BeginGroup(GUILayoutUtility.GetRect(Screen.width, bh));
        Rect left = new Rect(0, 0, rw, bh);
        Rect center = new Rect(rw, 0, bw, bh);
        Rect right = new Rect(rw + bw, 0, rw, bh);
        DrawTexture(left, "lower_left_button");
        DrawTexture(center, "lower_middle");
        DrawTexture(right, "lower_right_button");
        // Buttons act only when slide is 1, so taps during the slide-in animation are ignored.
        if (GUI.Button(left, L._("leaderboard"), "lowerLeft")&&slide == 1)
        {
            DalriVex.Center.SGAnalytics.NewDesignEvent("Leaderboards");
            // Leaderboards open only while game services are connected, one per difficulty 0, 1 or
            // 2.
            if (DalriVex.Center.SGStoreGameServices.IsConnected)
            {
                if (Game.inst.Difficulty == 0)
                {
                    DalriVex.Center.SGStoreGameServices.ShowLeaderboard("YOUR_LEADERBOARD_ID_EASY");
                }
                else if (Game.inst.Difficulty == 1)
                {
                    DalriVex.Center.SGStoreGameServices.ShowLeaderboard("YOUR_LEADERBOARD_ID_NORMAL");
                }
                else if (Game.inst.Difficulty == 2)
                {
                    DalriVex.Center.SGStoreGameServices.ShowLeaderboard("YOUR_LEADERBOARD_ID_HARD");
                }
            }
        }
        // Until the player has rated, each finished game raises end_counter; from the third
        // finished game on (counter 3 > 2) Next shows the rate-us window instead of loading the
        // main menu.
        if (GUI.Button(right, L._("next"), "lowerRight")&&slide == 1)
        {
            if (PlayerPrefs.GetInt("rate", 0) == 0)
            {
                PlayerPrefs.SetInt("end_counter", PlayerPrefs.GetInt("end_counter", 0) + 1);
            }
            PlayerPrefs.Save();
            if (PlayerPrefs.GetInt("rate", 0) == 0 && PlayerPrefs.GetInt("end_counter", 0) > 2)
            {
                win.ShowWindow("DrawRateUs", true);
            }
            else
            {
                Application.LoadLevel("MainMenu");
            }
        }
        GUI.EndGroup();

        GUILayout.EndArea();
    }

    /// <summary>
    /// The choice is written to Revolt.TryToRun, which ShowRevolution reads after the wait ends.
    /// </summary>
    private void DrawRevolutionBegin(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("revolution_started_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        Box(L._("try_to_run"), () =>
        {
            Game.inst.Revolt.TryToRun = true;
            nextWindow = true;
        }, false);
        GUILayout.Space(5);
        Box(L._("stay_and_fight"), () =>
        {
            Game.inst.Revolt.TryToRun = false;
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }


    /// <summary>
    /// One row per fraction that can help; choosing none leaves SelectedAlly unchanged before the
    /// fight.
    /// </summary>
    private void DrawSelectAlly(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("ask_help_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        foreach (Fraction fr in Game.inst.Revolt.CanHelp)
        {
            // f copies the loop variable so each lambda captures its own fraction.
            Fraction f = fr;
            Box(f.GetName(), () =>
            {
                Game.inst.Revolt.SelectedAlly = f;
                nextWindow = true;
            }, false);

            GUILayout.Space(5);
        }
        Box(L._("want_fight_alone"), () =>
        {
            nextWindow = true;
        }, false);
            GUILayout.EndArea();
    }
    /// <summary>
    /// Result screen of the credit sequence. The Next text explains a rejection: a loyalty
    /// rejection names the lender chosen by CreditFraction, and a reach rejection has its own
    /// message.
    /// </summary>
    private void DrawMoneyResult(float slide)
    {
        GUIStyle moneyStyle = new GUIStyle("center");
        moneyStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.1f);
        moneyStyle.stretchWidth = true;
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(windowTitleText, "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.Label(creditMoney, moneyStyle);
        GUILayout.Space(Screen.height*0.2f);
        string nextText = L._("next");
        if (Game.inst.CreditStatus == CreditStatusEnum.RejectedLoyalty)
        {
            if (Game.inst.CreditFraction == FractionEnum.Rumbia)
            {
                nextText = L._("credit_rejected_loyal", L._("credit_country_rumbiar"));
            }
            if (Game.inst.CreditFraction == FractionEnum.Russian)
            {
                nextText = L._("credit_rejected_loyal", L._("credit_country_russia"));
            }
            if (Game.inst.CreditFraction == FractionEnum.American)
            {
                nextText = L._("credit_rejected_loyal", L._("credit_country_usa"));
            }

        }
        if (Game.inst.CreditStatus == CreditStatusEnum.RejectedReach)
        {
            nextText = L._("credit_rejected_reach");
        }
        // Until the 5-second timer in MoneyRequestCoroutine runs out, the space is kept empty so
        // the layout does not jump.
        if (showMoneyNextButton)
            Box(nextText, () =>
            {
                passMoneyVideo = true;
            }, false);
        else
            GUILayout.Space(Screen.height * 0.1f);
        GUILayout.EndArea();
    }



    /// <summary>
    /// Title-only screen used during timed cutscene waits; the tap or timer is handled by
    /// WaitForNext.
    /// </summary>
    private void DrawTitledWindow(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(windowTitleText, "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    private void DrawRunSuccess(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("expulsion"), ScaleMode.ScaleAndCrop);
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("run_success_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        Box(L._("afterrun_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }
    
	/// <summary>
	/// Defeat by revolution; its Next ends the wait before ShowEndGame.
	/// </summary>
	private void DrawRevolutionSuccess(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("dead_by_transport"), ScaleMode.ScaleAndCrop);
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("revolution_success_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        Box(L._("revolution_success_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Either button passes the player's choice to RevolutionWinDecision and ends the wait in
    /// ShowRevolution.
    /// </summary>
    private void DrawRevolutionFail(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("revolution_fail_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        Box(L._("revolution_kill_em_all"), () =>
        {
            Game.inst.RevolutionWinDecision(true);
            nextWindow = true;
        }, false);
        GUILayout.Space(5f);
        Box(L._("revolution_mercy_all") , () =>
        {
            Game.inst.RevolutionWinDecision(false);
            nextWindow = true;
        }, false);
        GUILayout.Space(5f);
        GUILayout.EndArea();
    }
    private void DrawRunFail(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("dead_by_transport"), ScaleMode.ScaleAndCrop);
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._(Game.inst.HelicopterPurchased ? "heli_run_fail_title" : "land_run_fail_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        Box(L._("afterrun_fail_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Title at the top and the only button in a bar across the bottom 10% of the screen, so the
    /// middle stays clear for the cutscene.
    /// </summary>
    private void DrawKillerSuccess(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("dead_by_office"), ScaleMode.ScaleAndCrop);
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("killer_success_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
        float btnHeight = (Screen.height * 0.1f);
        GUILayout.BeginArea(new Rect(0, Screen.height - btnHeight, Screen.width, btnHeight));
        Box(L._("killer_success_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }
    private void DrawKillerFail(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("killer_fail_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
        float btnHeight = (Screen.height * 0.1f);
        GUILayout.BeginArea(new Rect(0, Screen.height - btnHeight, Screen.width, btnHeight));
        Box(L._("killer_fail_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Month summary: the month number, the balance and recurring charges, and an invisible
    /// full-screen button that ends the wait.
    /// </summary>
    private void DrawDayScore(float slide)
    {
        GUI.DrawTexture(GUIPlus.ScreenRectFull, Loader.GetTexture("month_bg"), ScaleMode.ScaleAndCrop);
        GUIStyle monthStyle = new GUIStyle("center");
        monthStyle.fontSize = (int)(Screen.height * 0.35f);
        monthStyle.normal.textColor = new Color32(150, 0, 0, 255);

        GUIStyle monthCaptionStyle = new GUIStyle("center");
        monthCaptionStyle.fontSize = (int)(Screen.height * 0.08f);
        monthCaptionStyle.normal.textColor = Color.black;

        GUIStyle rStyle = new GUIStyle("left");
        rStyle.normal.textColor = new Color32(150, 0, 0, 255);
        GUIStyle lStyle = new GUIStyle("right");
        lStyle.normal.textColor = new Color32(150, 0, 0, 255);
        Vector2 textSize = monthStyle.CalcSize(new GUIContent(Game.inst.MonthCount.ToString()));
        GUI.Label(new Rect(0, Screen.height*0.18f, Screen.width, Screen.height*0.2f), L._("new_month"), monthCaptionStyle);
        GUI.Label(new Rect((Screen.width / 2) - (textSize.x / 2), Screen.height * 0.3f, textSize.x, textSize.y), Game.inst.MonthCount.ToString(), monthStyle);
        monthCaptionStyle.fontSize = (int)(Screen.height * 0.04f);
        GUI.Label(new Rect(0, Screen.height * 0.72f,Screen.width, Screen.height * 0.08f), L._("month_balance"), monthCaptionStyle);
        float w = Screen.height* 0.65f;
        GUI.Label(new Rect((Screen.width / 2) - (w / 2), Screen.height * 0.81f, w, Screen.height * 0.05f), Game.inst.Money.ToString("#,0", nfi), lStyle);
        GUI.Label(new Rect((Screen.width / 2) - (w / 2), Screen.height * 0.81f, w, Screen.height * 0.05f), L._("current_balance"), rStyle);

        float d = Screen.height * 0.05f;
        // The recurring amount floats up from the balance and fades. delta grows 0.5 per second;
        // the copy is drawn while delta < 1, i.e. two seconds. Example: after one second delta is
        // 0.5, alpha 0.5 and the copy has risen half of d.
        float delta = (Time.realtimeSinceStartup - startFlow) * 0.5f;
        float add = delta * d;
        if (Game.inst.MoneyRecurring != 0 && add < d)
        {
            GUI.color = new Color(1, 1, 1, 1 - delta);
            GUI.Label(new Rect((Screen.width / 2) - (w / 2), Screen.height * 0.81f - add, w, Screen.height * 0.05f), Game.inst.MoneyRecurring.ToString("#,0", nfi), lStyle);
            GUI.color = Color.white;
        }
        GUI.Label(new Rect((Screen.width / 2) - (w / 2), Screen.height * 0.87f, w, Screen.height * 0.05f), Game.inst.MoneyRecurring.ToString("#,0", nfi), lStyle);
        GUI.Label(new Rect((Screen.width / 2) - (w / 2), Screen.height * 0.87f, w, Screen.height * 0.05f), L._("current_charges"), rStyle);
        // The whole screen is a transparent button, so any tap ends the day-score wait.
        if(GUI.Button(GUIPlus.ScreenRectFull, string.Empty, GUIStyle.none))
        {
            nextWindow = true;
        }
    }

    private void DrawDecision(float slide)
    {
        float sz = Screen.height * 0.3f;
        // Author is an integer that picks both the "icons/frac_N" portrait and the fraction name.
        int author = ((Decision)currentAdvice).Author;
        GUI.DrawTexture(new Rect(0, Screen.height * 0.11f + Options.BannerHeight, Screen.width, sz), Loader.GetTexture("icons/frac_" + author), ScaleMode.ScaleToFit);
        GUI.Label(new Rect(0, Screen.height * 0.11f + sz + Options.BannerHeight*0.7f, Screen.width, sz * 0.5f), Fraction.GetName(author), "title");
        GUI.Label(new Rect(0, (Screen.height * 0.11f) + sz * 1.5f + Options.BannerHeight * 0.5f, Screen.width, sz), currentAdvice.Description, "box");
    }

    /// <summary>
    /// Advice details: one-off and recurring money, then loyalty and power tables side by side,
    /// then the description. Both tables draw nothing when empty, and the gap between them appears
    /// only when both have rows.
    /// </summary>
    private void DrawAdvice(float slide)
    {
        GUI.Box(GUIPlus.ScreenRectFull, string.Empty);
        GUILayout.BeginArea(new Rect(0, Screen.height * 0.11f + Options.BannerHeight, Screen.width, (Screen.height * 0.88f)-Options.BannerHeight));
        GUILayoutOption[] imgSize = new GUILayoutOption[2] { GUILayout.Width(Screen.width), GUILayout.Height(Screen.height * 0.08f) };
        GUIStyle c = new GUIStyle("center");
        c.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
        // A cost the player cannot afford blinks red. The same check locks the Apply button in
        // DrawAdvicePanels.
        if (currentAdvice.Money != 0)
        {
            if (currentAdvice.Money < 0)
            {
                if (Game.inst.Money < (-1 * currentAdvice.Money))
                {
                    // alpha follows 1 − sin(10t), so the unaffordable cost pulses between white
                    // and red about every 0.63 seconds.
                    float alpha = 1 - Mathf.Sin(Time.timeSinceLevelLoad * 10);
                    GUI.color = new Color(1, alpha, alpha, 1);
                }
                GUILayout.Label(L._("advice_money_subtract", (currentAdvice.Money * -1).ToString("#,0", nfi)), c, imgSize);
                GUI.color = Color.white;
            }

            if (currentAdvice.Money > 0)
            {
                GUILayout.Label(L._("advice_money_add", currentAdvice.Money.ToString("#,0", nfi)), c, imgSize);
                GUI.color = Color.white;
            }
        }

        if (currentAdvice.MoneyRecurring < 0)
        {
            GUILayout.Label(L._("advice_money_recurring_subtract", (currentAdvice.MoneyRecurring * -1).ToString("#,0", nfi)), c, imgSize);
        }
        else if (currentAdvice.MoneyRecurring > 0)
        {
            GUILayout.Label(L._("advice_money_recurring_add", currentAdvice.MoneyRecurring.ToString("#,0", nfi)), c, imgSize);
        }
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        AdviceTable(currentAdvice.Loyalty, "loyal");
        if (currentAdvice.Loyalty.Count > 0 && currentAdvice.Powers.Count > 0)
        {
            GUILayout.Space(Screen.width * 0.1f);
        }
        AdviceTable(currentAdvice.Powers, "power");

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUIStyle s = new GUIStyle("box");
        GUILayout.Label(currentAdvice.Description, s, GUILayout.Height(Screen.height*0.3f));
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }
    /// <summary>
    /// Police report: the fraction table with loyalty and power bars, a mood text for planned
    /// revolts, killers or war, and a side column with bodyguards, helicopter and bank money.
    /// </summary>
    private void DrawFullInfo(float slide)
    {
       float hh = Screen.height  * 0.78f - Options.BannerHeight;
        Rect ar = new Rect(0, Screen.height * 0.11f + Options.BannerHeight, Screen.width, hh);
        GUILayout.BeginArea(ar);
        float whh = hh*0.09f;
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical();
        GUILayout.BeginVertical(string.Empty, "box");
        OrderTable(whh);
        GUILayout.EndVertical();
        GUILayout.Space(whh * 0.2f);
        GUIStyle moodStyle = new GUIStyle("box");
        moodStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.025f);
        moodStyle.alignment = TextAnchor.MiddleLeft;
        moodStyle.wordWrap = true;
        moodStyle.padding = new RectOffset(moodStyle.fontSize, moodStyle.fontSize, 0, 0); 
        string moodText = L._("all_cool");
        if (Game.inst.Moods.Status == MoodEnum.Revolution)
        {
            // Format puts the fraction names from Moods.GetNames before the planning text.
            moodText = string.Format("{1} {0}", L._("revolution_planning"), Game.inst.Moods.GetNames());
        }
        if (Game.inst.Moods.Status == MoodEnum.Assasination)
        {
            moodText = string.Format("{1} {0}", L._("killer_planning"), Game.inst.Moods.GetNames());
        }
        // TheWarElapsed is -2 once GameProgress has started the war sequence, so the war warning
        // is shown only before that.
        if (Game.inst.TheWarElapsed != -2 && Game.inst.IsTheWarCanStart())
        {
            moodText +="\r\n" + L._("the_war_planning");
        }
        GUILayout.Label(moodText, moodStyle, GUILayout.ExpandHeight(true));
        
        GUILayout.EndVertical();
        GUILayout.Space(Screen.height * 0.01f);

        GUILayout.BeginVertical(string.Empty, "box");
        float w = Screen.width * 0.25f;
        GUILayout.Space(Screen.height * 0.01f);
        if (Game.inst.GetSecurityCount() > 0)
        {
            GUILayout.BeginHorizontal(GUILayout.Width(w));
            GUILayout.Space(Screen.height * 0.02f);
            GUILayout.Label(L._("security"), "center", GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Bodyguard icons wrap every five: with seven guards the first row holds five and the
            // second two.
            for (int i = 0; i < Game.inst.GetSecurityCount(); i++)
            {
                if (i != 0 && i % 5 == 0)
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                }
                GUILayout.Label(Loader.GetTexture("report_bodyguard"), GUILayout.Width(w * 0.2f), GUILayout.Height(w * 0.3f));
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        if (Game.inst.HelicopterPurchased)
        {
            GUILayout.Space(Screen.height * 0.05f);
            GUILayout.Label(L._("helicopter_purchased"), "center", GUILayout.Width(w));
            GUILayout.Label(Loader.GetTexture("report_helicopter"), "center", GUILayout.Height(whh), GUILayout.Width(w));
        }
        if (Game.inst.MoneyInBank > 0)
        {
            GUILayout.Space(Screen.height * 0.05f);
            GUILayout.Label(L._("money_in_bank",Game.inst.MoneyInBank.ToString("#,0", nfi)), "center", GUILayout.Width(w));
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        
        GUILayout.EndArea();
    }
    /// <summary>
    /// Four action groups in a 2×2 grid; the button index becomes selectedGroup and the group
    /// passed to Game.inst.GetActions.
    /// </summary>
    private void DrawActions(float slide)
    {
        float hh = Screen.height * 0.78f - Options.BannerHeight;
        Rect ar = new Rect(0, Screen.height * 0.11f + Options.BannerHeight, Screen.width, hh);

        GUILayout.BeginArea(ar);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        ActionButton("like_fraction", () =>
        {
            SelectActionGroup(0);
        });
        GUILayout.FlexibleSpace();
        ActionButton("like_fractions", () =>
        {
            SelectActionGroup(1);
        });

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ActionButton("self_power", () =>
        {
            SelectActionGroup(2);
        });
        GUILayout.FlexibleSpace();
        ActionButton("get_money", () =>
        {
            SelectActionGroup(3);
        });
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Lists the actions of the selected group, skipping those already used, disabled, or (id 40)
    /// already bought as security; group 0 shows only the selected fraction's actions next to the
    /// fraction tabs.
    /// </summary>
    private void DrawActionList(float slide)
    {
        if (selectedGroup == 3)
        {
            // All returns true for an empty list, so an empty group 3 also shows the
            // all-credits-requested message.
            if (currentActionList.All(o => o.AlreadyInUse))
            {
                float hh = Screen.height * 0.8f - Options.BannerHeight;
                Rect ar = new Rect(0, Screen.height * 0.1f + Options.BannerHeight, Screen.width, hh);
                GUILayout.BeginArea(ar);
                GUILayout.Box(L._("already_request_all_credits"), GUILayout.Height(Screen.height * 0.1f));
                GUILayout.FlexibleSpace();
                GUILayout.EndArea();
                return;
            }
        }
        GUIStyle lineStyle = new GUIStyle();
        lineStyle.normal.background = Loader.GetTexture("bookmark_line");
        float h = Screen.height * 0.8f - Options.BannerHeight;
        Rect a = new Rect(0,  Screen.height * 0.1f + Options.BannerHeight, Screen.width, h);
        GUILayout.BeginArea(a);

        GUILayout.BeginHorizontal();
        if (selectedGroup == 0)
        {
            GUILayout.BeginVertical(string.Empty, lineStyle);
            GUILayout.FlexibleSpace();
            DrawFractionTab(FractionEnum.Army);
            GUILayout.FlexibleSpace();
            DrawFractionTab(FractionEnum.Worker);
            GUILayout.FlexibleSpace();
            DrawFractionTab(FractionEnum.Landowner);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        }

        scroll = GUILayout.BeginScrollView(scroll, "box");
        foreach (PoliticalAction act in currentActionList)
        {
            if (selectedGroup == 0)
            {
                if (selectedFraction != act.TargetFraction)
                {
                    continue;
                }
            }
            if (act.AlreadyInUse)
            {
                continue;
            }
            if (act.Id == 40 && Game.inst.isSecurityPurchased)
            {
                continue;
            }
            if (act.CurrentlyDisabled)
            {
                continue;
            }

            // In non-full versions action 49 opens the "full" purchase instead of the advice, and
            // a completed purchase removes the banner.
            if (act.Id == 49 && !Options.IsFullVersion)
            {
                Box(act.Description, () =>
                {
                    IAPManager.Instance.Shop.ShowPurchase("full", false, () => { Options.RemoveBanner();});
                },false);
                GUILayout.Space(Screen.height * 0.01f);
                continue;
            }

            Box(act.Description, () =>
            {
                ActionButtonFunc(act);

            },false);
            // Actions that can be used more than once get a repeat icon over their row.
            if (!act.SingleUse)
            {
                GUI.Label(GUILayoutUtility.GetLastRect(), Loader.GetTexture("repeatable"), GUIStyle.none);
            }
            GUILayout.Space(Screen.height * 0.01f);
        }
        GUILayout.EndScrollView();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    private void DrawRequestFullInfo(float slide)
    {
        float sz = Screen.height * 0.3f;
        GUI.DrawTexture(new Rect(0, Screen.height * 0.11f + Options.BannerHeight, Screen.width, sz), Loader.GetTexture("icons/frac_" + (int)FractionEnum.FSO), ScaleMode.ScaleToFit);
        GUI.Label(new Rect(0, Screen.height * 0.11f + sz + Options.BannerHeight * 0.7f, Screen.width, sz * 0.5f), Fraction.GetName(FractionEnum.FSO), "title");
        // Mirrors the check in DrawRequestFullInfoPanels. The report needs PoliceOrderCost money
        // and FSO loyalty of at least 4, so the text and the buttons must use the same conditions.
        if (Game.inst.Money < Game.PoliceOrderCost)
        {
            GUI.Label(new Rect(0, (Screen.height * 0.11f) + sz * 1.5f + Options.BannerHeight * 0.5f, Screen.width, sz), L._("request_full_info_money"), "box");
        }
        else if (Game.inst.GetFractionLoyal(FractionEnum.FSO) < 4)
        {
            GUI.Label(new Rect(0, (Screen.height * 0.11f) + sz * 1.5f + Options.BannerHeight * 0.5f, Screen.width, sz), L._("request_full_info_loyal"), "box");
        }
        else
        {
            GUI.Label(new Rect(0, (Screen.height * 0.11f) + sz * 1.5f + Options.BannerHeight * 0.5f, Screen.width, sz), L._("request_full_info_desc", Game.PoliceOrderCost), "box");
        }
    }

    /// <summary>
    /// Confirmation text for a credit request; its apply button is in DrawRequestMoneyPanels.
    /// </summary>
    private void DrawRequestMoney(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRectFull, string.Empty, "box");
        GUILayout.BeginHorizontal();
        GUILayout.Space(Screen.width * 0.1f);
        GUIStyle c = new GUIStyle("center");
        c.alignment = TextAnchor.MiddleLeft;
        c.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
        GUILayout.Label(L.__("question_get_money"), c);
        GUILayout.Space(Screen.width * 0.1f);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Back returns to the list; apply runs DecisionButtonFunc, which applies the action and, for
    /// ids 45–47, starts MoneyRequestCoroutine.
    /// </summary>
    private void DrawRequestMoneyPanels(float slide)
    {
        TopPanel("title_get_money", slide);
        BottomPanel(slide,
            () =>
            {
                win.SlideTo("DrawActionList", true);
            },
            () =>
            {
                DecisionButtonFunc(true);
            },
        false, true);
    }

    /// <summary>
    /// A decision has only Next, which moves on to its advice screen where it is accepted or
    /// rejected.
    /// </summary>
    private void DrawDecisionPanels(float slide)
    {
        TopPanel("decision", slide);
        BottomPanel(slide, null,
            () =>
            {
                win.SlideTo("DrawAdvice", false);
            });
    }
    private void DrawAdvicePanels(float slide)
    {
        // The same affordability test that makes the cost blink in DrawAdvice locks the apply
        // button here.
        bool finance = currentAdvice.Money < 0 && Game.inst.Money < (-1 * currentAdvice.Money);
        TopPanel("decision_advice", slide);
        

        // Decisions get reject and apply, both ending the phase 0 wait; political actions get back
        // to the list and apply.
        if (currentAdvice is Decision)
        {

            BottomPanel(slide,
                () =>
                {
                    DecisionButtonFunc(false);
                },
                () =>
                {
                    DecisionButtonFunc(true);
                },
                true,true, finance);
        }
        if (currentAdvice is PoliticalAction)
        {
            BottomPanel(slide,
                () =>
                {
                    win.SlideTo("DrawActionList", true);
                },
                () =>
                {
                    DecisionButtonFunc(true);
                }, false, true, finance);
        }
    }
    /// <summary>
    /// Next on the bought report ends the phase 1 or phase 3 wait.
    /// </summary>
    private void DrawFullInfoPanels(float slide)
    {
        TopPanel("police_order", slide);
        BottomPanel(slide, null,()=>
        {
            nextWindow = true;
        });
    }
    private void DrawActionsPanels(float slide)
    {
        TopPanel("president_actions", slide);
        BottomPanel(slide,null,
            () =>
            {
                nextWindow = true;
            });
    }
    /// <summary>
    /// The action list has only Back; the phase ends from DrawActionsPanels.
    /// </summary>
    private void DrawActionListPanels(float slide)
    {
        TopPanel("president_actions", slide);
        BottomPanel(slide,
            () =>
                {
                    win.SlideTo("DrawActions", true);
                },
            null  );
    }
    private void DrawRequestFullInfoPanels(float slide)
    {
        TopPanel("request_full_info", slide);
        
        // The same money and FSO loyalty conditions as DrawRequestFullInfo: when the report cannot
        // be bought, only Next is offered.
        if (Game.inst.Money < Game.PoliceOrderCost || Game.inst.GetFractionLoyal(FractionEnum.FSO) < 4)
        {
            BottomPanel(slide, null,
               () =>
               {
                   nextWindow = true;
               });
        }
        else
        {
            BottomPanel(slide,
                () =>
                {
                    nextWindow = true;
                },
                () =>
                {

                    // Help 2 and, depending on the mood, help 8 or 9 run as separate coroutines
                    // and appear after their own short delays, while BuyFullInfo runs at once.
                    StartCoroutine(ShowHelp(2));
                    if (helpText == string.Empty && Game.inst.Moods.Status == MoodEnum.Revolution)
                    {
                        StartCoroutine(ShowHelp(8));
                    }
                    if (helpText == string.Empty && Game.inst.Moods.Status == MoodEnum.Assasination)
                    {
                        StartCoroutine(ShowHelp(9));
                    }
                    BuyFullInfo();
                }, true, true);
        }

      
    }

    /// <summary>
    /// Both answers set "rate" to 1, which stops the end_counter count and keeps this window from
    /// appearing again; applying also opens the store link before returning to the main menu.
    /// </summary>
    private void DrawRateUs(float slide)
    {
        TopPanel("rate_us_title", slide);
        float bottomHeight = Screen.height * 0.1f;
        float rw = Screen.width * 0.4f;
        float bw = Screen.width * 0.2f;
        GUIStyle lStyle = new GUIStyle();
        lStyle.alignment = TextAnchor.MiddleCenter;
        lStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
        lStyle.normal.textColor = Color.white;
        lStyle.wordWrap = true;
        GUI.Label(new Rect(Screen.width * 0.1f, Screen.height * 0.1f, Screen.width * 0.8f, Screen.height * 0.8f), L._("rate_us_desc"), lStyle);


        // At slide 0 the button bar sits one bar height below the screen; it rises into place as
        // slide reaches 1.
        GUI.BeginGroup(new Rect(0, (1 - slide) * bottomHeight + Screen.height - (bottomHeight), Screen.width, bottomHeight));
        Rect left = new Rect(0, 0, rw, bottomHeight);
        Rect center = new Rect(rw, 0, bw, bottomHeight);
        Rect right = new Rect(rw + bw, 0, rw, bottomHeight);
        DrawTexture(left, "lower_left_button");
        DrawTexture(center, "lower_middle");
        DrawTexture(right, "lower_right_button");
        if (GUI.Button(left, new GUIContent(L._("rate_us_reject"), Loader.GetTexture("button_reject")), "lowerLeft")&&slide == 1)
        {
            PlayerPrefs.SetInt("rate", 1);
            PlayerPrefs.Save();
            Application.LoadLevel("MainMenu");
        }
        if (GUI.Button(right, new GUIContent(L._("rate_us_apply"), Loader.GetTexture("button_apply")), "lowerright")&&slide == 1)
        {
            PlayerPrefs.SetInt("rate", 1);
            PlayerPrefs.Save();
            Application.OpenURL(Options.GetMarketLink());
            Application.LoadLevel("MainMenu");
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// The war screens share one layout: a title at the top and a single button in the bottom bar
    /// that ends the current wait.
    /// </summary>
    private void DrawTheWarBegin(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("the_war_begin_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
        float btnHeight = (Screen.height * 0.1f);
        GUILayout.BeginArea(new Rect(0, Screen.height - btnHeight, Screen.width, btnHeight));
        Box(L._("the_war_begin_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }
    private void DrawTheWarWin(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("the_war_win_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
        float btnHeight = (Screen.height * 0.1f);
        GUILayout.BeginArea(new Rect(0, Screen.height - btnHeight, Screen.width, btnHeight));
        Box(L._("the_war_win_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }
    private void DrawTheWarDefeat(float slide)
    {
        GUILayout.BeginArea(GUIPlus.ScreenRect);
        GUILayout.Label(L._("the_war_defeat_title"), "videoTitle");
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
        float btnHeight = (Screen.height * 0.1f);
        GUILayout.BeginArea(new Rect(0, Screen.height - btnHeight, Screen.width, btnHeight));
        Box(L._("the_war_defeat_message"), () =>
        {
            nextWindow = true;
        }, false);
        GUILayout.EndArea();
    }
    #endregion Draw Methods

    #region GUI methods

    /// <summary>
    /// Applies the current advice (accepted or not) and requests the second police report.
    /// Political actions 45–47 continue into the credit sequence and other actions return to the
    /// list, neither ending a GameProgress wait; decisions set nextWindow to end phase 0.
    /// </summary>
    private void DecisionButtonFunc(bool accept)
    {
        Game.inst.ApplyDecision(currentAdvice, accept);
        needShowPoliceReport = true;
        if (currentAdvice is PoliticalAction)
        {
            if (currentAdvice.Id == 45 || currentAdvice.Id == 46 || currentAdvice.Id == 47)
            {
                StartCoroutine(MoneyRequestCoroutine(currentAdvice.Id));
            }
            else
            {
                win.SlideTo("DrawActionList", false);
            }
        }
        else
        {
            nextWindow = true;
        }
    }

    /// <summary>
    /// Routes a chosen action: 45–47 go to the credit confirmation, 48 opens the "budget" purchase
    /// whose success adds money and returns to the list, and all others go to the advice screen.
    /// </summary>
    private void ActionButtonFunc(PoliticalAction act)
    {
        currentAdvice = act;
        if (act.Id == 45 || act.Id == 46 || act.Id == 47)
        {
            win.SlideTo("DrawRequestMoney", false);
        }
        else if (act.Id == 48)
        {
            DalriVex.Center.SGAnalytics.NewDesignEvent("IAP.Money");
            IAPManager.Instance.Shop.ShowPurchase("budget", true,()=>
            {
                Game.inst.PurchaseMoney();
                win.SlideTo("DrawActionList", false);
            });
        }
        else
        {
            win.SlideTo("DrawAdvice", false);
        }
    }

    /// <summary>
    /// Signed value cell with rich-text colour: 3 becomes a green "+3", -2 a red "-2", and 0 stays
    /// plain.
    /// </summary>
    private void AdviceRow(string text, int value, float w)
    {
        float h = Screen.height * 0.05f;
        string valueStr = value.ToString();
        if (value > 0)
        {
            valueStr = string.Format("<color=green>+{0}</color>", valueStr);
        }
        if (value < 0)
        {
            valueStr = string.Format("<color=red>{0}</color>", valueStr);
        }
        GUILayout.BeginHorizontal();
        GUILayout.Space(h * 0.5f);
        GUILayout.Label(text, "left", GUILayout.Width(w * 0.8f), GUILayout.Height(h));
        Line(2, h);
        GUILayout.Label(valueStr, "center", GUILayout.Width(w * 0.2f), GUILayout.Height(h));
        GUILayout.EndHorizontal();
        Line(w, 1);
    }


    /// <summary>
    /// Skips the whole table, title included, when the list is empty.
    /// </summary>
    private void AdviceTable(ListPlus<FractionValue> values, string title)
    {
        if (values.Count > 0)
        {
            float w = Screen.width * 0.35f;
            GUILayout.BeginVertical();
            GUILayout.Label(L._(title), "center", GUILayout.Width(w), GUILayout.Height(Screen.height * 0.08f));
            Line(w, 3);
            foreach (FractionValue val in values)
            {
                AdviceRow(Fraction.GetName(val.Name), val.Value, w);
            }
            GUILayout.EndVertical();
        }
    }

    /// <summary>
    /// Draws a bar for a 0–10 value. Left bars fill from the right edge and right bars from the
    /// left, so in OrderRow both grow outward from the fraction name. Example: loyalty 7 gives 0.7,
    /// and the group shows the right 70% of the texture.
    /// </summary>
    private void Progress(Rect pos, float value, bool isLeft,Color color)
    {
        // Insets of 5 px horizontally and 2 px vertically keep the bar inside its cell.
        pos.x += 5;
        pos.y += 2;
        pos.width -= 10;
        pos.height -= 4;
        value = value / 10;
        float vx = isLeft ? value : 0;
        float vy = isLeft ? 1 : value;
        GUI.DrawTexture(pos, Loader.GetTexture("report_progress_fon"), ScaleMode.StretchToFill);
        if (isLeft)
        {
            GUI.BeginGroup(new Rect(pos.x + (1 - vx) * pos.width, pos.y, pos.width * vy, pos.height));

            // The tint keeps the current alpha, so bars fade with the window animation, and the
            // colour is reset to white afterwards.
            GUI.color = new Color(color.r,color.g,color.b,GUI.color.a);
            GUI.DrawTexture(new Rect(-(1 - vx) * pos.width, 0, pos.width, pos.height), Loader.GetTexture("report_progress"), ScaleMode.StretchToFill);

            GUI.color = new Color(1, 1, 1, GUI.color.a);

            GUI.EndGroup();
        }
        else
        {
            GUI.BeginGroup(new Rect(pos.x + vx * pos.width, pos.y, pos.width * vy, pos.height));
            GUI.color = new Color(color.r, color.g, color.b, GUI.color.a);
            GUI.DrawTexture(new Rect(-vx * pos.width, 0, pos.width, pos.height), Loader.GetTexture("report_progress"), ScaleMode.StretchToFill);

            GUI.color = new Color(1, 1, 1, GUI.color.a);
            GUI.EndGroup();
        }
    }

    /// <summary>
    /// Header row, then one row per fraction in Game.inst.AllFractions; column widths are 30/40/30%
    /// of 70% of screen width.
    /// </summary>
    private void OrderTable(float h)
    {
        float w = Screen.width * 0.7f;
        GUILayout.BeginHorizontal();
        GUILayout.Label(L._("loyal"), "center", GUILayout.Height(h), GUILayout.Width(w * 0.3f));
        Line(2, h);
        GUILayout.Label(string.Empty, "center", GUILayout.Height(h), GUILayout.Width(w * 0.4f));
        Line(2, h);
        GUILayout.Label(L._("power"), "center", GUILayout.Height(h), GUILayout.Width(w * 0.3f));
        GUILayout.EndHorizontal();
        Line(w, 1);
        foreach(Fraction fr  in Game.inst.AllFractions)
        {
            Line(w, 1);
            OrderRow(fr.Name ,Game.inst.GetFractionLoyal(fr.Name),fr.Power, w, h);
        }
    }
    /// <summary>
    /// Separator: the "point" texture stretched into a layout rect; Line(2, h) gives a vertical
    /// rule and Line(w, 1) a horizontal one.
    /// </summary>
    private void Line(float w, float h)
    {
        GUI.DrawTexture(GUILayoutUtility.GetRect(w, h), Loader.GetTexture("point"), ScaleMode.StretchToFill);
    }
    /// <summary>
    /// A fraction named in Moods gets a skull for a planned killing or a fist for a planned
    /// revolution; the war icon for Rumbia replaces either while the war can still start.
    /// </summary>
    private void OrderRow(FractionEnum frac, int loyal, int power, float w, float h)
    {
        GUILayout.BeginHorizontal();
        Progress(GUILayoutUtility.GetRect(w * 0.3f, h), loyal, true, new Color(0.2f,0.9f,0.2f));
        Line(2, h);
        Rect t = GUILayoutUtility.GetRect(new GUIContent(Fraction.GetName(frac)), "center", GUILayout.Height(h), GUILayout.Width(w * 0.4f));
        Texture2D moodIcon = null;
        if (Game.inst.Moods.IsContain(frac))
        {
           
            if (Game.inst.Moods.Status == MoodEnum.Assasination)
            {
                moodIcon = Loader.GetTexture("report_skull");
            }
            if (Game.inst.Moods.Status == MoodEnum.Revolution)
            {
                moodIcon = Loader.GetTexture("report_fist");
            }
        }

        if(frac == FractionEnum.Rumbia && Game.inst.TheWarElapsed != -2 && Game.inst.IsTheWarCanStart())
        {
            moodIcon = Loader.GetTexture("report_war");
        }
        GUIStyle cs = new GUIStyle("center");
        cs.fontSize =Mathf.RoundToInt(Screen.height * 0.025f);
        GUI.Label(t, Fraction.GetName(frac),cs);
        if (moodIcon != null)
        {
            GUI.Label(t, moodIcon, "right");
        }
        Line(2, h);
        Progress(GUILayoutUtility.GetRect(w*0.3f, h), power, false, new Color(1,0.8f,0.0f));
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Large button for an action group: an icon h×h (20% of screen height), a three-part
    /// background, a title and description from "title_"/"desc_" keys, and an arrow. As in Box,
    /// clicks after a drag are ignored.
    /// </summary>
    private void ActionButton(string name, Action button)
    {
        float h = Screen.height * 0.2f;
        GUIStyle tStyle = new GUIStyle("label");
        tStyle.normal.textColor = new Color(0.8f, 0, 0);
        tStyle.alignment = TextAnchor.MiddleLeft;
        tStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
        GUIStyle dStyle = new GUIStyle("label");
        dStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.025f);
        dStyle.alignment = TextAnchor.MiddleLeft;
        GUILayout.BeginHorizontal();
        DrawTexture(h, h,"icons/act_"+name);
        Rect left = GUILayoutUtility.GetRect(h * 0.3f, h);
        GUILayout.Space(h * 2);
        Rect right = GUILayoutUtility.GetRect(3, h);
        Rect center = new Rect(left.xMax, left.y, right.x - left.xMax, left.height);
        DrawTexture(left, "fat_button_pt_1");
        DrawTexture(center, "fat_button_pt_2");
        DrawTexture(right, "fat_button_pt_3");
        GUI.Label(new Rect(center.x, center.y, center.width, h*0.3f), L._("title_" + name), tStyle);
        GUI.Label(new Rect(center.x, center.y+h*0.3f, center.width*0.8f, h * 0.7f), L._("desc_" + name), dStyle);
        GUI.Label(new Rect(center.xMax - h * 0.3f, center.y, h * 0.3f, h * 0.3f), Loader.GetTexture("arrow_forward"), "center");
        GUILayout.EndHorizontal();

        GUIStyle st = new GUIStyle();
        st.active.background = Loader.GetTexture("flat_button_a");
        if (dragLen < GestureLength &&  GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, st))
        {
            button();
        }
    }


    /// <summary>
    /// Loads the group's actions, opens the list and shows group help once: help_4 to help_7 for
    /// groups 0 to 3.
    /// </summary>
    private void SelectActionGroup(int group)
    {
        selectedGroup = group;
        currentActionList = Game.inst.GetActions(group);
        win.SlideTo("DrawActionList", false);
        StartCoroutine(ShowHelp(4 + group));
    }





    /// <summary>
    /// The purchase is made in Game before the report window opens.
    /// </summary>
    private void BuyFullInfo()
    {
        Game.inst.BuyFullInfo();
        win.SlideTo("DrawFullInfo", false);
    }

    private void ScoreRow(string left, string center, float w, float h)
    {
        GUIStyle lStyle = new GUIStyle("left");
        lStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.025f);
        GUIStyle rStyle = new GUIStyle("right");
        rStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.025f);
        GUILayout.BeginHorizontal();
        GUILayout.Label(left, lStyle, GUILayout.Width(w * 0.4f), GUILayout.Height(h));
        GUILayout.Label(center, rStyle, GUILayout.Width(w * 0.39f), GUILayout.Height(h));
        GUILayout.Space(w*0.01f);
        GUILayout.EndHorizontal();
    }
    #endregion

    /// <summary>
    /// Overlay with portrait and help text. It re-enables the GUI so its own full-screen button
    /// works, and a tap closes it only after ShowHelp has set canCloseHelp.
    /// </summary>
    private void HelpWindow()
    {
        if (helpText != string.Empty)
        {
            GUI.enabled = true;
            float w = Screen.height * 0.6f;
            float portW = w * 0.6f;
            GUIStyle s = new GUIStyle();
            s.normal.background = Loader.GetTexture("help_text");
            s.alignment = TextAnchor.MiddleLeft;
            s.wordWrap = true;
            s.stretchWidth = true;
            s.fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
            // Padding scales with width. Example at 1920×1080: w = 648, portW = 388.8, r =
            // round(1531.2 × 0.025) = 38, so the text is padded 380 left, 38 right and 114 top and
            // bottom.
            int r = Mathf.RoundToInt((Screen.width - portW) * 0.025f);
            s.padding = new RectOffset(r*10, r, r*3, r*3);
            GUI.Box(GUIPlus.ScreenRectFull, string.Empty);
            GUILayout.BeginArea(GUIPlus.ScreenRectFull);
            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUI.DrawTexture(GUILayoutUtility.GetRect(portW, w), Loader.GetTexture("help_portrait"), ScaleMode.ScaleToFit);
            GUILayout.EndVertical();
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.Label(L.__(helpText), s);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
            if (GUI.Button(GUIPlus.ScreenRect, string.Empty, GUIStyle.none) && canCloseHelp)
            {
                helpText = string.Empty;
            }
        }
    }

    /// <summary>
    /// False during the first three seconds of each help overlay, set by ShowHelp.
    /// </summary>
    private bool canCloseHelp;

    /// <summary>
    /// dontSave is set before the save is deleted so a later pause or destroy cannot write it back;
    /// File.Delete does not throw when the file is already missing. The score is calculated before
    /// the end window that reads it is shown.
    /// </summary>
    private void ShowEndGame(bool isAlive)
    {
        dontSave = true;
        File.Delete(Game.SavePath);
        showVideo = false;
        Game.inst.CalcGameScore(isAlive);
        SoundManager.inst.StopCinematicMusic();
        win.ShowWindow("DrawEndGame", true);
    }

    /// <summary>
    /// Bookmark tab for one fraction; unselected tabs use the "_n" icon. Toggle returns true while
    /// on, so a tap on the selected tab keeps it selected.
    /// </summary>
    private void DrawFractionTab(FractionEnum frac)
    {
        float w = Screen.height * 0.2f;
        GUIStyle s = new GUIStyle();
        s.normal.background = Loader.GetTexture("bookmark_off");
        s.onNormal.background = Loader.GetTexture("bookmark_on");
        int h = Mathf.RoundToInt(Screen.height * 0.02f);
        s.padding = new RectOffset(h, h, h, h);
        string iName = "icons/frac_" + (int)frac;
        if (selectedFraction != frac)
        {
            iName += "_n";
        }
        if (GUILayout.Toggle(selectedFraction == frac, Loader.GetTexture(iName), s, GUILayout.Width(w), GUILayout.Height(w)))
        {
            selectedFraction = frac;
        }
    }


    /// <summary>
    /// Header with month number, caption and settings button. At slide 0 it is raised by 30% of
    /// screen height and slides down as slide reaches 1; the group starts one row above the banner
    /// height so the month row lines up just below it.
    /// </summary>
    private void TopPanel(string caption, float slide)
    {
        float sz = Screen.height * 0.1f;
        float left = sz * 2;
        GUIStyle captionStyle = new GUIStyle("title");
        captionStyle.alignment = TextAnchor.MiddleCenter;
        GUIStyle monthStyle = new GUIStyle("title");
        monthStyle.normal.textColor = new Color(0.4f, 0.4f, 0.4f);
        monthStyle.alignment = TextAnchor.MiddleLeft;
        GUI.BeginGroup(new Rect(0, -Screen.height * (1 - slide) * 0.3f + Options.BannerHeight - sz, Screen.width, Screen.height));
        GUI.DrawTexture(new Rect(0, 0, left, sz * 2), Loader.GetTexture("upper_gradient_left"));
        GUI.DrawTexture(new Rect(left, 0, Screen.width - left, sz * 2), Loader.GetTexture("upper_text_fon"));


        GUI.DrawTexture(new Rect(0, 0, Screen.width, sz), Loader.GetTexture("banner_place"));
        GUI.DrawTexture(new Rect(0, sz, sz, sz), Loader.GetTexture("month_icon"));
        GUI.Label(new Rect(sz, sz, sz, sz), Game.inst.MonthCount.ToString(), monthStyle);
        GUI.Label(new Rect(left, sz * 0.9f, Screen.width - left * 2, sz), L._(caption), captionStyle);
        float h = sz * 0.8f;
        if (GUI.Button(new Rect(Screen.width - h, sz, h, h), string.Empty, "settings"))
        {
            menu.IsShow = !menu.IsShow;
        }
        GUI.EndGroup();
    }
    /// <summary>
    /// Footer with back/reject, money and apply/next. The centre is as wide as the widest label
    /// plus 1.1 × the widest amount, and the side buttons share the rest. Example: screen 1920,
    /// labels 300, amounts 200 gives wcenter 220, cw 520 and 700 per side.
    /// </summary>
    private void BottomPanel(float slide, Action leftAction, Action rightAction,bool isRejectButton = false, bool isApplyButton = false, bool isLockApply = false)
    {
        float bottomHeight = Screen.height * 0.1f;
        GUIStyle moneyStyle = new GUIStyle("right");
        moneyStyle.normal.textColor = new Color32(255, 192, 0, 255);
        GUIStyle recurringStyle = new GUIStyle("right");
        recurringStyle.normal.textColor = new Color32(255, 102, 0, 255);
        GUIStyle labelStyle =new GUIStyle("right");
        
        float calc1 = labelStyle.CalcSize(new GUIContent(L._("current_money_c"))).x;
        float calc2 = labelStyle.CalcSize(new GUIContent(L._("current_money_recurr_c"))).x;
        float wleft = Mathf.Max(calc1, calc2);
        calc1 = moneyStyle.CalcSize(new GUIContent(Game.inst.Money.ToString("#,0",nfi))).x;
        calc2 = recurringStyle.CalcSize(new GUIContent(Game.inst.MoneyRecurring.ToString("#,0", nfi))).x;
        float wcenter = Mathf.Max(calc1, calc2) * 1.1f;
        float cw = wleft + wcenter;
        float l = (Screen.width-cw)/2;
        // At slide 0 the footer sits two bar heights lower, below the screen, and rises into
        // place.
        GUI.BeginGroup(new Rect(0, (1 - slide) * bottomHeight * 2 + Screen.height - (bottomHeight), Screen.width, bottomHeight));
        Rect leftPos = new Rect(0,  0, l, bottomHeight);
        Rect centerPos = new Rect(l,  0, cw, bottomHeight);
        Rect rightPos = new Rect(l+cw, 0, l, bottomHeight);
        DrawTexture(leftPos, "lower_left_button");
        DrawTexture(centerPos, "lower_middle");
        DrawTexture(rightPos, "lower_right_button");
        float wDelim = bottomHeight * 0.2f;
        float hDelim = bottomHeight * 0.4f;
        GUI.Label(new Rect(centerPos.x, wDelim, wleft, hDelim), L._("current_money_c"), labelStyle);
        GUI.Label(new Rect(centerPos.x, wDelim*0.8f+ hDelim, wleft, hDelim), L._("current_money_recurr_c"), labelStyle);
        GUI.Label(new Rect(centerPos.x + wleft, wDelim, wcenter, hDelim), Game.inst.Money.ToString("#,0", nfi), moneyStyle);
        GUI.Label(new Rect(centerPos.x  + wleft, wDelim*0.8f+ hDelim, wcenter, hDelim), Game.inst.MoneyRecurring.ToString("#,0", nfi), recurringStyle);

        // An open help overlay disables both buttons and the swipe shortcuts below.
        if(helpText != string.Empty)
        {
            GUI.enabled = false;
        }
        // A null action leaves that side as bare background without a button.
        if (rightAction == null)
        {
        }
        else if (isApplyButton)
        {
            // The apply lock combines with the current enabled state and is undone right after, so
            // it cannot leave the left button disabled.
            bool wasEnabled = GUI.enabled;
            GUI.enabled = !isLockApply && wasEnabled;
            if (GUI.Button(rightPos, new GUIContent(L._("apply"), Loader.GetTexture("button_apply")), "lowerRight")&&slide == 1)
            {
                rightAction();
            }
            GUI.enabled = wasEnabled;
        }
        else
        {
            // A swipe fires the same action as Next once, but only when the GUI is enabled;
            // clearing the flag stops it repeating on the next pass.
            if(rightSlide && GUI.enabled)
            {
                rightAction();
                rightSlide = false;
            }
            if (GUI.Button(rightPos,new GUIContent(L._("next"),Loader.GetTexture("arrow_forward")), "lowerRight")&&slide == 1)
            {
                rightAction();
            }
        }


        if (leftAction == null)
        {
        }
        else if (isRejectButton)
        {
            if (GUI.Button(leftPos, new GUIContent(L._("reject"), Loader.GetTexture("button_reject")), "lowerLeft")&&slide == 1)
            {
               
                    leftAction();
            }
        }
        else
        {
            // Swipes in the opposite direction act as Back in the same one-shot way; reject
            // buttons ignore swipes.
            if (leftSlide && GUI.enabled)
            {
                leftSlide = false;
                leftAction();
            }
            if (GUI.Button(leftPos, new GUIContent(L._("back"), Loader.GetTexture("arrow_backward")), "lowerLeft")&&slide == 1)
            {
                leftAction();
            }
        }
        GUI.enabled = true;
        GUI.EndGroup();
    }
}
