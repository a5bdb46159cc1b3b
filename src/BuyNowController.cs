/*
 * Runs the buy-now screen. On iPad it loads a larger background in Awake and applies it with a
 * 1024x768 inset in Start. Its handlers play the select sound, then return to the main menu, open
 * the feature pages, or open the store URL.
 */
using UnityEngine;

public class BuyNowController : UIController
{	
	private const string ASSETS_PATH = "Images/buy_now/ipad/buynow_background";
	public GUITexture bg;
	private Texture bigTex;
	string openingURL = "market://details?id=com.obrito.driftmania";

	public new void Awake ()
	{
		base.Awake ();
		
		GameUtil.AdjustGUIText(Object.FindObjectsOfType(typeof(GUIText)));
		GameUtil.AdjustGUITexture(Object.FindObjectsOfType(typeof(GUITexture)));
		
		if(CONST.IS_IPAD)
		{
			// Loading in Awake lets Start assign bigTex; off iPad bg keeps its own texture.
			bigTex = (Texture)Resources.Load(ASSETS_PATH, typeof(Texture));
		}
		
	}
	
	public override void Start ()
	{
		base.Start ();
		Invoke("HideLoadingScreen", 1f);
		if(CONST.IS_IPAD)
		{
			bg.pixelInset = new Rect(0, 0, 1024, 768);
			bg.texture = bigTex;
		}
	}
	
	public void OnBack()
	{
		PlaySoundById (UISound.SELECT_SOUND);
		StartCoroutine(LoadLevelByName (CONST.MAIN_MENU));
	}
	
	public void OnFeatures()
	{
		PlaySoundById (UISound.SELECT_SOUND);
		StartCoroutine(LoadLevelByName (CONST.LEARN_MORE));
	}
	
	public void OnPurchase()
	{
		PlaySoundById (UISound.SELECT_SOUND);
		Application.OpenURL (openingURL);
	}
}
