/*
 * Plays the race results screen under different stored race values and checks the shown texts,
 * saved PlayerPrefs, popups, scene loads and ads. Each Play.Run starts a fresh screen from
 * key=value settings followed by steps such as ad closed, run for seconds, press or login. Many
 * checks compare the order of log lines, because the score counts up first, then position and
 * unlock popups follow, and some buttons stay locked until then.
 */
using UnityEngine;
using Xunit;

public class RaceResultsTests
{
	private const string SCREEN = Program.RACE_RESULTS;

	[Fact]
	public void DriftResult_RollsTheTimerDownThenShowsAndSavesTheTotalsOnce()
	{
		// After 0.6 seconds the time left has rolled down from 12.7 to 00:06 while the rolling
		// sound plays, and the race total is still blank.
		string log = Play.Run(SCREEN, "race_score=5000.0", "race_time_left=12.7", "career_total0=1000.0", "run", "0.6");
		Assert.Equal("5000", Play.Text("score_text"));
		Assert.Equal("10000 pts", Play.Text("golden_cup_text"));
		Assert.Equal("00:06", Play.Text("time_left_text"));
		Assert.Equal("", Play.Text("race_total_text"));
		Assert.Contains("AudioSource: play RollingSoundPref(Clone)", log);
		// One more second ends the roll. The expected race total 6200 is then shown and saved, and
		// the career total 7200 is the stored 1000 plus it.
		log = Play.Log(() => Frames.Run(1));
		Assert.Contains("AudioSource: stop RollingSoundPref(Clone)", log);
		Assert.Equal("6200", Play.Text("race_total_text"));
		Assert.Equal("7200", Play.Text("current_total_text"));
		Assert.Equal(6200f, PlayerPrefs.GetFloat(CONST.KEY_RACE_SCORE));
		Assert.Equal(7200f, PlayerPrefs.GetFloat(CONST.KEY_CAREER_TOTAL + "0"));

		// Back from the leaderboard: nothing is added again and the buttons are free.
		Play.Run(SCREEN, "race_score=6200.0", "career_total0=7200.0", CONST.KEY_PREV_SCENE + "=" + CONST.LEADER_BOARD, "ad", "closed");
		Assert.Equal("6200", Play.Text("race_total_text"));
		Assert.Equal("7200", Play.Text("current_total_text"));
		Assert.Equal(7200f, PlayerPrefs.GetFloat(CONST.KEY_CAREER_TOTAL + "0"));
		Assert.Contains("UI sound: SELECT_SOUND", Play.Log(() => Play.Find<UIButton>("BUTTON_LEFTARROW").Press()));
	}

