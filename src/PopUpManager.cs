/*
 * Drives one shared message popup, built from the POPUP prefab on first use. GetInstance
 * instantiates the prefab and adds this component. Awake finds the TITLE and BODY texts, points
 * the OK, Yes and No buttons at OnYes or OnNo, and hides the popup. Show keeps the target and
 * callback name, fills in the texts and shows OK or Yes and No. A press hides the popup again and
 * answers the target.
 */
using UnityEngine;

public enum PopUpBodyText { FirstPlace, SecondPlace, ThirdPlace, UnlockedCar, UnlockedTrack, UnlockedBonusCar, RaceNotFinished, PositionFail }
public enum PopUpTitleId { PopUp_Title_Position, PopUp_Title_Unlocked }
public enum PopUpResponse { PopUp_Yes, PopUp_No }
public enum eMovePopupState { MoveUp, MoveDown }

/// <summary>
/// The message popup of the scene: a title and a body with OK, or Yes and No. The answer goes to the
/// caller's callback, after the screen's OnPopupDone.
/// </summary>
public class PopUpManager : MonoBehaviour
{
	/// <summary>
	/// Raised with the buttons of the popup that opens.
	/// </summary>
	public static event System.Action<UIButton[]> onPopupOpen;

	private static PopUpManager instance;

	private SpriteText titleText;
	private SpriteText bodyText;
	private UIButton btnOk;
	private UIButton btnYes;
	private UIButton btnNo;

	private GameObject target;
	private string callback;

	public static PopUpManager GetInstance()
	{
		// Unity's bool test turns false once the object is destroyed, as by a level load, so a
		// fresh popup is built then.
		if (!instance)
		{
			GameObject view = Instantiate(Resources.Load(CONST.PREFAB_BASE_PATH + "POPUP")) as GameObject;
			instance = view.AddComponent<PopUpManager>();
		}
		return instance;
	}

	private void Awake()
	{
		titleText = GameUtil.FindChildByName(gameObject, "TITLE").GetComponent<SpriteText>();
		bodyText = GameUtil.FindChildByName(gameObject, "BODY").GetComponent<SpriteText>();
		btnOk = GetButton("BUTTON_OK", "OnYes");
		btnYes = GetButton("BUTTON_YES", "OnYes");
		btnNo = GetButton("BUTTON_NO", "OnNo");
		// FindChildByName gives null for a missing child, so the prefab must hold TITLE, BODY,
		// BUTTON_OK, BUTTON_YES and BUTTON_NO at some depth.
		gameObject.SetActive(false);
	}

	private UIButton GetButton(string name, string method)
	{
		UIButton btn = GameUtil.FindChildByName(gameObject, name).GetComponent<UIButton>();
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = method;
		return btn;
	}

	public void ShowInfoPopUp(PopUpBodyText body, GameObject target, string callback, PopUpTitleId title)
	{
		Show(body, target, callback, title, false);
	}

	public void ShowYesNoPopUp(PopUpBodyText body, GameObject target, string callback, PopUpTitleId title)
	{
		Show(body, target, callback, title, true);
	}

	private void Show(PopUpBodyText body, GameObject target, string callback, PopUpTitleId title, bool yesNo)
	{
		print("PopUp: " + title + " / " + body);
		this.target = target;
		this.callback = callback;
		// Enum names show as they stand: PopUpTitleId.PopUp_Title_Position shows
		// "PopUp_Title_Position".
		titleText.Text = title.ToString();
		bodyText.Text = body.ToString();
		gameObject.SetActive(true);
		// OK also runs OnYes, so an info popup answers PopUp_Yes.
		btnOk.gameObject.SetActive(!yesNo);
		btnYes.gameObject.SetActive(yesNo);
		btnNo.gameObject.SetActive(yesNo);
		if (onPopupOpen != null)
		{
			onPopupOpen(yesNo ? new UIButton[] { btnYes, btnNo } : new UIButton[] { btnOk });
		}
	}

	private void OnYes()
	{
		Answer(PopUpResponse.PopUp_Yes);
	}

	private void OnNo()
	{
		Answer(PopUpResponse.PopUp_No);
	}

	private void Answer(PopUpResponse response)
	{
		gameObject.SetActive(false);
		// OnPopupDone goes ahead of the callback, so the screen has its gamepad navigation back
		// before the callback runs. The callback may open another popup, which then saves that
		// navigation afresh.
		target.SendMessage("OnPopupDone", null, SendMessageOptions.DontRequireReceiver);
		target.SendMessage(callback, response, SendMessageOptions.DontRequireReceiver);
	}
}
