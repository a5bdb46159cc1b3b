/*
 * Runs the screen shown after a race. Awake builds the results screen and a separate submit-score
 * popup from prefabs chosen by resolution, wires their buttons and reads the finished race's stats
 * from PlayerPrefs. Start fills the score panel, writes the updated race and career totals back,
 * and reports scores and achievements. UnlockItems then runs as a step machine: popup callbacks
 * re-enter it, and it awards cups, cars and tracks and may route to a congrats scene. The back and
 * continue buttons stay locked until it runs. Returning from the leaderboard scene skips saving,
 * reporting and unlocking.
 */
using UnityEngine;
using RRPlugin;
using System.Text.RegularExpressions;

public class RaceResultsController : UIController
{
    private const string ASSETS_PATH = "Images/race_results/";

    // -----------------------
    // Members Decleration
    // -----------------------

    public GameObject leaderBoardPopUp;

    /// <summary>
    /// Only slots 0 to 2 are filled, in Awake: the back, continue and high-scores buttons.
    /// </summary>
    private UIButton[] btnList = new UIButton[5];
    /// <summary>
    /// Awake turns off input on these toggles, and Start switches them by state name, so they only
    /// display images.
    /// </summary>
    private UIStateToggleBtn uiTitle;
    private UIStateToggleBtn panelBG;
    private UIStateToggleBtn panelTitle;

    private UIButton btnEdit;
    private UIButton btnSubmit;

    private SpriteText leaderBoardName;

    private SpriteText leaderBoardScore;

    /// <summary>
    /// Awake reads these race stats from PlayerPrefs. _raceTotal is not read there: Start computes
    /// it in drift mode, and otherwise it keeps its default of zero.
    /// </summary>
    private string _trackName;
    private string _driftType;
    private float _raceScore;
    private float _raceTimeLeft;
    private float _raceBestCombo;
    private float _raceTopSpeed;
    private float _raceStartTime;
    private float _raceEndTime;
    /// <summary>
    /// The career total is kept per difficulty level, under a key with the level number appended.
    /// </summary>
    private long _careerTotal;
    private float _raceTotal;
    private int _diffLevel;


    // Object declaration
    private GameObject driftModeTexts;
    private GameObject practiceModeTexts;

    private SpriteText _bronzeCupText;
    private SpriteText _currentTotalText;
    private SpriteText _goldenCupText;
    private SpriteText _raceTotalText;
    private SpriteText _scoreText;
    private SpriteText _silverCupText;
    private SpriteText _timeLeftText;

    private SpriteText _comboText;
    private SpriteText _timeText;
    private SpriteText _topSpeedText;

    /// <summary>
    /// Start sets this when a drift race ended with time left. Update then drains _raceTimeLeft and
    /// clears the flag once the time goes negative.
    /// </summary>
    private bool _doTimerSimulation = false;
    private UnlockManager _unlockManager;
    private GameObject _rollingSound;

    // buttons with nav components
    private GameObject editBtnGO;
    private GameObject submitBtnGO;
    private GameObject lbNameGO;
    private GameObject lbScoreGO;

    /// <summary>
    /// While true, back and continue only play the locked sound. UnlockItems clears it, and a
    /// return from the leaderboard scene clears it at once.
    /// </summary>
    private bool _buttonLocked = true;

    // keyboard controls
    private bool openKeyBoard;
    private TouchScreenKeyboard keyboard;
    private string textInput = "NAME";
    private int maxTextLength = 12;

    /// <summary>
    /// Set when the submit popup is opened and cleared by OnSubmit. OnPopupDone and OnGamePadOpen
    /// read it.
    /// </summary>
    private bool isLeaderboardPopupVisible;

    // nav boundary
    eMovePopupState movePopupState;

    /// <summary>
    /// Position in the UnlockItems sequence. Each branch increments it before showing a popup, so
    /// the popup callback's next call to UnlockItems moves on to the following step.
    /// </summary>
    private int unlockStep;
	/// <summary>
	/// Remembers that the leaderboard was asked for while signed out, so playerAuthenticated can
	/// show it once login completes.
	/// </summary>
	private bool showNativeDialogAfterLogin;
    private KeyboardController m_tempKeyboard;
    /// <summary>
    /// ShowAd is the only reader and writer of this flag.
    /// </summary>
    private static bool shouldShowVideoAd = true;