	[Fact]
	public void PracticeResult_ShowsComboTimeAndSpeed_AndUnlocksTheButtonsAfterFourSeconds()
	{
		// At 3.8 seconds the left arrow gives the locked sound. The press at 4.0 seconds gives the
		// select sound and loads the main menu.
		string log = Play.Run(SCREEN, "drift_type=practice", "race_best_combo=350.0", "race_start_time=10.0", "race_end_time=100.0", "race_top_speed=120",
			"ad", "closed", "run", "3.8", "press", "BUTTON_LEFTARROW", "run", "0.2", "press", "BUTTON_LEFTARROW", "run", "0.1");
		Assert.Contains("UI sound: LOCKED_SOUND", log);
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.MAIN_MENU, log);
		Play.Run(SCREEN, "drift_type=practice", "race_best_combo=350.0", "race_start_time=10.0", "race_end_time=100.0", "race_top_speed=120");
		Assert.Equal("350 PTS", Play.Text("combo_text"));
		Assert.Equal("00:45", Play.Text("time_text"));
		Assert.Equal("120 MPH", Play.Text("top_speed_text"));
		Assert.Equal("panel_practice", Play.Find<UIStateToggleBtn>("UI_SCORE_PANEL").state);
	}

	[Fact]
	public void UnlockSequence_GoldOnTrack1_ShowsTheCupThenUnlocksItsCarAndTheNextTrack()
	{
		// A score of 11000 on the default track gives first place. Three OK presses step through
		// the position, car and track popups, which saves unlocked track 1 and never reaches the
		// congrats page.
		string log = Play.Run(SCREEN, "race_score=11000.0", "ad", "closed", "run", "2", "press", "BUTTON_OK", "press", "BUTTON_OK", "press", "BUTTON_OK");
		Assert.Contains("PopUp: PopUp_Title_Position / FirstPlace", log);
		Assert.Contains("PopUp: PopUp_Title_Unlocked / UnlockedCar", log);
		Assert.Contains("PopUp: PopUp_Title_Unlocked / UnlockedTrack", log);
		Assert.False(UnlockManager.GetInstance().IsLocked(UnlockKey.Unlock_Car2, 0));
		Assert.False(UnlockManager.GetInstance().IsLocked(UnlockKey.Unlock_Track2, 0));
		Assert.Equal(1, PlayerPrefs.GetInt(CONST.KEY_UNLOCKED_TRACK));
		Assert.DoesNotContain(CONST.CONGRATS_PAGE, log);
	}

	[Fact]
	public void UnlockSequence_BonusCarAndTheLiteGameOverOnTrack2_EndOnTheCongratsPage()
	{
		// With those five stored keys set on Track5, the bonus car popup unlocks car 7 and the run
		// ends on the congrats page.
		string log = Play.Run(SCREEN, "race_score=11000.0", "track_name=Track5", "Track10_1=1", "Track20_1=1", "Track30_1=1", "Track40_1=1", "Track50_1=1",
			"ad", "closed", "run", "2", "press", "BUTTON_OK", "press", "BUTTON_OK", "run", "0.1");
		Assert.Contains("PopUp: PopUp_Title_Unlocked / UnlockedBonusCar", log);
		Assert.False(UnlockManager.GetInstance().IsLocked(UnlockKey.Unlock_Car7, 0));
		Assert.Contains("Application.LoadLevel: " + CONST.CONGRATS_PAGE, log);

		// Lite build: gold on track 2 with track 1 done ends the game; track 3 unlocks with no popup.
		log = Play.Run(SCREEN, "race_score=11000.0", "track_name=Track2", "Track10_1=1", "Unlock_Car2_0=1",
			"ad", "closed", "run", "2", "press", "BUTTON_OK", "press", "BUTTON_OK", "run", "0.1");
		Assert.Contains("-----> LITE GAME OVER IS TRUE\nPopUp: PopUp_Title_Unlocked / UnlockedCar", log);
		Assert.DoesNotContain("UnlockedTrack", log);
		Assert.False(UnlockManager.GetInstance().IsLocked(UnlockKey.Unlock_Track3, 0));
		Assert.Contains("Application.LoadLevel: " + CONST.CONGRATS_PAGE, log);

		// Silver on track 2 in the lite build skips straight to the leaderboard step.
		log = Play.Run(SCREEN, "race_score=8000.0", "track_name=Track2", "ad", "closed", "run", "2", "press", "BUTTON_OK");
		Assert.Contains("PopUp: PopUp_Title_Position / SecondPlace", log);
		// The log up to the first on-screen marker must end with the Yes and No answers, so
		// nothing else is printed after them before that point.
		Assert.EndsWith("PopUp_Yes\nPopUp_No\n", log.Substring(0, log.IndexOf("-- on screen --")));
		Assert.False(UnlockManager.GetInstance().IsLocked(UnlockKey.Unlock_Track3, 0));
	}

	[Fact]
	public void UnlockSequence_BelowBronzeOffersARetry_AndWifiStopsTheSequence()
	{
		// A score of 100 gives the not-finished popup. Answering Yes stops the music, stores
		// _stop_music as 1 and reloads the scene named by loaded_track.
		string log = Play.Run(SCREEN, "race_score=100.0", "loaded_track=Track1Scene", "ad", "closed", "run", "2", "press", "BUTTON_YES", "run", "0.1");
		Assert.Contains("PopUp: PopUp_Title_Position / RaceNotFinished", log);
		Assert.Contains("PopUp_Yes\nUI music: stop\nApplication.LoadLevel: Track1Scene", log);
		Assert.Equal(1, PlayerPrefs.GetInt("_stop_music"));

		// With wifi set, no popup appears, and after two seconds the right arrow goes to track
		// selection.
		log = Play.Run(SCREEN, "race_score=11000.0", "wifi=1", "ad", "closed", "run", "2", "press", "BUTTON_RIGHTARROW", "run", "0.1");
		Assert.DoesNotContain("PopUp:", log);
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.TRACK_SELECTION, log);
	}

	[Fact]
	public void ContinueButton_PlaysLockedUntilTheSequenceStarts()
	{
		// The first press comes before the two seconds pass and plays the locked sound. The press
		// after them plays select and loads track selection.
		string log = Play.Run(SCREEN, "race_score=8000.0", "ad", "closed", "press", "BUTTON_RIGHTARROW", "run", "2", "press", "BUTTON_RIGHTARROW", "run", "0.1");
		Assert.Contains("> press BUTTON_RIGHTARROW\nUI sound: LOCKED_SOUND\n", log);
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.TRACK_SELECTION, log);
	}

	[Fact]
	public void LeaderboardButton_SignsInFirstThenShowsTheTracksBoard()
	{
		// Track index 2 maps to leaderboard_track3. The first press starts a login and the board
		// opens when the login arrives, while a second press shows it directly.
		string log = Play.Run(SCREEN, "track_index=2", "ad", "closed", "press", "BUTTON_HIGHSCORES", "login", "press", "BUTTON_HIGHSCORES");
		Assert.Contains("GameNetwork.Login: login started\n> login\nGameNetwork: logged in\nGameNetwork.ShowLeaderboard: leaderboard_track3\n> press BUTTON_HIGHSCORES\nGameNetwork.ShowLeaderboard: leaderboard_track3", log);

		// With the iphone flag, the press shows an alert instead of starting a login.
		log = Play.Run(SCREEN, "iphone", "ad", "closed", "press", "BUTTON_HIGHSCORES");
		Assert.Contains("Alert: Enable Game Center", log);
		Assert.DoesNotContain("Login", log);
	}

	[Fact]
	public void SignedInOnArrival_ReportsTheScoresAndRaceCountAchievements()
	{
		// Already signed in, the screen reports the career total 7200, the race total 6200 to the
		// board for index 1, the best combo, and the 25-race achievement but not the 50-race one.
		string log = Play.Run(SCREEN, "signedin", "race_score=5000.0", "race_time_left=12.7", "career_total0=1000.0", "race_best_combo=300.0", "track_index=1", "race_finish_count=25");
		Assert.Contains("ReportLeaderboardScore: 7200 to " + CONST.leaderboardIDCareerTotal, log);
		Assert.Contains("ReportLeaderboardScore: 6200 to leaderboard_track2", log);
		Assert.Contains("ReportLeaderboardScore: 300 to " + CONST.leaderboardIDBestCombo, log);
		Assert.Contains("ReportAchievements: " + CONST.achievementID25Races, log);
		Assert.DoesNotContain(CONST.achievementID50Races, log);
	}

	[Fact]
	public void Ads_AlternateVideoAndFullScreen_AndEachAdEventGivesBackMusicInputAndBanner()
	{
		string first = Play.Run(SCREEN);
		// Consecutive runs alternate between a video and a full-screen ad, so the test picks
		// whichever run showed the video instead of assuming an order.
		string second = Play.Run(SCREEN, "ad", "reward", "5", "press", "BUTTON_HIGHSCORES");
		string video = first.Contains("video ad shown") ? first : second;
		Assert.Contains("UI music: pause\nMediation: banner closed\nMediation: video ad shown", video);
		Assert.Contains("Mediation: banner closed\nMediation: full-screen ad shown", video == first ? second : first);
		// A rewarded ad end plays the music again, unlocks input and shows the banner, in that
		// order.
		Assert.Contains("Mediation: ad reward\nUI music: play\nUIManager.UnlockInput\nUIManager.ClearInputLock\nMediation: banner shown", second);
		Assert.Contains("GameNetwork.Login", second);
		Assert.Null(Play.Find<UIStateToggleBtn>("UI_TITLE_RESULTS"));

		// Clearing the loaded flag makes the medium full-screen ad appear. The flag is set back
		// before any assertion, so a failing check does not leave it off for later tests.
		RRMediation.RRMediationController.INSTANCE.fullScreenAdLoaded = false;
		string log = Play.Run(SCREEN, "ad", "closed");
		log += Play.Run(SCREEN, "ad", "closed", "run", "2", "press", "BUTTON_LEFTARROW");
		RRMediation.RRMediationController.INSTANCE.fullScreenAdLoaded = true;
		Assert.Contains("Mediation: medium full-screen ad shown", log);
		Assert.Contains("Mediation: ad closed\nUIManager.UnlockInput\nUIManager.ClearInputLock\nMediation: banner shown", log);
		Assert.Contains("Application.LoadLevel: " + CONST.MAIN_MENU + "\nMediation: banner shown", log);
	}
}
