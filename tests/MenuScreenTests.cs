/*
 * Checks the buy-now, learn-more and shop feature screens, plus the time format and per-difficulty
 * unlock rules. Each screen starts from Play.Run with tap or press steps. The printed log and the
 * GUITexture on Program.screen show which image and size are on display.
 */
using UnityEngine;
using Xunit;

public class MenuScreenTests
{
	private static string ShownTexture()
	{
		return Program.screen.GetComponent<GUITexture>().texture.name;
	}

	[Fact]
	public void BuyNow_FitsTheScreenAndEachButtonPlaysSelectThenDoesItsJob()
	{
		string log = Play.Run("BuyNow", "press", "OnPurchase");
		// Without the tablet flag the texture is sized 960 by 640. With it, the ipad background is
		// used at 1024 by 768.
		Assert.Equal("(0, 0, 960, 640)", Program.screen.GetComponent<GUITexture>().pixelInset.ToString());
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.OpenURL: market://details?id=", log);
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.MAIN_MENU, Play.Run("BuyNow", "press", "OnBack"));
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.LEARN_MORE, Play.Run("BuyNow", "press", "OnFeatures"));

		Play.Run("BuyNow", "tablet");
		Assert.Equal("Images/buy_now/ipad/buynow_background", ShownTexture());
		Assert.Equal("(0, 0, 1024, 768)", Program.screen.GetComponent<GUITexture>().pixelInset.ToString());
	}

	[Fact]
	public void LearnMore_PagesThroughThreeImagesThenLoadsBuyNowUnderTheLoadingScreen()
	{
		string log = Play.Run("LearnMore", "tablet", "tap", "tap");
		Assert.Equal("Images/buy_now/ipad/features_page03", ShownTexture());
		// Splitting on the sound name gives one more piece than there are matches, so two taps
		// must give exactly two page-change sounds.
		Assert.Equal(2, log.Split("UI sound: CHANGE_SELECTION_SOUND").Length - 1);

		// A third tap past the last page loads the buy-now scene. The loading screen clone still
		// exists 0.9 seconds later and is gone 0.2 seconds after that.
		log = Play.Run("LearnMore", "tap", "tap", "tap", "run", "0.9");
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.BUY_NOW_SCENE, log);
		Assert.NotNull(Play.Find<GUITexture>("LOADING_SCREEN(Clone)"));
		Frames.Run(0.2f);
		Assert.Null(Play.Find<GUITexture>("LOADING_SCREEN(Clone)"));
	}

	[Fact]
	public void ShopFeature_ShowsTheStoredBundleAndLoadsTheShopAfterItsLastPage()
	{
		Play.Run("ShopFeature", "tap");
		Assert.Equal("Images/shop_menu/featuresbundle1_page02", ShownTexture());

		// A stored bundle id of 1 switches the pages to the featuresbundle2 images, while no
		// stored id shows bundle 1.
		string log = Play.Run("ShopFeature", CONST.KEY_BUNDLE_ID + "=1", "tap", "tap");
		Assert.Contains("pressed, shows texture Images/shop_menu/featuresbundle2_page01", log);
		Assert.Contains("featuresbundle2_page02\nUI sound: CHANGE_SELECTION_SOUND", log);
		Assert.Contains("UI sound: SELECT_SOUND\nApplication.LoadLevel: " + CONST.DMC_SHOP, log);
	}

	[Fact]
	public void GameRules_TimeFormatAndUnlocksPerDifficulty()
	{
		// 72.5 seconds is 1 minute 12.5 seconds, shown as 01:12, or as 01:12.50 when fractions are
		// asked for.
		Assert.Equal("01:12", GameUtil.getFormattedTime(72.5f, false));
		Assert.Equal("01:12.50", GameUtil.getFormattedTime(72.5f, true));

		PlayerPrefs.DeleteAll();
		UnlockManager unlocks = UnlockManager.GetInstance();
		// Unlocks are kept per difficulty index, so unlocking at 0 leaves index 1 locked.
		Assert.True(unlocks.IsLocked(UnlockKey.Unlock_Car2, 0));
		unlocks.UnlockItem(UnlockKey.Unlock_Car2, 0);
		Assert.False(unlocks.IsLocked(UnlockKey.Unlock_Car2, 0));
		Assert.True(unlocks.IsLocked(UnlockKey.Unlock_Car2, 1));
	}
}
