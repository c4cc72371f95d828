/*
 * xUnit tests that drive the world map as a user would: stage buttons and their popups, the
 * character panel, the item, gold and ruby shops, and the buttons that call out to Android. Each
 * test gets a fresh start from the constructor. It then sets gold, rubies or saved keys through
 * Play.Wallet, GameManager or PlayerPrefs, taps objects by path, and checks labels, sprite names
 * and saved values. Popup maps the open yes/no popup back to its text key, so refusals are checked
 * by key, and Dispose fails a test if any script recorded an error.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldMapTests : System.IDisposable
{
	public WorldMapTests() { Play.Start(); }

	// No script threw along the way.
	public void Dispose() { Assert.Equal(0, EngineHost.errors); }

	[Fact]
	public void StartLoadsProgressTextsAndIntroMusic()
	{
		GameManager manager = GameManager.Instance();
		// A fresh start has no gold or rubies, stage 1 as current and highest, character 1 chosen
		// and charPurchase at 1.
		Assert.Equal(new[] { 0, 0, 1, 1, 1, 1 }, new[] { manager.goldCount, manager.rubyCount, manager.CurrentStage, manager.HighStage, manager.char_num, manager.charPurchase });
		Assert.Equal("Not enough gold. Go to the gold shop?", manager.getText("No_gold", "English"));
		Assert.Equal("Sounds/bgm_intro", manager.BgAudio.clip.name);
		Assert.True(manager.BgAudio.isPlaying);

		// Progress saved in one start of the program is what the next start loads.
		string folder = Directory.CreateTempSubdirectory().FullName;
		// With prefsFile set, PlayerPrefs written in one start are read by the next; the finally
		// block clears it and deletes the folder even when an assertion fails.
		EngineHost.prefsFile = Path.Combine(folder, "PlayerPrefs.txt");
		try
		{
			Play.Start();
			PlayerPrefs.SetInt("goldCount", 120);
			PlayerPrefs.SetInt("HighStage", 2);
			Play.Start();
			Assert.Equal(new[] { 120, 2 }, new[] { GameManager.Instance().goldCount, GameManager.Instance().HighStage });
			// HighStage 2 unlocks StageBtn2, so its popup opens for stage 2.
			Play.Run("tap StageBtn2", "wait 1");
			Assert.Equal("2", Play.Text("StagePopup/Child/Num"));
		}
		finally
		{
			EngineHost.prefsFile = null;
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void UnlockedStageOpensItsPopupAndLockedOneDoesNot()
	{
		PlayerPrefs.SetInt("HighScore_1", 1234);
		PlayerPrefs.SetInt("Star_1", 2);
		Play.Run("tap StageBtn1", "wait 1");
		Assert.Equal("1", Play.Text("StagePopup/Child/Num"));
		// The en-US culture set by Play.Start puts a comma in the thousands.
		Assert.Equal("1,234", Play.Text("StagePopup/Child/Score"));
		Assert.Equal("charSmallText1", Host.Objects("name_character").First().GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("enemyText1", Host.Objects("enemy_name").First().GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(Play.Active("Star/Star1") && Play.Active("Star/Star2"));
		Assert.False(Play.Active("Star/Star3"));

		// Stage 2 is locked while HighStage is 1, so its button opens nothing and CurrentStage
		// stays 1.
		Play.Run("tap StagePopup/Close", "tap StageBtn2");
		Assert.False(Play.Active("StagePopup"));
		Assert.Equal(1, GameManager.Instance().CurrentStage);
	}

	[Fact]
	public void CharacterPanelOpensOnCurrentCharacterAndArrowsBrowse()
	{
		GameManager.Instance().char_num = 2;
		GameManager.Instance().charPurchase = 3;
		PlayerPrefs.SetInt("Char2PwrUpgrade", 3);
		Play.Run("tap Character");
		Assert.Equal("charText2", Host.Objects("CharText").First().GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("3", Play.Text("Level/pwr"));
		// The cost is 70 times 1.12 for each level above 1, truncated: 70 × 1.2544 = 87.8, shown
		// as 87.
		Assert.Equal(((int)(70 * Mathf.Pow(1.12f, 2))).ToString(), Play.Text("PwrUpgrade/Cost"));
		// The bar fill at level 3 is 3.5 × 1.03³ / 30, about 0.1275.
		Assert.Equal(3.5f * Mathf.Pow(1.03f, 3) / 30, Host.Objects("PwrBar/current").First().GetComponent<UISprite>().fillAmount, 4);
		Assert.True(Play.Active("navi/Left") && Play.Active("navi/Right"));

		Play.Run("tap Left");
		Assert.Equal("charText1", Host.Objects("CharText").First().GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("50", Play.Text("HpUpgrade/Cost"));
		// Left hides on character 1 and Right on character 4.
		Assert.False(Play.Active("navi/Left"));
		Play.Run("tap Right", "tap Right", "tap Right");
		Assert.Equal("charText4", Host.Objects("CharText").First().GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(Play.Active("navi/Right"));
		// With charPurchase 3, Cha2 shows unlocked, while Cha3 and Cha4 still show lock costs of
		// 30 and 80.
		Assert.False(Play.Active("Cha2/Lock"));
		Assert.Equal("30", Play.Text("Cha3/Lock/Cost"));
		Assert.Equal("80", Play.Text("Cha4/Lock/Cost"));
	}

	[Fact]
	public void UpgradeSpendsGoldOrAsksForMore()
	{
		Play.Wallet(120, 0);
		// The HP upgrade from level 1 costs 50: gold goes from 120 to 70, and the next cost is 50
		// × 1.11 truncated, 55.
		Play.Run("tap Character", "tap HpUpgrade", "wait 4");
		Assert.Equal("2", Play.Text("Level/hp"));
		Assert.Equal(2, PlayerPrefs.GetInt("Char1HpUpgrade", 1));
		Assert.Equal(70, PlayerPrefs.GetInt("goldCount"));
		Assert.Equal("70", Play.Text("SelectChar/Child/Gold"));
		Assert.Equal(((int)(50 * 1.11f)).ToString(), Play.Text("HpUpgrade/Cost"));

		// The first AiUpgrade spends 50 of the 70 gold; the second cannot be paid, so the No_gold
		// popup opens.
		Play.Run("tap AiUpgrade", "tap AiUpgrade", "wait 0.5");
		Assert.Equal(20, GameManager.Instance().goldCount);
		Assert.Equal("No_gold", Popup());
		// Yes on No_gold opens the shop on its gold tab.
		Play.Run("tap YesNoPopUp/Yes");
		Assert.False(Play.Active("YesNoPopUp"));
		Assert.True(Play.Active("GoldTap/Child"));
		Assert.False(Play.Active("RubyTap/Child"));

		// Character 2 is not owned while charPurchase is 1, so its power upgrade only warns;
		// GetInt's default of 1 stands for a level never saved.
		Play.Run("tap Character", "tap Right", "tap PwrUpgrade");
		Assert.Equal(GameManager.Instance().getText("Unlock_char", "English"), Play.Text("WarninPopUp/Text"));
		Assert.Equal(1, PlayerPrefs.GetInt("Char2PwrUpgrade", 1));
	}

	// The key of the text that the open YesNoPopUp shows.
	static string Popup()
	{
		// Falls back to the raw text, so an unknown message shows up in the failed assertion.
		string text = Play.Text("YesNoPopUp/Text");
		foreach (string key in new[] { "Buy_char", "No_ruby", "No_gold" })
			if (GameManager.Instance().getText(key, "English") == text) return key;
		return text;
	}

	[Fact]
	public void ChooseOwnedCharacterOnly()
	{
		GameManager.Instance().charPurchase = 3;
		Play.Run("tap StageBtn1", "tap Character", "tap Right", "tap Choose");
		// With charPurchase 3, character 2 is owned, so Choose saves it, closes the panel, and the
		// stage popup shows its small name.
		Assert.Equal(2, PlayerPrefs.GetInt("char_num"));
		Assert.False(Play.Active("SelectChar"));
		Assert.Equal("charSmallText2", Host.Objects("name_character").First().GetComponent<SpriteRenderer>().sprite.name);

		// Character 3 is not owned: Choose warns and char_num stays 2.
		Play.Run("tap Character", "tap Right", "tap Choose");
		Assert.True(Play.Active("SelectChar/WarninPopUp"));
		Assert.Equal(2, GameManager.Instance().char_num);
		Play.Run("tap WarninPopUp/Ok", "wait 0.1");
		Assert.False(Play.Active("WarninPopUp"));
	}

	[Fact]
	public void UnlockCharacterWithRubies()
	{
		Play.Wallet(0, 15);
		Play.Run("tap Character", "tap Cha2/Lock");
		// Unlocking Cha2 takes 10 of the 15 rubies and moves charPurchase from 1 to 3.
		Assert.Equal("Buy_char", Popup());
		Play.Run("tap YesNoPopUp/Yes");
		Assert.Equal(5, PlayerPrefs.GetInt("rubyCount"));
		Assert.Equal(3, PlayerPrefs.GetInt("charPurchase"));
		Assert.False(Play.Active("Cha2/Lock") || Play.Active("Cha2/Chain"));

		Play.Run("tap Cha3/Lock", "tap YesNoPopUp/Yes", "wait 0.5");
		// Cha3 costs 30 rubies, more than the 5 left, so nothing is bought, and Yes leads to the
		// ruby tab.
		Assert.Equal("No_ruby", Popup());
		Assert.Equal(3, GameManager.Instance().charPurchase);
		Assert.True(Play.Active("Cha3/Lock"));
		Play.Run("tap YesNoPopUp/Yes");
		Assert.True(Play.Active("RubyTap/Child"));
	}

	[Fact]
	public void ItemShopSellsItemsForGold()
	{
		Play.Wallet(400, 0);
		Play.Run("tap ItemShop");
		Assert.Equal("150", Play.Text("ItemBuytBtn/Price"));
		Assert.Equal("Light", Play.Text("ItemName"));
		Play.Run("tap Item5");
		// Item5 is a passive item priced 220, described by the Attack_des text.
		Assert.Equal("220", Play.Text("ItemBuytBtn/Price"));
		Assert.Equal(GameManager.Instance().getText("Attack_des", "English"), Play.Text("Description"));
		Assert.True(Play.Active("item_passive"));
		Assert.False(Play.Active("item_active"));

		// Buying leaves 400 − 220 = 180 gold; a second purchase would need 220, so No_gold shows
		// and the count stays 1.
		Play.Run("tap ItemBuytBtn", "wait 4");
		Assert.Equal(1, PlayerPrefs.GetInt("Item5"));
		Assert.Equal("1", Play.Text("Item5/Num"));
		Assert.Equal("180", Play.Text("Item_Popup/Child/Gold"));
		Play.Run("tap ItemBuytBtn");
		Assert.Equal("No_gold", Popup());
		Assert.Equal(1, PlayerPrefs.GetInt("Item5"));
	}

	[Fact]
	public void GoldShopSellsGoldForRubies()
	{
		Play.Wallet(0, 40);
		// gold2 trades 30 of the 40 rubies for 3,500 gold; gold3 costs more than the 10 left.
		Play.Run("tap Shop", "tap gold2/Buy", "wait 4");
		Assert.Equal(3500, PlayerPrefs.GetInt("goldCount"));
		Assert.Equal(10, PlayerPrefs.GetInt("rubyCount"));
		Assert.Equal("3,500", Play.Text("Shop_Popup/Child/Gold"));
		Play.Run("tap gold3/Buy");
		Assert.Equal("No_ruby", Popup());
		Assert.Equal(10, GameManager.Instance().rubyCount);
	}

	[Fact]
	public void RubyShopBuysThroughBillingThatAnswersUnpaid()
	{
		StringWriter android = new StringWriter();
		System.Console.SetOut(android);
		Play.Run("tap Shop", "tap RubyTap");
		Assert.Equal("180", Play.Text("ruby4/get"));
		Assert.Equal("14.99", Play.Text("ruby4/price"));
		Assert.Equal("dollar", Host.Objects("ruby4/dollar").First().GetComponent<UI2DSprite>().sprite2D.name);

		// Billing logs the product name; by default the purchase is not paid, so no rubies arrive
		// and the Waiting screen is gone.
		Play.Run("tap ruby2/Buy", "wait 1");
		Assert.Contains("[android] BILLING battlepang_32rubies", android.ToString());
		Assert.False(Play.Active("Waiting"));
		Assert.Equal(0, GameManager.Instance().rubyCount);

		// payNextPurchase makes one purchase pay out 32 rubies; the buy after it is unpaid again.
		com.unity3d.player.UnityPlayerActivity.payNextPurchase = true;
		Play.Run("tap ruby2/Buy", "wait 4");
		Assert.Equal(32, PlayerPrefs.GetInt("rubyCount"));
		Assert.Equal("32", Play.Text("Shop_Popup/Child/Ruby"));
		Assert.False(Play.Active("Waiting"));
		Play.Run("tap ruby2/Buy", "wait 1");
		Assert.Equal(32, GameManager.Instance().rubyCount);

		// After the culture changes to ko-KR, switching tabs redraws ruby4's price in won, 16,500.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ko-KR");
		Play.Run("tap GoldTap", "tap RubyTap");
		Assert.Equal("16,500", Play.Text("ruby4/price"));
		Assert.Equal("won", Host.Objects("ruby4/dollar").First().GetComponent<UI2DSprite>().sprite2D.name);
	}

	[Fact]
	public void WorldMapButtonsReachAndroidAndOpenPanels()
	{
		StringWriter android = new StringWriter();
		System.Console.SetOut(android);
		// The achievements and Rank buttons log their Android calls with the argument 0.
		Play.Run("tap achievements", "tap Rank");
		Assert.Contains("[android] achievements 0", android.ToString());
		Assert.Contains("[android] leaderboard 0", android.ToString());
		Play.Run("tap Setting");
		Assert.True(Play.Active("Option"));
		Play.Run("tap Option/Close", "tap Shop");
		Assert.False(Play.Active("Option"));
		// Shop opens on its gold tab.
		Assert.True(Play.Active("GoldTap/Child"));
		Play.Run("tap Shop_Popup/Close", "tap ItemShop", "tap Item_Popup/Close");
		Assert.False(Play.Active("Shop_Popup") || Play.Active("Item_Popup"));
	}

	[Fact]
	public void StageStartShowsLoadingThenLoadsTheBattle()
	{
		Play.Run("tap StageBtn1");
		Host.Objects("StagePopup/Child/Start").First().SendMessage("OnClick", null);
		// Frames are stepped at 1/30 s until the Loading screen shows; the Shop level is still
		// loaded then, and a further 0.1 s brings in Game.
		for (int frame = 0; frame < 20 && !Play.Active("UI Root/Loading"); frame++) EngineHost.Frame(1f / 30);
		Assert.True(Play.Active("UI Root/Loading"));
		Assert.Equal("Shop", Application.loadedLevelName);
		Play.Run("wait 0.1");
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(Play.Active("GameScene"));
	}
}
