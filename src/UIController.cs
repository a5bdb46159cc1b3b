using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum NavigationAction { None, HighLightItem }

/// <summary>
/// Base of the menu screens: the loading screen, the UI sounds, level loading and gamepad navigation.
/// </summary>
public class UIController : MonoBehaviour
{
	/// <summary>
	/// Added to the width scale of a screen's root so no seam shows at the screen edges.
	/// </summary>
	protected const float LOCAL_SCALE_FIX = 0.01f;

	/// <summary>
	/// The screen's root GameObject, instanced from its view by the screen.
	/// </summary>
	protected GameObject screenRoot;

	protected List<NavButton> navButtonList = new List<NavButton>();
	private NavButton currentNav;

	// The screen's navigation, kept while a popup has the gamepad
	private List<NavButton> screenNavList;
	private NavButton screenNav;

	/// <summary>
	/// Shown by LoadLevelByName and kept across the level load, until the next screen hides it.
	/// </summary>
	private static GameObject loadingScreen;

	/// <summary>
	/// One gamepad stop: the item, its neighbours, and the method ok runs on target.
	/// </summary>
	protected class NavButton
	{
		public GameObject item;
		public GameObject target;
		public GameObject[] left, right, up, down;
		public string method;
		public NavigationAction focusAction, blurAction;
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	private static GameObject LoadingScreen
	{
		get
		{
			if (!loadingScreen)
			{
				loadingScreen = Instantiate(Resources.Load(CONST.PREFAB_BASE_PATH + "LOADING_SCREEN")) as GameObject;
				DontDestroyOnLoad(loadingScreen);
				loadingScreen.SetActive(false);
			}
			return loadingScreen;
		}
	}

	private void HideLoadingScreen()
	{
		LoadingScreen.SetActive(false);
	}

	protected void PlaySoundById(UISound soundId)
	{
		print("UI sound: " + soundId);
	}

	/// <summary>
	/// Shows the loading screen, lets it draw for a frame, then loads the level. The scene left is kept
	/// under CONST.KEY_PREV_SCENE.
	/// </summary>
	protected IEnumerator LoadLevelByName(string levelName)
	{
		LoadingScreen.SetActive(true);
		yield return null;
		PlayerPrefs.SetString(CONST.KEY_PREV_SCENE, Application.loadedLevelName);
		Application.LoadLevel(levelName);
	}

	// -----------------------
	// Gamepad navigation
	// -----------------------

	/// <summary>
	/// The item the gamepad is on, or null.
	/// </summary>
	public GameObject NavFocus
	{
		get { return currentNav == null ? null : currentNav.item; }
	}

	protected void AddNavButton(GameObject item, GameObject[] left, GameObject[] right, GameObject[] up, GameObject[] down,
		string method, NavigationAction focusAction, NavigationAction blurAction)
	{
		NavButton nav = new NavButton();
		nav.item = item;
		nav.target = gameObject;
		nav.left = left;
		nav.right = right;
		nav.up = up;
		nav.down = down;
		nav.method = method;
		nav.focusAction = focusAction;
		nav.blurAction = blurAction;
		navButtonList.Add(nav);
	}

	/// <summary>
	/// An item can take the focus while it is active and its button is not hidden.
	/// </summary>
	private bool IsUsable(NavButton nav)
	{
		UIButton btn = nav.item.GetComponent<UIButton>();
		return nav.item.activeInHierarchy && (btn == null || !btn.IsHidden());
	}

	protected bool CanUseCurrentNav
	{
		get { return currentNav != null && IsUsable(currentNav); }
	}

	protected bool CanBeActiveNav()
	{
		return navButtonList.Exists(IsUsable);
	}

	/// <summary>
	/// Focuses the first usable item from the current one on, in the order they were added.
	/// </summary>
	protected void FindNextNav()
	{
		int start = System.Math.Max(navButtonList.IndexOf(currentNav), 0);
		for (int i = 0; i < navButtonList.Count; i++)
		{
			NavButton nav = navButtonList[(start + i) % navButtonList.Count];
			if (IsUsable(nav))
			{
				SetNav(nav);
				return;
			}
		}
		SetNav(null);
	}

