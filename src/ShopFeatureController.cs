/*
 * Shows a two-page feature bundle image on a touch button and moves to the shop scene after the
 * last page; Awake picks the bundle from a saved preference.
 */
using UnityEngine;

public class ShopFeatureController : UIController 
{
	private const string ASSETS_PATH = "Images/shop_menu/";
	public UITextureButton canvBtn;
	
	private int index = 1;
	private string namePreFix = "featuresbundle1";
	private string addOnPath = string.Empty;
	
	public override void Awake(){
		base.Awake();
		int featureIndex = PlayerPrefs.GetInt(CONST.KEY_BUNDLE_ID,0);
		// A saved 1 selects the second bundle; any other value, including the default 0, keeps the
		// first.
		if(featureIndex == 1){
			namePreFix = "featuresbundle2";
		}
		
		
		namePreFix += "_page0";
		ChangeImage();
	}
	
	public override void Start ()
	{
		base.Start();

	}
	
	private void OnTouch()
	{	
		index++;
		
		// index starts at 1, so the first touch shows page 2 and the second loads the shop.
		if(index > 2){
			PlaySoundById(UISound.SELECT_SOUND);
			StartCoroutine(LoadLevelByName(CONST.DMC_SHOP));
		}else{
			ChangeImage();
			PlaySoundById(UISound.CHANGE_SELECTION_SOUND);
		}
	}
	
	private void ChangeImage(){
		Texture tex = LoadTexture(namePreFix + index.ToString());
		canvBtn.normalImage = (Texture2D)tex;
		canvBtn.touchedImage = (Texture2D)tex;
	}
	
	private Texture LoadTexture(string fileName) {
		// Example: "Images/shop_menu/featuresbundle1_page01".
		string path = ASSETS_PATH + addOnPath + fileName;
		
		print(path);
		Texture tex = (Texture)Resources.Load (path, typeof(Texture));		
		return tex;
	}
}
