/*
 * Pages through numbered feature images on one button, then moves to the buy-now scene. index
 * starts at 1, and each OnTouch advances it. Pages 2 and 3 are swapped in through ChangeImage; the
 * fourth touch loads the buy-now level instead.
 */
using UnityEngine;

public class LearnMoreController : UIController
{
	private const string ASSETS_PATH = "Images/buy_now/";
	public UITextureButton canvBtn;
	
	private int index = 1;
	private string namePreFix = "features_page0";
	private string addOnPath = string.Empty;
	
	public override void Awake ()
	{
		base.Awake ();
		
		GameUtil.AdjustGUITexture(Object.FindObjectsOfType(typeof(GUITexture)));
		if(CONST.IS_IPAD)
		{
			addOnPath = "ipad/";
			canvBtn.guiTexture.pixelInset = new Rect(0, 0, 1024, 768);
			
			// Only iPad loads page 1 here; elsewhere the button keeps its assigned images.
			ChangeImage();
		}
	}
	
	public override void Start ()
	{
		base.Start ();
		Invoke("HideLoadingScreen", 1f);
	}
	
	private void OnTouch()
	{
		index++;
		
		if(index > 3)
		{
			PlaySoundById(UISound.SELECT_SOUND);
			StartCoroutine(LoadLevelByName(CONST.BUY_NOW_SCENE));
		}
		
		else
		{
			ChangeImage();
			PlaySoundById(UISound.CHANGE_SELECTION_SOUND);
		}
	}
	
	private void ChangeImage()
	{
		// On iPad, index 2 builds the path Images/buy_now/ipad/features_page02.
		Texture tex = LoadTexture(namePreFix + index.ToString());
		canvBtn.normalImage = (Texture2D)tex;
		canvBtn.touchedImage = (Texture2D)tex;
	}
	
	private Texture LoadTexture(string fileName)
	{
		string path = ASSETS_PATH + addOnPath + fileName;
		print(path);
		Texture tex = (Texture)Resources.Load(path, typeof(Texture));
		return tex;
	}
}