	protected void PushNavBy(GameObject item)
	{
		NavButton nav = navButtonList.Find(n => n.item == item);
		if (nav != null && IsUsable(nav))
		{
			SetNav(nav);
		}
	}

	private void SetNav(NavButton nav)
	{
		if (currentNav != null)
		{
			DoNavAction(currentNav.blurAction, currentNav.item, false);
		}
		currentNav = nav;
		if (nav != null)
		{
			DoNavAction(nav.focusAction, nav.item, true);
		}
	}

	/// <summary>
	/// HighLightItem grows the focused item a little and puts it back when the focus leaves.
	/// </summary>
	private void DoNavAction(NavigationAction action, GameObject item, bool focused)
	{
		if (action == NavigationAction.HighLightItem)
		{
			float scale = focused ? 1.2f : 1f;
			item.transform.localScale = new Vector3(scale, scale, 1);
		}
	}

	protected void OnActivity(ref eInputEvent evt)
	{
		OnGamePadOpen();
	}

	/// <summary>
	/// A touch drops the highlight until the gamepad is used again.
	/// </summary>
	protected void OnTouch(ref eInputEvent evt)
	{
		SetNav(null);
	}

	protected void OnChangeNavigation(ref eInputEvent evt)
	{
		if (!CanUseCurrentNav)
		{
			return;
		}
		GameObject[] next = evt == eInputEvent.Left ? currentNav.left : evt == eInputEvent.Right ? currentNav.right
			: evt == eInputEvent.Up ? currentNav.up : currentNav.down;
		if (next == null)
		{
			return;
		}
		foreach (GameObject item in next)
		{
			NavButton nav = navButtonList.Find(n => n.item == item);
			if (nav != null && IsUsable(nav))
			{
				SetNav(nav);
				return;
			}
		}
	}

	protected void OnItemSelect(ref eInputEvent evt)
	{
		if (CanUseCurrentNav)
		{
			currentNav.target.SendMessage(currentNav.method, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Moves the focus on when the focused item is hidden or turned off.
	/// </summary>
	protected void OnControllerUpdate(ref eInputEvent evt)
	{
		if (currentNav != null && !IsUsable(currentNav))
		{
			FindNextNav();
		}
	}

	protected virtual void OnControllerBack(ref eInputEvent evt)
	{
	}

	protected virtual void OnGamePadOpen()
	{
		if (!CanUseCurrentNav)
		{
			FindNextNav();
		}
	}

	/// <summary>
	/// The popup's buttons take the gamepad, left to right, until OnPopupDone gives it back.
	/// </summary>
	protected void OnPopupOpen(UIButton[] buttons)
	{
		if (screenNavList == null)
		{
			screenNavList = navButtonList;
			screenNav = currentNav;
		}
		SetNav(null);
		navButtonList = new List<NavButton>();
		for (int i = 0; i < buttons.Length; i++)
		{
			AddNavButton(buttons[i].gameObject, i > 0 ? new GameObject[] { buttons[i - 1].gameObject } : null,
				i + 1 < buttons.Length ? new GameObject[] { buttons[i + 1].gameObject } : null, null, null,
				buttons[i].methodToInvoke, NavigationAction.HighLightItem, NavigationAction.HighLightItem);
			navButtonList[i].target = buttons[i].scriptWithMethodToInvoke.gameObject;
		}
		if (RRInput.AnyActiveController())
		{
			FindNextNav();
		}
	}

	protected virtual void OnPopupDone()
	{
		if (screenNavList == null)
		{
			return;
		}
		SetNav(null);
		navButtonList = screenNavList;
		screenNavList = null;
		if (screenNav != null && IsUsable(screenNav))
		{
			SetNav(screenNav);
		}
	}
}
