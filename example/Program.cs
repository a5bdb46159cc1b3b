// The example: does Unity's part for the four screens (loads a screen as its scene would, runs frames,
// delivers taps, presses and gamepad input) and prints what the screen shows and does.
using UnityEngine;
using RRPlugin;
using System.Linq;

public static class Program
{
	public const string SHOP_FEATURE = "ShopFeature";
	public const string RACE_RESULTS = "RaceResults";

	/// <summary>
	/// The object of the screen on show, or null.
	/// </summary>
	public static GameObject screen;

	public static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			System.Console.WriteLine("usage: SCREEN [STEP...]  (SCREEN: BuyNow, LearnMore, ShopFeature, RaceResults; see README.md)");
			return 2;
		}
		Play(args);
		return 0;
	}

	public static void Play(params string[] args)
	{
		// A fresh start of the player, on a 960x640 Android phone.
		Frames.Reset();
		PlayerPrefs.DeleteAll();
		RRPlugins.Reset();
		UIManager.instance = new UIManager();
		TouchScreenKeyboard.current = null;
		Screen.SetResolution(960, 640, true);
		Application.platform = RuntimePlatform.Android;
		Application.levelLoaded -= Build;
		Application.levelLoaded += Build;
		// The gamepad plug-in's object, which the game's first scene holds.
		new GameObject("RRInput").AddComponent<RRInput>();

		// What the race and the menus leave, and the device, are set before the screen loads.
		foreach (string arg in args.Skip(1))
		{
			string[] pref = arg.Split(new char[] { '=' }, 2);
			int i;
			float f;
			if (arg == "tablet")
			{
				Screen.SetResolution(1024, 768, true);
			}
			else if (arg == "iphone")
			{
				Application.platform = RuntimePlatform.IPhonePlayer;
			}
			else if (arg == "signedin")
			{
				RRPlugins.GetInstance().GameNetwork.CompleteLogin();
			}
			else if (pref.Length < 2)
			{
				continue;
			}
			else if (int.TryParse(pref[1], out i))
			{
				PlayerPrefs.SetInt(pref[0], i);
			}
			else if (pref[1].Contains(".") && float.TryParse(pref[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f))
			{
				PlayerPrefs.SetFloat(pref[0], f);
			}
			else
			{
				PlayerPrefs.SetString(pref[0], pref[1]);
			}
		}

		Application.LoadLevel(args[0]);
		Frames.Step();
		for (int i = 1; i < args.Length; i++)
		{
			string step = args[i];
			if (step == "tablet" || step == "iphone" || step == "signedin" || step.Contains("="))
			{
				continue;
			}
			string arg = i + 1 < args.Length ? args[i + 1] : string.Empty;
			System.Console.WriteLine("> " + step + (step == "tap" || step == "login" ? "" : " " + arg));
			if (step == "run")
			{
				Frames.Run(float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture));
				continue;
			}
			if (step == "tap")
			{
				screen.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
				System.Console.WriteLine("pressed, shows " + Describe(screen.GetComponent<GUITexture>()));
				screen.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
			}
			else if (step == "press")
			{
				i++;
				UIButton btn = Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>().FirstOrDefault(b => b.gameObject.name == arg);
				if (btn != null)
				{
					btn.Press();
				}
				else if (screen)
				{
					// A button of the scene itself, such as Buy Now's OnBack.
					screen.SendMessage(arg, null, SendMessageOptions.RequireReceiver);
				}
			}
			else if (step == "type")
			{
				i++;
				TouchScreenKeyboard.current.Finish(arg);
			}
			else if (step == "pad")
			{
				i++;
				RRInput.Instance.Send(arg == "back" ? eInputEvent.DeviceBack : (eInputEvent)System.Enum.Parse(typeof(eInputEvent), arg, true));
			}
			else if (step == "login")
			{
				RRPlugins.GetInstance().GameNetwork.CompleteLogin();
			}
			else if (step == "ad")
			{
				i++;
				int reward = 0;
				if (arg == "reward")
				{
					reward = int.Parse(args[++i]);
				}
				RRMediation.RRMediationController.INSTANCE.EndAd(arg, reward);
			}
			else
			{
				System.Console.WriteLine("unknown step " + step);
			}
			// Unity goes on playing after each input.
			Frames.Step();
		}
		Show();
	}

	/// <summary>
	/// Sets up a level that is one of the four screens as its scene does: the screen's object, with the
	/// fields the scene sets, before it wakes.
	/// </summary>
	private static void Build(string levelName)
	{
		screen = null;
		if (levelName != CONST.BUY_NOW_SCENE && levelName != CONST.LEARN_MORE && levelName != SHOP_FEATURE && levelName != RACE_RESULTS)
		{
			System.Console.WriteLine("(" + levelName + " is not one of the four screens)");
			return;
		}
		screen = new GameObject(levelName);
		screen.SetActive(false);
		if (levelName == RACE_RESULTS)
		{
			screen.AddComponent<RaceResultsController>();
		}
		else
		{
			// The scene's full-screen GUITexture, laid out for 480x320.
			GUITexture tex = screen.AddComponent<GUITexture>();
			tex.pixelInset = new Rect(0, 0, 480, 320);
			if (levelName == CONST.BUY_NOW_SCENE)
			{
				screen.AddComponent<BuyNowController>().bg = tex;
			}
			else
			{
				UITextureButton btn = screen.AddComponent<UITextureButton>();
				btn.normalImage = btn.touchedImage = (Texture2D)Resources.Load("Images/buy_now/features_page01", typeof(Texture));
				if (levelName == CONST.LEARN_MORE)
				{
					screen.AddComponent<LearnMoreController>().canvBtn = btn;
				}
				else
				{
					screen.AddComponent<ShopFeatureController>().canvBtn = btn;
				}
			}
		}
		screen.SetActive(true);
	}

	private static string Describe(GUITexture tex)
	{
		return "texture " + (tex.texture == null ? "none" : tex.texture.name) + " at " + tex.pixelInset;
	}

	/// <summary>
	/// Every text, toggle state, button and texture on show, hidden ones marked, and the gamepad focus.
	/// </summary>
	private static void Show()
	{
		System.Console.WriteLine("-- on screen --");
		foreach (Component c in Object.FindObjectsOfType(typeof(Behaviour)))
		{
			string line = c is SpriteText ? "text \"" + ((SpriteText)c).Text + "\"" : c is UIStateToggleBtn ? "state " + ((UIStateToggleBtn)c).state
				: c is UIButton ? "button" : c is GUITexture ? Describe((GUITexture)c) : null;
			if (line != null)
			{
				System.Console.WriteLine(PathOf(c.transform) + ": " + line + (c is EZControl && ((EZControl)c).IsHidden() ? " (hidden)" : ""));
			}
		}
		UIController ui = screen ? screen.GetComponent<UIController>() : null;
		if (ui != null && ui.NavFocus != null)
		{
			System.Console.WriteLine("gamepad focus: " + ui.NavFocus.name);
		}
	}

	private static string PathOf(Transform t)
	{
		return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
	}
}
