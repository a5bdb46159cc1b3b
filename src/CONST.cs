using UnityEngine;

public class CONST
{
	// Scene names
	public const string MAIN_MENU = "MainMenu";
	public const string LEARN_MORE = "LearnMore";
	public const string BUY_NOW_SCENE = "BuyNow";
	public const string DMC_SHOP = "Shop";
	public const string TRACK_SELECTION = "TrackSelection";
	public const string LEADER_BOARD = "LeaderBoard";
	public const string CONGRATS_PAGE = "CongratsPage";

	// PlayerPrefs keys
	public const string KEY_BUNDLE_ID = "bundle_id";
	public const string KEY_PREV_SCENE = "prev_scene";
	public const string KEY_TRACK_NAME = "track_name";
	public const string KEY_TRACK_INDEX = "track_index";
	public const string KEY_LOADED_TRACK = "loaded_track";
	public const string KEY_DRIFT_TYPE = "drift_type";
	public const string KEY_DIFFICULTY_LEVEL = "difficulty_level";
	public const string KEY_RACE_SCORE = "race_score";
	public const string KEY_RACE_TIME_LEFT = "race_time_left";
	public const string KEY_RACE_BEST_COMBO = "race_best_combo";
	public const string KEY_RACE_TOP_SPEED = "race_top_speed";
	public const string KEY_RACE_START_TIME = "race_start_time";
	public const string KEY_RACE_END_TIME = "race_end_time";
	public const string KEY_RACE_FINISH_TYPE = "race_finish_type";
	public const string KEY_RACE_FINISH_COUNT = "race_finish_count";
	public const string KEY_CAREER_TOTAL = "career_total";
	public const string KEY_SUBMIT_SCORE = "submit_score";
	public const string KEY_SHOW_CONGRATS = "show_congrats";
	public const string KEY_UNLOCKED_TRACK = "unlocked_track";
	public const string KEY_PLAYER_NAME = "player_name";

	// Tracks and drift types
	public const string TRACK1 = "Track1";
	public const string TRACK2 = "Track2";
	public const string TRACK3 = "Track3";
	public const string TRACK4 = "Track4";
	public const string TRACK5 = "Track5";
	public const string DRIFT_TYPE1 = "drift";
	public const string DEFAULT_TRACK = TRACK1;
	public const string DEFAULT_DRIFT_TYPE = DRIFT_TYPE1;

	// Race total needed for each cup
	public const int GOLDEN_CUP_PTS = 10000;
	public const int SILVER_CUP_PTS = 7500;
	public const int BRONZE_CUP_PTS = 5000;

	// Leaderboards and achievements
	public const string leaderboardIDCareerTotal = "leaderboard_career_total";
	public const string leaderboardIDBestCombo = "leaderboard_best_combo";
	public const string achievementID5Races = "achievement_5_races";
	public const string achievementID10Races = "achievement_10_races";
	public const string achievementID25Races = "achievement_25_races";
	public const string achievementID50Races = "achievement_50_races";
	public const string achievementID100Races = "achievement_100_races";

	/// <summary>
	/// This is the lite build, the one with the Buy Now upsell and the ads.
	/// </summary>
	public const bool IS_FULL_VERSION = false;

	public const string PREFAB_BASE_PATH = "Prefabs/UI/";

	/// <summary>
	/// Tablets have a 4:3 screen.
	/// </summary>
	public static bool IS_IPAD
	{
		get { return Screen.width * 3 == Screen.height * 4; }
	}

	/// <summary>
	/// How much wider the screen is than the layout its views were made for.
	/// </summary>
	public static float DELTA_RATIO
	{
		get { return (float)Screen.width / Screen.height / (IS_IPAD ? 4f / 3f : 1.5f); }
	}

	/// <summary>
	/// The layout the views are made for: "1024x768" on a tablet, "960x640" elsewhere.
	/// </summary>
	public static string GetResolutionText()
	{
		return IS_IPAD ? "1024x768" : "960x640";
	}

	public static string GetTrackIDByIndex(int trackIndex)
	{
		return GetLeaderboardIDByTrackIndex(trackIndex);
	}

	/// <summary>
	/// Track index 0 is TRACK1, whose leaderboard is "leaderboard_track1".
	/// </summary>
	public static string GetLeaderboardIDByTrackIndex(int trackIndex)
	{
		return "leaderboard_track" + (trackIndex + 1);
	}
}
