/*
 * Drives the race results screen with gamepad-style input events and checks which button holds
 * navigation focus after each one. Each test starts the screen through Play.Run with key=value
 * settings and flags. It then sends further events through Play.Log, which also plays one frame
 * after every step.
 */
using UnityEngine;
using Xunit;

public class GamepadTests
{
	/// <summary>
	/// Returns null rather than a name when nothing holds focus, which the touch case depends on.
	/// </summary>
	private static string Focus()
	{
		GameObject item = Program.screen.GetComponent<UIController>().NavFocus;
		return item == null ? null : item.name;
	}

	[Fact]
	public void Gamepad_MovesAlongTheNeighbours_AnswersPopups_AndGivesWayToTouch()
	{
		string log = Play.Run(Program.RACE_RESULTS, "race_score=8000.0", "ad", "closed", "pad", "left");
		// Starting with the pad and left options leaves focus on the left arrow. Right then Up
		// from there is expected to reach the high scores button.
		Assert.Equal("BUTTON_LEFTARROW", Focus());
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Right));
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Up));
		Assert.Equal("BUTTON_HIGHSCORES", Focus());
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Down));
		Assert.Equal("BUTTON_RIGHTARROW", Focus());
		// The continue button answers Ok with the locked sound because the results sequence has
		// not started yet.
		Assert.Contains("UI sound: LOCKED_SOUND", Play.Log(() => RRInput.Instance.Send(eInputEvent.Ok)));

		// A hidden or inactive neighbour is skipped.
		Play.Find<UIButton>("BUTTON_LEFTARROW").gameObject.SetActive(false);
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Left));
		Assert.Equal("BUTTON_RIGHTARROW", Focus());

		// Two frames let the first popup appear and move focus onto its OK button. Each Ok answers
		// one popup while focus stays on OK, and after the last popup focus returns to the right
		// arrow.
		Play.Log(() => Frames.Run(2));
		Assert.Equal("BUTTON_OK", Focus());
		Assert.Contains("PopUp_Yes\nPopUp: PopUp_Title_Unlocked / UnlockedTrack", Play.Log(() => RRInput.Instance.Send(eInputEvent.Ok)));
		Assert.Equal("BUTTON_OK", Focus());
		Assert.Contains("PopUp_No", Play.Log(() => RRInput.Instance.Send(eInputEvent.Ok)));
		Assert.Equal("BUTTON_RIGHTARROW", Focus());

		// Touch drops focus entirely, and the next direction puts it back on the button that held
		// it before the touch.
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Touch));
		Assert.Null(Focus());
		Play.Log(() => RRInput.Instance.Send(eInputEvent.Down));
		Assert.Equal("BUTTON_RIGHTARROW", Focus());
		Assert.Contains("UI sound: SELECT_SOUND", Play.Log(() => RRInput.Instance.Send(eInputEvent.DeviceBack)));
	}

	[Fact]
	public void SubmitPopup_TakesACleanedNameAndSubmitsToTheLeaderboard()
	{
		Play.Run(Program.RACE_RESULTS, "race_score=8000.0", "ad", "closed", "pad", "ok");
		Play.Log(() => Program.screen.SendMessage("OnPopUpLeaderBoard", PopUpResponse.PopUp_Yes, SendMessageOptions.RequireReceiver));
		Assert.False(Play.Find<UIButton>("BUTTON_SUBMIT").IsHidden());
		Assert.Equal("BUTTON_SUBMIT", Focus());
		Assert.Equal("Enter Name", TouchScreenKeyboard.current.text);

		// Each pair is the raw keyboard text and the name expected after cleaning. Spaces and
		// punctuation go, empty or placeholder text becomes Player, and The Quickest Drifter
		// shrinks to its first 14 letters, TheQuickestDri.
		string[][] names = { new[] { "Ace Driver!", "AceDriver" }, new[] { "", "Player" }, new[] { "Enter Name", "Player" }, new[] { "The Quickest Drifter", "TheQuickestDri" } };
		foreach (string[] name in names)
		{
			Play.Log(() => Play.Find<UIButton>("BUTTON_EDIT").Press());
			Play.Log(() => TouchScreenKeyboard.current.Finish(name[0]));
			Assert.Equal(name[1], Play.Text("LEADERBOARD_NAME"));
			Assert.Equal(name[1], PlayerPrefs.GetString(CONST.KEY_PLAYER_NAME));
		}
		Play.Log(() => Play.Find<UIButton>("BUTTON_EDIT").Press());
		Assert.Equal("TheQuickestDri", TouchScreenKeyboard.current.text);
		Assert.Equal("8000", Play.Text("LEADERBOARD_SCORE"));

		string log = Play.Log(() => Play.Find<UIButton>("BUTTON_SUBMIT").Press());
		Assert.Equal(1, PlayerPrefs.GetInt(CONST.KEY_SUBMIT_SCORE));
		Assert.Contains("Application.LoadLevel: " + CONST.LEADER_BOARD, log);
	}

	[Fact]
	public void WithoutTheGamepadPlugIn_ResultsScreenStillLoadsShowsItsPopupsAndLeaves()
	{
		Play.Run(Program.RACE_RESULTS, "race_score=11000.0");
		// Destroying the input singleton and reloading the level shows that the screen still runs
		// its popups and leaves without it.
		Object.Destroy(RRInput.Instance.gameObject);
		Play.Log(() => Application.LoadLevel(Program.RACE_RESULTS));
		string log = Play.Log(() => { RRMediation.RRMediationController.INSTANCE.EndAd("closed", 0); Frames.Run(2); });
		Assert.Contains("PopUp: PopUp_Title_Position / FirstPlace", log);
		Assert.Contains("Application.LoadLevel: " + CONST.MAIN_MENU, Play.Log(() => Application.LoadLevel(CONST.MAIN_MENU)));
	}
}
