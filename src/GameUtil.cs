using UnityEngine;

public class GameUtil
{
	/// <summary>
	/// The screen size the scenes' GUI elements are laid out for.
	/// </summary>
	private const float DESIGN_WIDTH = 480f;
	private const float DESIGN_HEIGHT = 320f;

	public static void AdjustGUIText(Object[] texts)
	{
		foreach (GUIText text in texts)
		{
			text.fontSize = (int)(text.fontSize * Screen.height / DESIGN_HEIGHT);
		}
	}

	public static void AdjustGUITexture(Object[] textures)
	{
		float sx = Screen.width / DESIGN_WIDTH;
		float sy = Screen.height / DESIGN_HEIGHT;
		foreach (GUITexture tex in textures)
		{
			Rect r = tex.pixelInset;
			tex.pixelInset = new Rect(r.x * sx, r.y * sy, r.width * sx, r.height * sy);
		}
	}

	/// <summary>
	/// Finds a descendant by name at any depth, or null when there is none.
	/// </summary>
	public static GameObject FindChildByName(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.gameObject.name == name)
			{
				return child.gameObject;
			}
			GameObject found = FindChildByName(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// For example, 72.5 s gives "01:12", or "01:12.50" with hundredths.
	/// </summary>
	public static string getFormattedTime(float time, bool showHundredths)
	{
		string s = ((int)time / 60).ToString("00") + ":" + ((int)time % 60).ToString("00");
		if (showHundredths)
		{
			s += "." + ((int)(time * 100) % 100).ToString("00");
		}
		return s;
	}
}
