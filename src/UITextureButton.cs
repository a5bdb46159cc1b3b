using UnityEngine;

/// <summary>
/// A GUITexture button: it shows touchedImage while pressed, normalImage otherwise, and a tap sends
/// OnTouch to the screen on the same object.
/// </summary>
public class UITextureButton : MonoBehaviour
{
	public Texture2D normalImage;
	public Texture2D touchedImage;
	private bool pressed;

	public void Update()
	{
		guiTexture.texture = pressed ? touchedImage : normalImage;
	}

	private void OnMouseDown()
	{
		pressed = true;
		Update();
	}

	private void OnMouseUpAsButton()
	{
		pressed = false;
		gameObject.SendMessage("OnTouch", null, SendMessageOptions.DontRequireReceiver);
		Update();
	}
}