    // -----------------------
    // Monobehaviour Functions
    // -----------------------
    public override void Awake()
    {
        // The base setup runs first, before screenRoot is assigned and searched below.
        base.Awake();

        // The prefab name depends on the screen resolution. Only x is scaled, by DELTA_RATIO plus
        // LOCAL_SCALE_FIX, and y and z stay at 1.
        screenRoot = Instantiate(Resources.Load(CONST.PREFAB_BASE_PATH + "RACE_RESULTS_" + CONST.GetResolutionText())) as GameObject;
        screenRoot.transform.localScale = new Vector3(CONST.DELTA_RATIO + LOCAL_SCALE_FIX, 1, 1);

        // The popup is a separate root object rather than a child of screenRoot. Start hides it,
        // and it is reshown when a name is entered.
        leaderBoardPopUp = Instantiate(Resources.Load(CONST.PREFAB_BASE_PATH + "SUBMITSCORE_POPUP_" + CONST.GetResolutionText())) as GameObject;
        leaderBoardPopUp.transform.localScale = new Vector3(CONST.DELTA_RATIO + LOCAL_SCALE_FIX, 1, 1);

        #region submit pop up
        GameObject ui_buttons_submit = GameUtil.FindChildByName(leaderBoardPopUp, "UI_BUTTONS");

        // Edit button
        editBtnGO = GameUtil.FindChildByName(ui_buttons_submit, "BUTTON_EDIT");
        btnEdit = editBtnGO.GetComponent<UIButton>();
        // Buttons call back by method name string. Renaming OnEdit, OnSubmit or the arrow handlers
        // gives no compile error but breaks the wiring.
        btnEdit.scriptWithMethodToInvoke = this;
        btnEdit.methodToInvoke = "OnEdit";

        // Submit button
        submitBtnGO = GameUtil.FindChildByName(ui_buttons_submit, "BUTTON_SUBMIT");
        btnSubmit = submitBtnGO.GetComponent<UIButton>();
        btnSubmit.scriptWithMethodToInvoke = this;
        btnSubmit.methodToInvoke = "OnSubmit";

        // leaderboard name
        lbNameGO = GameUtil.FindChildByName(leaderBoardPopUp, "LEADERBOARD_NAME");
        leaderBoardName = lbNameGO.GetComponent<SpriteText>();
        // The name stays blank until the keyboard in FixedUpdate returns a name.
        leaderBoardName.Text = string.Empty;

        // leaderboard score
        lbScoreGO = GameUtil.FindChildByName(leaderBoardPopUp, "LEADERBOARD_SCORE");
        leaderBoardScore = lbScoreGO.GetComponent<SpriteText>();
        #endregion submit pop up

        GameObject o = null;
        // These are the main screen buttons. Their GameObjects are kept in locals for the
        // navigation links built further down.
        GameObject ui_buttons = GameUtil.FindChildByName(screenRoot, "UI_BUTTONS");

        // back button
        o = GameUtil.FindChildByName(ui_buttons, "BUTTON_LEFTARROW");
        btnList[0] = o.GetComponent<UIButton>();
        btnList[0].scriptWithMethodToInvoke = this;
        btnList[0].methodToInvoke = "OnBackButtonTouch";
        GameObject btnLeft = o;

        // Continue Button
        o = GameUtil.FindChildByName(ui_buttons, "BUTTON_RIGHTARROW");
        btnList[1] = o.GetComponent<UIButton>();
        btnList[1].scriptWithMethodToInvoke = this;
        btnList[1].methodToInvoke = "OnContinueButtonTouch";
        GameObject btnRight = o;

        //Show Leaderboard Button
        o = GameUtil.FindChildByName(ui_buttons, "BUTTON_HIGHSCORES");
        btnList[2] = o.GetComponent<UIButton>();
        btnList[2].scriptWithMethodToInvoke = this;
        btnList[2].methodToInvoke = "OnLeaderBoardButtonTouch";
        GameObject btnMid = o;

        GameObject panel = GameUtil.FindChildByName(screenRoot, "UI_SCORE_PANEL");
        panelBG = panel.GetComponent<UIStateToggleBtn>();
        // Panel and titles are toggles used only for their image states, so their input is
        // disabled.
        panelBG.controlIsEnabled = false;

        o = GameUtil.FindChildByName(screenRoot, "UI_TITLE_RESULTS");
        uiTitle = o.GetComponent<UIStateToggleBtn>();
        uiTitle.controlIsEnabled = false;

        o = GameUtil.FindChildByName(panel, "PANEL_TITLE");
        panelTitle = o.GetComponent<UIStateToggleBtn>();
        panelTitle.controlIsEnabled = false;

        driftModeTexts = GameUtil.FindChildByName(panel, "TEXT_DRIFT_RESULT");
        practiceModeTexts = GameUtil.FindChildByName(panel, "TEXT_PRACTICE_RESULT");

        // The race scene hands its stats over through PlayerPrefs. A missing key falls back to the
        // default given here.
        _trackName = PlayerPrefs.GetString(CONST.KEY_TRACK_NAME, CONST.DEFAULT_TRACK);
        _driftType = PlayerPrefs.GetString(CONST.KEY_DRIFT_TYPE, CONST.DEFAULT_DRIFT_TYPE);
        _diffLevel = PlayerPrefs.GetInt(CONST.KEY_DIFFICULTY_LEVEL, 0);
        _raceScore = PlayerPrefs.GetFloat(CONST.KEY_RACE_SCORE, 0);
        _raceTimeLeft = PlayerPrefs.GetFloat(CONST.KEY_RACE_TIME_LEFT, 0);
        _raceBestCombo = PlayerPrefs.GetFloat(CONST.KEY_RACE_BEST_COMBO, 0);
        // Top speed is stored as an int and widened into the float field.
        _raceTopSpeed = PlayerPrefs.GetInt(CONST.KEY_RACE_TOP_SPEED, 0);
        _raceStartTime = PlayerPrefs.GetFloat(CONST.KEY_RACE_START_TIME, 0);
        _raceEndTime = PlayerPrefs.GetFloat(CONST.KEY_RACE_END_TIME, 0);
        // The key suffix is the difficulty number. For level 2 the key is KEY_CURRENT_TOTAL's
        // value followed by "2", and the stored float is truncated to a long.
        _careerTotal = (long) PlayerPrefs.GetFloat(CONST.KEY_CAREER_TOTAL + _diffLevel.ToString(), 0);


        // Only the text objects for the current mode are looked up, and the other group is
        // deactivated. The unused mode's fields stay null, and every later use is behind the same
        // _driftType test or behind a flag set only in drift mode.
        if (_driftType == CONST.DRIFT_TYPE1)
        {
            _bronzeCupText = GameUtil.FindChildByName(driftModeTexts, "bronze_cup_text").GetComponent<SpriteText>();
            _currentTotalText = GameUtil.FindChildByName(driftModeTexts, "current_total_text").GetComponent<SpriteText>();
            _goldenCupText = GameUtil.FindChildByName(driftModeTexts, "golden_cup_text").GetComponent<SpriteText>();
            _raceTotalText = GameUtil.FindChildByName(driftModeTexts, "race_total_text").GetComponent<SpriteText>();
            _scoreText = GameUtil.FindChildByName(driftModeTexts, "score_text").GetComponent<SpriteText>();
            _silverCupText = GameUtil.FindChildByName(driftModeTexts, "silver_cup_text").GetComponent<SpriteText>();
            _timeLeftText = GameUtil.FindChildByName(driftModeTexts, "time_left_text").GetComponent<SpriteText>();

            practiceModeTexts.SetActive(false);
        }
        else
        {
            _comboText = GameUtil.FindChildByName(practiceModeTexts, "combo_text").GetComponent<SpriteText>();
            _timeText = GameUtil.FindChildByName(practiceModeTexts, "time_text").GetComponent<SpriteText>();
            _topSpeedText = GameUtil.FindChildByName(practiceModeTexts, "top_speed_text").GetComponent<SpriteText>();

            driftModeTexts.SetActive(false);
        }

        _unlockManager = UnlockManager.GetInstance();

        // Add Navigation Componnets
        // Continue Button
        AddNavButton(btnRight, new GameObject[] { btnLeft }, null, new GameObject[] { btnMid }, null,
            "OnContinueButtonTouch", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Back Button
        AddNavButton(btnLeft, null, new GameObject[] { btnRight }, null, null,
            "OnBackButtonTouch", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // Show Leaderboard Button
        AddNavButton(btnMid, null, null, null, new GameObject[] { btnRight },
            "OnLeaderBoardButtonTouch", NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(editBtnGO, null, new GameObject[] { submitBtnGO }, null, null, "OnEdit", 
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        AddNavButton(submitBtnGO, new GameObject[] { editBtnGO }, null, null, null, "OnSubmit", 
            NavigationAction.HighLightItem, NavigationAction.HighLightItem);

        // With a controller already active, focus is placed on a button right away.
        if (RRInput.AnyActiveController())
            FindNextNav();
    }

    

    public override void Start()
    {
        base.Start();

        // The popup starts hidden. The true argument goes to every Hide receiver in its hierarchy,
        // and DontRequireReceiver avoids an error where there is none.
        leaderBoardPopUp.BroadcastMessage("Hide", true, SendMessageOptions.DontRequireReceiver);

        UIMusicController.GetInstance().PlayUIMusic(false);

        // State names are built from data. The panel and title prefabs need states named "panel_"
        // and "uiTitle_" followed by each drift type value, and panelTitle needs one state per
        // track name.
        string s = "panel_" + _driftType;
        panelBG.SetToggleState(s);
        s = "uiTitle_" + _driftType;
        uiTitle.SetToggleState(s);
        panelTitle.SetToggleState(_trackName);

        // Arriving from the leaderboard scene means this race was already saved and reported, so
        // several steps below are skipped.
        string prevScene = PlayerPrefs.GetString(CONST.KEY_PREV_SCENE, CONST.MAIN_MENU);

        if (_driftType == CONST.DRIFT_TYPE1)
        {
            _scoreText.Text = _raceScore.ToString();
            _timeLeftText.Text = GameUtil.getFormattedTime(_raceTimeLeft, false);

            _goldenCupText.Text = CONST.GOLDEN_CUP_PTS.ToString() + " pts";
            _silverCupText.Text = CONST.SILVER_CUP_PTS.ToString() + " pts";
            _bronzeCupText.Text = CONST.BRONZE_CUP_PTS.ToString() + " pts";

            // The cast binds to _raceTimeLeft only, so whole seconds count 100 points each. A
            // score of 5000 with 12.7 s left gives 12 × 100 = 1200, for a total of 6200.
            _raceTotal = _raceScore + (int) _raceTimeLeft * 100;
            long _currentTotal = (long) (_careerTotal + _raceTotal);

            if (prevScene != CONST.LEADER_BOARD)
            {
                // With time left, the totals stay blank and Update counts the time down before
                // showing them and starting the unlock sequence.
                if (_raceTimeLeft > 0)
                {
                    _doTimerSimulation = true;
                    _raceTotalText.Text = string.Empty;
                    _currentTotalText.Text = string.Empty;

                    // This object is destroyed in Update when the countdown finishes.
                    _rollingSound = Instantiate(Resources.Load("Prefabs/UI/RollingSoundPref")) as GameObject;
                }
                else
                {
                    _raceTotalText.Text = _raceTotal.ToString();
                    _currentTotalText.Text = _currentTotal.ToString();

                    // Without a countdown, the unlock sequence starts after a 2 second delay.
                    Invoke("UnlockItems", 2.0f);
                }
            }
            else
            {
                // Coming back from the leaderboard unlocks the buttons at once and runs no unlock
                // popups.
                _buttonLocked = false;
                _raceTotalText.Text = _raceTotal.ToString();
                // The career total saved on arrival from the race already holds this race.
                _currentTotalText.Text = _careerTotal.ToString();
            }
        }
        else
        {
            // The time shown is half the stored span. A start of 10 and an end of 130 give (130 -
            // 10) / 2 = 60.
            float raceTimer = (_raceEndTime - _raceStartTime) / 2.0f;

            _comboText.Text = _raceBestCombo.ToString() + " PTS";
            _timeText.Text = GameUtil.getFormattedTime(raceTimer, false);
            _topSpeedText.Text = _raceTopSpeed.ToString() + " MPH";
            if (prevScene != CONST.LEADER_BOARD)
            {
                // Practice mode waits 4 seconds before starting the unlock sequence.
                Invoke("UnlockItems", 4.0f);
            }
            else
            {
                _buttonLocked = false;
            }
        }

        // The submit flag is reset on every visit, so it is 1 only between OnSubmit and the next
        // Start.
        PlayerPrefs.SetInt(CONST.KEY_SUBMIT_SCORE, 0);
        PlayerPrefs.SetFloat(CONST.KEY_RACE_TIME_LEFT, 0); // make sure that race time left is 0 to avoid problems in another level

        // Skipped on a return from the leaderboard, so the same race is not added to the career
        // total twice.
        if (prevScene != CONST.LEADER_BOARD)
        {
            PlayerPrefs.SetFloat(CONST.KEY_RACE_SCORE, _raceTotal);         // Save race score for congrats page
            PlayerPrefs.SetFloat(CONST.KEY_CAREER_TOTAL + _diffLevel.ToString(), _careerTotal + _raceTotal); // save do it before showing the congrats page
        }

        // Runs on every visit, including returns from the leaderboard.
        ShowAd();

        // Turn off top title text box if mediation is being used
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            screenRoot.transform.FindChild("UI_TITLE_RESULTS").gameObject.SetActive(false);
        }

        // submit score to leaderboard and achievements
        if (prevScene != CONST.LEADER_BOARD && RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
        {
            // These values are read back after the writes above, so bestScore is this race's total
            // and careerTotal already includes it.
            int trackIndex = PlayerPrefs.GetInt(CONST.KEY_TRACK_INDEX, 0);
            int diffLevel = PlayerPrefs.GetInt(CONST.KEY_DIFFICULTY_LEVEL, 0);
			long bestCombo = (long) PlayerPrefs.GetFloat(CONST.KEY_RACE_BEST_COMBO, 0);
			long bestScore = (long) PlayerPrefs.GetFloat(CONST.KEY_RACE_SCORE, 0);
			long careerTotal = (long) PlayerPrefs.GetFloat(CONST.KEY_CAREER_TOTAL + diffLevel.ToString(), 0);

			// Report leaderboard score
			if (_driftType == CONST.DRIFT_TYPE1)
			{
				RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(careerTotal, CONST.leaderboardIDCareerTotal);
				RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(bestScore, CONST.GetLeaderboardIDByTrackIndex(trackIndex));
			}
			RRPlugins.GetInstance().GameNetwork.ReportLeaderboardScore(bestCombo, CONST.leaderboardIDBestCombo);

			// Report achievement
			int raceCount = PlayerPrefs.GetInt(CONST.KEY_RACE_FINISH_COUNT, 0);
			if (raceCount >= 5)
			{
				RRPlugins.GetInstance().GameNetwork.ReportAchievements(CONST.achievementID5Races);
			}

			if (raceCount >= 10)
			{
				RRPlugins.GetInstance().GameNetwork.ReportAchievements(CONST.achievementID10Races);
			}

			if (raceCount >= 25)
			{
				RRPlugins.GetInstance().GameNetwork.ReportAchievements(CONST.achievementID25Races);
			}

			if (raceCount >= 50)
			{
				RRPlugins.GetInstance().GameNetwork.ReportAchievements(CONST.achievementID50Races);
			}

			if (raceCount >= 100)
			{
				RRPlugins.GetInstance().GameNetwork.ReportAchievements(CONST.achievementID100Races);
			}

		}
	}

    /// <summary>
    /// The flag is static, so it survives scene reloads and alternates between results screens. One
    /// visit may show a video ad in the lite build, and the next shows only a full-screen ad. The
    /// full version shows no ads.
    /// </summary>
    private void ShowAd()
    {
        if(shouldShowVideoAd)
        {
            shouldShowVideoAd = false;

            if(!CONST.IS_FULL_VERSION)
            {
                // A video plays only when mediation is implemented and a video is loaded.
                // Otherwise the full-screen ad path runs, so the flag is used up even when no
                // video plays.
                if(RRPlugins.GetInstance().MediationController.IsImplemented() && RRPlugins.GetInstance().MediationController.IsVideoAdLoaded())
                {
                    OnShowVideoAd();
                }
                else
                {
                    OnDontShowVideoAd();
                }
            }
        }
        else
        {
            shouldShowVideoAd = true;
            if(!CONST.IS_FULL_VERSION)
            {
                OnDontShowVideoAd();
            }
        }
    }

    private void OnShowVideoAd()
    {
        // Music paused here is resumed by the reward, failure and cancel handlers below. The
        // banner is closed before the video plays.
        if (RRMediation.RRMediationController.IsVaild())
        {
            UIMusicController.GetInstance().PauseMusic(false);
            RRPlugins.GetInstance().MediationController.CloseBannerAd();
            RRMediation.RRMediationController.INSTANCE.ShowVideoAd();
        }
    }

    private void OnDontShowVideoAd()
    {
        if (RRMediation.RRMediationController.IsVaild())
        {
            RRPlugins.GetInstance().MediationController.CloseBannerAd();
            // If the full-screen ad does not show, the medium full-screen ad is tried instead.
            bool showFullScreen = RRMediation.RRMediationController.INSTANCE.ShowFullScreenAd();
            if (!showFullScreen)
            {
                RRMediation.RRMediationController.INSTANCE.ShowFullScreenMediumAd();
            }
        }
    }

    private void OnTextChange(string text)
    {
        textInput = text;
    }

    public void FixedUpdate()
    {
        // Each request opens the keyboard once, prefilled with the saved name or "Enter Name".
        if (openKeyBoard)
        {
            openKeyBoard = false;
            textInput = PlayerPrefs.GetString(CONST.KEY_PLAYER_NAME, "Enter Name");
            keyboard = TouchScreenKeyboard.Open(textInput, TouchScreenKeyboardType.ASCIICapable);
        }
        if (keyboard != null)
        {
            // The keyboard is polled on every fixed step until it reports done.
            if (keyboard.done)
            {
                textInput = keyboard.text;
                print("Keyboard Text: " + textInput);

                // Broadcasts Hide with false to the popup, as OnPopUpLeaderBoard does when it
                // opens the popup.
                leaderBoardPopUp.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

                string joinedName = string.Empty;
                // Splitting on runs of non-word characters and joining the parts removes spaces
                // and punctuation, so "Ace Racer-7" becomes "AceRacer7".
                string[] nameParts = Regex.Split(textInput, @"\W+");
                foreach (string str in nameParts)
                {
                    print(str);
                    if (str.Length > 0)
                    {
                        joinedName += str;
                    }
                }
                if (joinedName.Length > 0)
                {
                    textInput = joinedName;
                }
                else
                {
                    textInput = "Player";
                }
                // The default prompt "Enter Name" joins to "EnterName" and is replaced, as an
                // empty result is.
                if (joinedName == "EnterName")
                {
                    textInput = "Player";
                }
                // Names are cut to 14 characters.
                if (textInput.Length > 14)
                {
                    textInput = textInput.Substring(0, 14);
                }

                leaderBoardName.Text = textInput;
                // The popup shows the race total in drift mode and the best combo in practice
                // mode.
                if (_driftType == CONST.DRIFT_TYPE1)
                {
                    leaderBoardScore.Text = _raceTotal.ToString();
                }
                else
                {
                    leaderBoardScore.Text = _raceBestCombo.ToString();
                }

                // The saved name prefills the keyboard on the next open. Setting keyboard to null
                // stops the polling.
                PlayerPrefs.SetString(CONST.KEY_PLAYER_NAME, textInput);
                keyboard = null;
            }
        }
    }

    /// <summary>
    /// Moves the buttons.
    /// </summary>
    /// <param name="aMovePopupState">A move popup state.</param>
    private void MoveButtons(eMovePopupState aMovePopupState)
    {
        // Acts only when the state changes. MoveDown puts the popup at y 0, any other state at y
        // 2.5, and x and z are kept.
        if (leaderBoardPopUp != null && movePopupState != aMovePopupState)
        {
            movePopupState = aMovePopupState;
            if (movePopupState == eMovePopupState.MoveDown)
            {
                leaderBoardPopUp.transform.position = new Vector3(leaderBoardPopUp.transform.position.x, 0, leaderBoardPopUp.transform.position.z);
            }
            else
            {
                leaderBoardPopUp.transform.position = new Vector3(leaderBoardPopUp.transform.position.x, 2.5f, leaderBoardPopUp.transform.position.z);
            }
        }
    }

    public override void Update()
    {
        if (_doTimerSimulation)
        {
            // Time drains ten times faster than real time, so 30 s left counts down in about 3 s.
            _raceTimeLeft -= Time.deltaTime * 10;   //10 times faster

            if (_raceTimeLeft >= 0)
            {
                _timeLeftText.Text = GameUtil.getFormattedTime(_raceTimeLeft, false);
            }
            else
            {
                // The first frame below zero writes the totals, clears the flag so this branch
                // runs once, and starts the unlock sequence after 2 seconds.
                long _currentTotal = (long) (_careerTotal + _raceTotal);
                _raceTotalText.Text = _raceTotal.ToString();
                _currentTotalText.Text = _currentTotal.ToString();
                _doTimerSimulation = false;
                Invoke("UnlockItems", 2.0f);

                Destroy(_rollingSound);
            }
        }
    }

    private void UnlockItems()
    {
        // Buttons unlock first, so they stay usable even when the "wifi" preference ends the
        // sequence below.
        _buttonLocked = false;

		if (PlayerPrefs.GetInt("wifi", 0) == 1)
		{
			return;
		}

        // Gold path. Step 0 shows the position popup, step 1 awards a car, step 2 awards the bonus
        // car or a track, and step 3 ends at the leaderboard or congrats routing. A step with
        // nothing to show calls UnlockItems again directly.
        if (_raceTotal >= CONST.GOLDEN_CUP_PTS)
        {
            if (unlockStep == 0)
            {
                unlockStep++;
                PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.FirstPlace, gameObject, "OnPopUpDone", PopUpTitleId.PopUp_Title_Position);
            }
            else if (unlockStep == 1)
            {
                unlockStep++;
                // This check runs before UnlockCar. On track 2, car 3 is therefore still locked at
                // this point, which IsLiteGameOver requires.
                if (IsLiteGameOver() && _trackName == CONST.TRACK2)
                {
                    PlayerPrefs.SetInt(CONST.KEY_SHOW_CONGRATS + _diffLevel, 1);
                }

                UnlockCar();
            }
            else if (unlockStep == 2)
            {
                unlockStep++;
                if (CanUnlockBonusCar())
                {
                    PlayerPrefs.SetInt(CONST.KEY_SHOW_CONGRATS + _diffLevel, 1);
                    _unlockManager.UnlockItem(UnlockKey.Unlock_Car7, _diffLevel);
                    PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.UnlockedBonusCar, gameObject, "OnPopUpDoneForGameEnd", PopUpTitleId.PopUp_Title_Unlocked);
                }
                else
                {
                    UnlockTrack();
                }
            }
            else if (unlockStep == 3)
            {
                unlockStep++;
                OnPopUpLeaderBoard(PopUpResponse.PopUp_No);
            }
        }
        else if (_raceTotal >= CONST.SILVER_CUP_PTS || _raceTotal >= CONST.BRONZE_CUP_PTS)
        {
            if (unlockStep == 0)
            {
                unlockStep++;
                if (_raceTotal < CONST.SILVER_CUP_PTS)
                {
                    PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.ThirdPlace, gameObject, "OnPopUpDone", PopUpTitleId.PopUp_Title_Position);
                }
                else
                {
                    PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.SecondPlace, gameObject, "OnPopUpDone", PopUpTitleId.PopUp_Title_Position);
                }
            }
            else if (unlockStep == 1)
            {
                unlockStep++;
                // Lite build on track 2: unlockStep goes from 1 to 3. UnlockTrack shows no popup
                // here and calls UnlockItems, which matches no step and returns, and
                // OnPopUpLeaderBoard then ends the sequence.
                if (_trackName == CONST.TRACK2 && !CONST.IS_FULL_VERSION)
                {
                    unlockStep++;
                    UnlockTrack();
                    OnPopUpLeaderBoard(PopUpResponse.PopUp_No);
                }
                else
                {
                    UnlockTrack();
                }
            }
            else if (unlockStep == 2)
            {
                unlockStep++;
                OnPopUpLeaderBoard(PopUpResponse.PopUp_No);
            }
        }
        else
        {
            // No cup. A finish type of 0 means time over, and it offers a retry only in drift
            // mode. Any other finish type offers a retry after a position fail.
            int finishType = PlayerPrefs.GetInt(CONST.KEY_RACE_FINISH_TYPE, 0);

            if (finishType == 0)  // time over
            {
                if (_driftType == CONST.DRIFT_TYPE1)
                {
                    PopUpManager.GetInstance().ShowYesNoPopUp(PopUpBodyText.RaceNotFinished, gameObject, "OnPopUpTryAgain", PopUpTitleId.PopUp_Title_Position);
                }
            }
            else
            {
                PopUpManager.GetInstance().ShowYesNoPopUp(PopUpBodyText.PositionFail, gameObject, "OnPopUpTryAgain", PopUpTitleId.PopUp_Title_Position);
            }
        }
    }

    private bool CanUnlockBonusCar()
    {
        // These flags are written by UnlockCar. The key is the track name, then the difficulty,
        // then "_1". The bonus car needs all five tracks done with car 7 still locked.
        bool t1Done = PlayerPrefs.GetInt(CONST.TRACK1 + _diffLevel + "_1", 0) == 1;
        bool t2Done = PlayerPrefs.GetInt(CONST.TRACK2 + _diffLevel + "_1", 0) == 1;
        bool t3Done = PlayerPrefs.GetInt(CONST.TRACK3 + _diffLevel + "_1", 0) == 1;
        bool t4Done = PlayerPrefs.GetInt(CONST.TRACK4 + _diffLevel + "_1", 0) == 1;
        bool t5Done = PlayerPrefs.GetInt(CONST.TRACK5 + _diffLevel + "_1", 0) == 1;
        bool isCar7Locked = _unlockManager.IsLocked(UnlockKey.Unlock_Car7, _diffLevel);

        return t1Done && t2Done && t3Done && t4Done && t5Done && isCar7Locked;
    }

    private bool IsLiteGameOver()
    {
        // True only in the lite build, with track 1 done, car 2 unlocked and car 3 still locked.
        bool canUnlockLiteVersionAchievement = PlayerPrefs.GetInt(CONST.TRACK1 + _diffLevel + "_1", 0) == 1 &&
                                                !_unlockManager.IsLocked(UnlockKey.Unlock_Car2, _diffLevel) &&   // unlocked means shiney
                                                _unlockManager.IsLocked(UnlockKey.Unlock_Car3, _diffLevel) &&    // locked means pink lock
                                                !CONST.IS_FULL_VERSION;

        if (canUnlockLiteVersionAchievement)
        {
            Debug.Log("-----> LITE GAME OVER IS TRUE");
            return true;
        }

        Debug.Log("-----> LITE GAME OVER IS FALSE");
        return false;
    }

    private void UnlockCar()
    {
        bool doUnlockCar = false;

        // unlock the car, only the first time
        if (_trackName == CONST.TRACK1 && _unlockManager.IsLocked(UnlockKey.Unlock_Car2, _diffLevel))
        {
            doUnlockCar = true;
            _unlockManager.UnlockItem(UnlockKey.Unlock_Car2, _diffLevel);
            PlayerPrefs.SetInt(CONST.TRACK1 + _diffLevel + "_1", 1);
        }

        if (_trackName == CONST.TRACK2 && _unlockManager.IsLocked(UnlockKey.Unlock_Car3, _diffLevel))
        {
            doUnlockCar = true;
            _unlockManager.UnlockItem(UnlockKey.Unlock_Car3, _diffLevel);
            PlayerPrefs.SetInt(CONST.TRACK2 + _diffLevel + "_1", 1);
        }

        if (CONST.IS_FULL_VERSION && _trackName == CONST.TRACK3 && _unlockManager.IsLocked(UnlockKey.Unlock_Car4, _diffLevel))
        {
            doUnlockCar = true;
            _unlockManager.UnlockItem(UnlockKey.Unlock_Car4, _diffLevel);
            PlayerPrefs.SetInt(CONST.TRACK3 + _diffLevel + "_1", 1);
        }

        if (CONST.IS_FULL_VERSION && _trackName == CONST.TRACK4 && _unlockManager.IsLocked(UnlockKey.Unlock_Car5, _diffLevel))
        {
            doUnlockCar = true;
            _unlockManager.UnlockItem(UnlockKey.Unlock_Car5, _diffLevel);
            PlayerPrefs.SetInt(CONST.TRACK4 + _diffLevel + "_1", 1);
        }

        if (CONST.IS_FULL_VERSION && _trackName == CONST.TRACK5 && _unlockManager.IsLocked(UnlockKey.Unlock_Car6, _diffLevel))
        {
            doUnlockCar = true;
            _unlockManager.UnlockItem(UnlockKey.Unlock_Car6, _diffLevel);
            PlayerPrefs.SetInt(CONST.TRACK5 + _diffLevel + "_1", 1);
        }

        if (doUnlockCar)
        {
            PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.UnlockedCar, gameObject, "OnPopUpDone", PopUpTitleId.PopUp_Title_Unlocked);
        }
        else
        {
            // With no new car, the sequence moves straight to the next step, because unlockStep
            // was already advanced.
            UnlockItems();
        }
    }

    private void UnlockTrack()
    {
        bool doUnlockTrack = false;
        // Each track unlocks the next one. KEY_UNLOCKED_TRACK records which track to show, as the
        // existing comments note.
        if (_trackName == CONST.TRACK1 && _unlockManager.IsLocked(UnlockKey.Unlock_Track2, _diffLevel))
        {
            doUnlockTrack = true;
            PlayerPrefs.SetInt(CONST.KEY_UNLOCKED_TRACK, 1);         // no need to call Unlock track because we are loading in here
            _unlockManager.UnlockItem(UnlockKey.Unlock_Track2, _diffLevel);
        }
        if (_trackName == CONST.TRACK2 && _unlockManager.IsLocked(UnlockKey.Unlock_Track3, _diffLevel))
        {
            // In the lite build, track 3 is still unlocked but with no popup and no
            // KEY_UNLOCKED_TRACK entry.
            if (CONST.IS_FULL_VERSION)
            {
                doUnlockTrack = true;
                PlayerPrefs.SetInt(CONST.KEY_UNLOCKED_TRACK, 2);     // no need to call Unlock track because we are loading in here
            }
            _unlockManager.UnlockItem(UnlockKey.Unlock_Track3, _diffLevel);  
        }
        if (CONST.IS_FULL_VERSION && _trackName == CONST.TRACK3 && _unlockManager.IsLocked(UnlockKey.Unlock_Track4, _diffLevel))
        {
            doUnlockTrack = true;
            PlayerPrefs.SetInt(CONST.KEY_UNLOCKED_TRACK, 3);     // no need to call Unlock track because we are loading in here
            _unlockManager.UnlockItem(UnlockKey.Unlock_Track4, _diffLevel);
        }
        if (CONST.IS_FULL_VERSION && _trackName == CONST.TRACK4 && _unlockManager.IsLocked(UnlockKey.Unlock_Track5, _diffLevel))
        {
            doUnlockTrack = true;
            PlayerPrefs.SetInt(CONST.KEY_UNLOCKED_TRACK, 4);     // no need to call Unlock track because we are loading in here
            _unlockManager.UnlockItem(UnlockKey.Unlock_Track5, _diffLevel);
        }

        if (doUnlockTrack)
        {
            PopUpManager.GetInstance().ShowInfoPopUp(PopUpBodyText.UnlockedTrack, gameObject, "OnPopUpDone", PopUpTitleId.PopUp_Title_Unlocked);
        }
        else
        {
            UnlockItems();
        }
    }

    // -----------------------
    // call backs
    // -----------------------

    private void OnBackButtonTouch()
    {
        // Back and continue do nothing but sound until UnlockItems has run or the screen was
        // entered from the leaderboard.
        if (_buttonLocked == true)
        {
            PlaySoundById(UISound.LOCKED_SOUND);
        }
        else
        {
            PlaySoundById(UISound.SELECT_SOUND);
            StartCoroutine(LoadLevelByName(CONST.MAIN_MENU));
        }
    }

    private void OnContinueButtonTouch()
    {
        if (_buttonLocked == true)
        {
            PlaySoundById(UISound.LOCKED_SOUND);
        }
        else
        {
            PlaySoundById(UISound.SELECT_SOUND);
            StartCoroutine(LoadLevelByName(CONST.TRACK_SELECTION));
        }
    }

    private void OnLeaderBoardButtonTouch()
    {
        // When signed in, shows the leaderboard for the current track index.
        if (RRPlugins.GetInstance().GameNetwork.IsAuthenticated())
        {
            int trackIndex = PlayerPrefs.GetInt(CONST.KEY_TRACK_INDEX, 0);
            RRPlugins.GetInstance().GameNetwork.ShowLeaderboard(CONST.GetTrackIDByIndex(trackIndex));
        }
        else
        {
            // Signed out: the flag makes playerAuthenticated open the leaderboard after a login.
            // On iPhone only an alert is shown; other platforms start the login.
            showNativeDialogAfterLogin = true;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                RRPlugins.GetInstance().Alert.showAlertWithTitleMessageAndButton("Enable Game Center", "Please sign in to Game Center from your device home menu", "OK");
            }
            else
            {
                RRPlugins.GetInstance().GameNetwork.Login();
            }
        }
    }

	void playerAuthenticated()
	{
		// Bound to OnLoggedInEvent in OnEnableImpl. The flag makes this act only after a request
		// from this screen, and only once.
		if(RRPlugins.GetInstance().GameNetwork.IsAuthenticated() && showNativeDialogAfterLogin == true)
		{
			showNativeDialogAfterLogin = false;
			int trackIndex = PlayerPrefs.GetInt(CONST.KEY_TRACK_INDEX, 0);
			RRPlugins.GetInstance().GameNetwork.ShowLeaderboard(CONST.GetTrackIDByIndex(trackIndex));
		}
	}

    /// <summary>
    /// The position, unlock and bonus car popups all lead back here, driving UnlockItems to its
    /// next step.
    /// </summary>
    private void OnPopUpDone(PopUpResponse pType)
    {
        print(pType.ToString());
        UnlockItems();
    }

    private void OnPopUpDoneForGameEnd(PopUpResponse pType)
    {
        print(pType.ToString());
        UnlockItems();
    }

    private void OnPopUpTryAgain(PopUpResponse pType)
    {
        print(pType.ToString());
        if (pType == PopUpResponse.PopUp_Yes)
        {
            // Retrying stops the UI music, sets the "_stop_music" preference and reloads the track
            // named in KEY_LOADED_TRACK.
            PlayerPrefs.SetInt("_stop_music", 1);
            UIMusicController.GetInstance().StopAudio(false);

            string trackName = PlayerPrefs.GetString(CONST.KEY_LOADED_TRACK);
            StartCoroutine(LoadLevelByName(trackName));      // restart game
        }
        else
        {
            // Declining ends the sequence through OnPopUpLeaderBoard, but only when the finish
            // type is not 0.
            int finishType = PlayerPrefs.GetInt(CONST.KEY_RACE_FINISH_TYPE, 0);
            if (finishType != 0)
            {
                OnPopUpLeaderBoard(PopUpResponse.PopUp_No);
            }
        }
    }

    private void OnPopUpLeaderBoard(PopUpResponse pType)
    {
        print(pType.ToString());
        if (pType == PopUpResponse.PopUp_Yes)
        {
            // Yes shows the submit popup and asks FixedUpdate to open the keyboard.
            isLeaderboardPopupVisible = true;
            leaderBoardPopUp.BroadcastMessage("Hide", false, SendMessageOptions.DontRequireReceiver);

            openKeyBoard = true;
        }
        else
        {
            // No loads the congrats scene when a step above set its flag for this difficulty.
            // Otherwise the screen stays.
            if (PlayerPrefs.GetInt(CONST.KEY_SHOW_CONGRATS + _diffLevel, 0) == 1)
            {
                StartCoroutine(LoadLevelByName(CONST.CONGRATS_PAGE));
            }
        }

        // With a controller, focus moves to submit if it is visible; otherwise it goes to the next
        // available button.
        if (RRInput.AnyActiveController())
        {
            // try to push the nav to submit btn
            if (!btnSubmit.IsHidden())
            {
                PushNavBy(submitBtnGO);
            }
            else
            {
                FindNextNav();
            }
        }
    }

    private void OnEdit()
    {
        PlaySoundById(UISound.SELECT_SOUND);

        // Reopens the keyboard on the next FixedUpdate, prefilled with the saved name.
        isLeaderboardPopupVisible = true;
        openKeyBoard = true;

        if (RRInput.AnyActiveController())
        {
            // try to push the nav to submit btn
            if (!btnSubmit.IsHidden())
            {
                PushNavBy(submitBtnGO);
            }
            else
            {
                FindNextNav();
            }
        }
    }

    private void OnSubmit()
    {
        PlaySoundById(UISound.SELECT_SOUND);

        // The flag tells the leaderboard scene to submit. Start resets it when this screen loads
        // again.
        PlayerPrefs.SetInt(CONST.KEY_SUBMIT_SCORE, 1);
        isLeaderboardPopupVisible = false;

        StartCoroutine(LoadLevelByName(CONST.LEADER_BOARD));
    }

    /// <summary>
    /// Raises the game pad open event.
    /// </summary>
    protected override void OnGamePadOpen()
    {

        // Focus is placed only when there are nav buttons, this controller can take focus and the
        // current focus is not usable. Submit is preferred while the popup is visible.
        if (navButtonList.Count > 0 && CanBeActiveNav() && !CanUseCurrentNav)
        {
            if (isLeaderboardPopupVisible && !btnSubmit.IsHidden())
            {
                PushNavBy(submitBtnGO);
            }
            else
            {
                FindNextNav();
            }
        }
    }

    private void OnEnable()
    {
        // Pending PlayerPrefs writes are flushed to disk whenever the screen is enabled.
        PlayerPrefs.Save();

        if (RRInput.Instance)
        {
            RRInput.Instance.BindListenToActivity(OnActivity);
            RRInput.Instance.BindListenToTouch(OnTouch);
        }
        OnEnableImpl();
    }

    private void OnDisable()
    {
        // In the lite build, leaving the screen brings back the banner that the ad calls closed.
        if (!CONST.IS_FULL_VERSION)
        {
            if (RRPlugins.GetInstance().MediationController.IsImplemented())
            {
                RRPlugins.GetInstance().MediationController.ShowBannerAd();
            }
        }

        if (RRInput.Instance)
        {
            RRInput.Instance.UnbindListenToActivity(OnActivity);
            RRInput.Instance.UnbindListenToTouch(OnTouch);
        }
        OnDisableImpl();
    }

    private void OnEnableImpl()
    {
        if (RRInput.Instance)
        {
            RRInput.Instance.BindNavigateEvent(OnChangeNavigation);
            RRInput.Instance.BindOkEvent(OnItemSelect);
            RRInput.Instance.BindUpdateEvent(OnControllerUpdate);
            RRInput.Instance.BindCancelEvent(OnControllerBack);
            RRInput.Instance.BindDeviceBackEvent(OnControllerBack);
        }
        // Every subscription here must have its removal in OnDisableImpl. Otherwise handlers on a
        // destroyed screen keep getting static and singleton events.
        PopUpManager.onPopupOpen += OnPopupOpen;
        RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent += INSTANCE_videoAdRequestCancelledEvent;
        RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent += INSTANCE_videoAdRequestFailedEevent;
        RRMediation.RRMediationController.INSTANCE.fullscreenAdClosedEvent += INSTANCE_fullscreenAdClosedEvent;
        RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent += INSTANCE_rewardReceivedEvent;
		RRGameNetwork.OnLoggedInEvent += playerAuthenticated;
    }

    private void OnDisableImpl()
    {
        if (RRInput.Instance)
        {
            RRInput.Instance.UnbindNavigateEvent(OnChangeNavigation);
            RRInput.Instance.UnbindOkEvent(OnItemSelect);
            RRInput.Instance.UnbindUpdateEvent(OnControllerUpdate);
            RRInput.Instance.UnbindCancelEvent(OnControllerBack);
            RRInput.Instance.UnbindDeviceBackEvent(OnControllerBack);
        }
        PopUpManager.onPopupOpen -= OnPopupOpen;
        RRMediation.RRMediationController.INSTANCE.videoAdRequestCancelledEvent -= INSTANCE_videoAdRequestCancelledEvent;
        RRMediation.RRMediationController.INSTANCE.videoAdRequestFailedEevent -= INSTANCE_videoAdRequestFailedEevent;
        RRMediation.RRMediationController.INSTANCE.fullscreenAdClosedEvent -= INSTANCE_fullscreenAdClosedEvent;
        RRMediation.RRMediationController.INSTANCE.rewardReceivedEvent -= INSTANCE_rewardReceivedEvent;
		RRGameNetwork.OnLoggedInEvent -= playerAuthenticated;
    } 

    protected override void OnControllerBack(ref eInputEvent evt)
    {
        // The device back and cancel buttons follow the same lock rule as the on-screen back
        // button.
        OnBackButtonTouch();
    }

    void INSTANCE_rewardReceivedEvent(int reward)
    {
        // Video end, failure and cancel all resume the music paused in OnShowVideoAd, release
        // input and restore the banner. Full-screen close does the same except for the music.
        UIMusicController.GetInstance().PlayUIMusic(false);

        ClearVideoInputLock();
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugins.GetInstance().MediationController.ShowBannerAd();
        }
    }

    void INSTANCE_fullscreenAdClosedEvent()
    {
        ClearVideoInputLock();
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugins.GetInstance().MediationController.ShowBannerAd();
        }
    }

    void INSTANCE_videoAdRequestFailedEevent()
    {
        UIMusicController.GetInstance().PlayUIMusic(false);

        ClearVideoInputLock();
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugins.GetInstance().MediationController.ShowBannerAd();
        }
    }

    void INSTANCE_videoAdRequestCancelledEvent()
    {
        UIMusicController.GetInstance().PlayUIMusic(false);

        ClearVideoInputLock();
        if (RRPlugins.GetInstance().MediationController.IsImplemented())
        {
            RRPlugins.GetInstance().MediationController.ShowBannerAd();
        }
    }

    private void ClearVideoInputLock()
    {
        // Both unlock calls are made, so that the input manager's lock flag is also cleared.
        UIManager.instance.UnlockInput();
        UIManager.instance.ClearInputLock();  // make sure input manager's isLocked flag is cleared properly
    }

    protected override void OnPopupDone()
    {
        // While the submit popup is visible, the base popup-done handling is skipped and only a
        // log line is written.
        if (!isLeaderboardPopupVisible)
        {
            base.OnPopupDone();
        }
        else
        {
            Debug.Log("OnPopupDone ---->>>>>>");
        }
    }
}
