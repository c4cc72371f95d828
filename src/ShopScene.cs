/*
 * Drives the world-map menu scene: the character select and upgrade popup, the item shop, the gold
 * and ruby shop tabs, and the stage preview popup, each opened and filled by button handlers that
 * receive the clicked GameObject. Gold, rubies, the chosen character and purchase flags are read
 * from and written to the GameManager singleton and mirrored into PlayerPrefs, so they persist.
 * Character, stat and item choices are worked out from GameObject names and from the child order
 * under the centered scroll grid. Ruby purchases go to native billing on Android and iPhone and to
 * a delayed simulated reply elsewhere, with a 30 second coroutine that reports an error.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class ShopScene:MonoBehaviour
{
	/// <summary>
	/// Set by SetCharStatus and then used by upgradeClick to build the PlayerPrefs upgrade keys, so
	/// SetCharStatus must run before any upgrade click.
	/// </summary>
	private int focused_char_num; // currently focused on character num
	
	public GameObject loading;

	/// <summary>
	/// Indexed by character number minus one, so it needs at least four entries for characters 1 to
	/// 4.
	/// </summary>
	public Sprite[] charText;
	public Sprite[] charSmallText;
	/// <summary>
	/// Indexed by stage number minus one in gotoStage.
	/// </summary>
	public Sprite[] enemyText;

	public GameObject Option;
	public GameObject SelectChar;
	public GameObject StagePopup;
	public GameObject Shop_Popup;
	public GameObject Item_Popup;
	public GameObject WorldMap;
	public GameObject ItemSelectBar;
	public Sprite GoldOn, GoldOff, RubyOn, RubyOff;
	public Sprite won, dollar;
	public Animator em_animator; // enemy animator
	public Animator animator;	// character animator
	public UICenterOnChild center;
	/// <summary>
	/// Children of the centered grid in hierarchy order; index i stands for character i + 1
	/// everywhere in this class.
	/// </summary>
	private List<Transform> ItemList;	// arrow in character selecting popup controller variables
	public CSVLoad RubyCsv;
	/// <summary>
	/// Ruby pack IDs; slot rubyN in the shop uses PID[N-1], and getrubycount maps an ID at index i
	/// to the CSV row "ruby" + (i+1)*1000.
	/// </summary>
	private string[] PID = { "battlepang_10rubies", "battlepang_32rubies","battlepang_55rubies","battlepang_180rubies","battlepang_700rubies"};

	void Awake(){
		
		RubyCsv = new CSVLoad("CSV/Ruby");
		GameManager.Instance().Bg_sound("Sounds/bgm_intro");
		ItemList = new List<Transform> ();
		// Records the grid children once, so characters added to the grid after Awake are not seen
		// by the arrow or selection code.
		for (int i = 0; i < center.transform.childCount; i++) {
			Transform item = center.transform.GetChild (i);
			ItemList.Add (item);
		}
	}
	/// <summary>
	/// Fills the character popup for characters 1 to 4: it sets the arrow visibility, the name
	/// sprite, and four stat bars with level labels and upgrade costs, each stat read from its own
	/// PlayerPrefs key.
	/// </summary>
	public void SetCharStatus(int _char_num){
		focused_char_num = _char_num;
		// The navi holder sits two levels above the centered grid, and its Left and Right children
		// are the paging arrows.
		Transform navi  = center.transform.parent.parent.Find ("navi");
		GameObject left = null, right = null;
		foreach (Transform child in navi) {
			if (child.gameObject.name == "Left")
				left = child.gameObject;
			else if (child.gameObject.name == "Right")
				right = child.gameObject;
		}
		right.SetActive(true);
		left.SetActive(true);
		// Hides the arrow pointing past either end of the list, so the left arrow is off on the
		// first character and the right arrow is off on the fourth.
		if (_char_num == 1)
			left.SetActive(false);
		else if (_char_num == 4)
			right.SetActive(false);
		SelectChar.transform.Find ("Child/CharText").GetComponent<SpriteRenderer> ().sprite = charText [_char_num - 1];
		// Divisors that turn each stat into a 0..1 bar fill; a character's stat at the level 30
		// cap, divided by the divisor, sets how full its max bar is.
		float standard = 1000;// hp
		float standard_pwr = 30;
		float standard_heal = 10;
		float standard_ai = 100;
		float hp = 0;
		float pwr = 0;
		float heal = 0;
		float ai = 0;

		int level;

		int n = _char_num;
		// Base stats per character; any other number leaves all four at zero, so every bar shows
		// empty.
		switch (n) {
			case 1: 
				hp = 150;
				pwr = 2.5f;
				heal = 1f;
				ai = 20;
				break;
			case 2: 
				hp = 170;
				pwr = 3.5f;
				heal = 1.5f;
				ai = 30;
				break;
			case 3: 
				hp = 220;
				pwr = 4.5f;
				heal = 2f;
				ai = 40;
				break;
			case 4: 
				hp = 300;
				pwr = 6f;
				heal = 4;
				ai = 35;
				break;
		}

		// HP UI
		level = PlayerPrefs.GetInt ("Char" + _char_num + "HpUpgrade", 1);
		SelectChar.transform.Find("Child/Level/hp").GetComponent<UILabel>().text = level.ToString ();
		// Each level adds 3 percent on top of the last; for character 1 the max bar is 150 *
		// 1.03^30 (about 2.427) / 1000 ≈ 0.364, and the current bar at level 1 is 150 * 1.03 /
		// 1000 ≈ 0.155.
		SelectChar.transform.Find("Child/HPBar/max").GetComponent<UISprite>().fillAmount = ( hp * Mathf.Pow(1.03f, 30)) / standard;
		SelectChar.transform.Find("Child/HPBar/current").GetComponent<UISprite>().fillAmount = ( hp * Mathf.Pow(1.03f, level) ) / standard;
		// The button is turned on first, so reopening the popup for a character below the cap
		// brings it back after an earlier character had hidden it.
		SelectChar.transform.Find("Child/HpUpgrade").gameObject.SetActive (true);

		// Level 30 is the cap, and the upgrade button is hidden from then on.
		if (level >= 30)
			SelectChar.transform.Find ("Child/HpUpgrade").gameObject.SetActive (false);
		else {
			UILabel cost = SelectChar.transform.Find ("Child/HpUpgrade/Cost").GetComponent<UILabel> ();	
			// The cost is written as a plain integer with no separators, because upgradeClick
			// parses this label straight back with int.Parse.
			cost.text = getNeededUpgradeGold(_char_num, level).ToString();
		}

		// PWR UI
		level = PlayerPrefs.GetInt ("Char" + _char_num + "PwrUpgrade", 1);
		SelectChar.transform.Find("Child/Level/pwr").GetComponent<UILabel>().text = level.ToString ();

		// For character 4 the max power bar is 6 * 2.427 / 30 ≈ 0.485.
		SelectChar.transform.Find("Child/PwrBar/max").GetComponent<UISprite>().fillAmount = ( pwr * Mathf.Pow(1.03f, 30)) / standard_pwr;
		SelectChar.transform.Find("Child/PwrBar/current").GetComponent<UISprite>().fillAmount = ( pwr * Mathf.Pow(1.03f, level) ) / standard_pwr;
		SelectChar.transform.Find("Child/PwrUpgrade").gameObject.SetActive (true);
		if (level >= 30)
			SelectChar.transform.Find ("Child/PwrUpgrade").gameObject.SetActive (false);
		else {
			UILabel cost = SelectChar.transform.Find ("Child/PwrUpgrade/Cost").GetComponent<UILabel> ();
			// The cost depends only on the character and the stat's level, so two stats at the
			// same level cost the same gold.
			cost.text = getNeededUpgradeGold(_char_num, level).ToString();
		}
		// HEAL UI
		level = PlayerPrefs.GetInt ("Char" + _char_num + "HealUpgrade", 1);
		SelectChar.transform.Find("Child/Level/heal").GetComponent<UILabel>().text = level.ToString ();
		// For character 4 the max heal bar is 4 * 2.427 / 10 ≈ 0.97, nearly full.
		SelectChar.transform.Find("Child/HealBar/max").GetComponent<UISprite>().fillAmount = ( heal * Mathf.Pow(1.03f, 30)) / standard_heal;
		SelectChar.transform.Find("Child/HealBar/current").GetComponent<UISprite>().fillAmount = ( heal * Mathf.Pow(1.03f, level) ) / standard_heal;
		SelectChar.transform.Find("Child/HealUpgrade").gameObject.SetActive (true);
		if (level >= 30)
			SelectChar.transform.Find ("Child/HealUpgrade").gameObject.SetActive (false);
		else {
			UILabel cost = SelectChar.transform.Find ("Child/HealUpgrade/Cost").GetComponent<UILabel> ();
			cost.text = getNeededUpgradeGold(_char_num, level).ToString();
		}
		// AI UI
		level = PlayerPrefs.GetInt ("Char" + _char_num + "AiUpgrade", 1);
		SelectChar.transform.Find("Child/Level/ai").GetComponent<UILabel>().text = level.ToString ();
		// For character 3 the max AI bar is 40 * 2.427 / 100 ≈ 0.971.
		SelectChar.transform.Find("Child/AiBar/max").GetComponent<UISprite>().fillAmount = ( ai * Mathf.Pow(1.03f, 30)) / standard_ai;
		SelectChar.transform.Find("Child/AiBar/current").GetComponent<UISprite>().fillAmount = ( ai * Mathf.Pow(1.03f, level) ) / standard_ai;
		SelectChar.transform.Find("Child/AiUpgrade").gameObject.SetActive (true);
		if (level >= 30)
			SelectChar.transform.Find ("Child/AiUpgrade").gameObject.SetActive (false);
		else {
			UILabel cost = SelectChar.transform.Find ("Child/AiUpgrade/Cost").GetComponent<UILabel>();
			cost.text = getNeededUpgradeGold(_char_num, level).ToString();
		}
	}

	// gold needed to raise a status of the character from the given level
	private int getNeededUpgradeGold(int _char_num, int level){
		int gold = 0;
		// Shifts the level down so a level 1 stat pays the base price: character 1 pays 50 at
		// level 1 and 50 * 1.11 = 55.5, truncated to 55, at level 2; character 4 at level 3 pays
		// 100 * 1.15^2 = 132.25, truncated to 132.
		level--;
		switch (_char_num) {
		case 1:
			gold = (int)(50 * Mathf.Pow(1.11f, level));
			break;
		case 2:
			gold = (int)(70 * Mathf.Pow(1.12f, level));
			break;
		case 3:
			gold = (int)(80 * Mathf.Pow(1.13f, level));
			break;
		case 4:
			gold = (int)(100 * Mathf.Pow(1.15f, level));
			break;
		}
		// A character number outside 1 to 4 gives 0 gold.
		return gold;
	}


	// upgrading each status; _char_num character's level should increase.
	void upgradeClick(GameObject obj){
		int nChar = 0;
		// Finds the centered grid child and turns its index into a 1-based character number; if
		// nothing matches, nChar stays 0.
		for (int i=0; i<ItemList.Count; i++) {
			if (ItemList [i] == center.centeredObject.transform) {
				nChar = i + 1;
				break;
			}	
		}
		// Checks the character's purchase bit, so character 3 tests bit value 4; with nChar 0 the
		// shift count -1 becomes 31 in C#, and the masked result can never be positive, so the
		// character counts as locked.
		if ((GameManager.Instance ().charPurchase & (1 << (nChar-1))) > 0 ) {
			int level = PlayerPrefs.GetInt ("Char" + focused_char_num + obj.name, 1);
			// The price comes from the Cost label filled by SetCharStatus, not from a fresh
			// calculation.
			int gold = int.Parse (obj.transform.Find ("Cost").GetComponent<UILabel> ().text);
			if (gold <= GameManager.Instance ().goldCount) {
				GameManager.Instance ().goldCount -= gold;
				PlayerPrefs.SetInt ("goldCount", GameManager.Instance ().goldCount);
				// The pre-increment stores the new level, and SetCharStatus then redraws the bars
				// and the next cost from it.
				PlayerPrefs.SetInt ("Char" + focused_char_num + obj.name, ++level);
				SelectChar.transform.Find ("Child/Gold").GetComponent<IncreasingNum> ().SetNum (GameManager.Instance ().goldCount);
				SetCharStatus (focused_char_num);
			} else { // no enough gold
				// The not-enough-gold popup is delayed 0.4 seconds through Invoke by method name.
				Invoke ("ShowNotEnoughGold",0.4f);
			}
		} else {
			// The warning is created only if no child named WarninPopUp already exists, so
			// repeated clicks do not stack warnings.
			if (SelectChar.transform.Find ("WarninPopUp") == null) {
				GameObject Warnin = (GameObject)Instantiate(Resources.Load ("Prefabs/WarninPopUp"));
				Warnin.name = "WarninPopUp";
				Warnin.GetComponentInChildren<UILabel>().text = GameManager.Instance().getText("Unlock_char",Application.systemLanguage.ToString());
				Warnin.transform.parent = SelectChar.transform;
				Warnin.transform.localScale = Vector3.one;
				Warnin.transform.localPosition = Vector3.zero;
			}
		}
	}
	public void gotoGame(GameObject obj){
		GameManager.Instance().NextScene = "Game";
		loading.SetActive (true);
	}
	/// <summary>
	/// For an owned centered character, it saves it as the current one, shows it attacking in the
	/// stage popup, and closes the select popup; for a locked one, it shows the unlock warning.
	/// </summary>
	public void choose_char(GameObject obj){ // set the next game character with the selected character. 
		int nChar = 0;
		
		for (int i=0; i<ItemList.Count; i++) {
			if (ItemList [i] == center.centeredObject.transform) {
				nChar = i + 1;
				break;
			}	
		}
		if ((GameManager.Instance ().charPurchase & (1 << (nChar-1))) > 0) {
			// PlayerPrefs is written only when the choice changes.
			if (GameManager.Instance ().char_num != nChar) {
				GameManager.Instance ().char_num = nChar;
				PlayerPrefs.SetInt ("char_num", nChar);
			}


			Animator anim = StagePopup.transform.Find ("Child/Char").GetComponent<Animator> ();
			// The animator controller is loaded by the path "Animator/Cha" + number + "_animator",
			// so every character needs a matching resource.
			anim.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("Animator/Cha" + nChar + "_animator");
			anim.CrossFade ("Attack", .1f);
			StagePopup.transform.Find ("Child/name_character").GetComponent<SpriteRenderer> ().sprite = charSmallText [nChar - 1];

			UIPopup uip = SelectChar.GetComponent<UIPopup> ();
			uip.onCloseClicked (SelectChar);


		} else {
			// if name popup already on, don't show.
			if (SelectChar.transform.Find ("WarninPopUp") == null) {
				GameObject Warnin = (GameObject)Instantiate(Resources.Load ("Prefabs/WarninPopUp"));
				// The name is set after the label here, but before the next Find check can run, so
				// duplicate detection works the same as in upgradeClick.
				Warnin.GetComponentInChildren<UILabel>().text = GameManager.Instance().getText("Unlock_char",Application.systemLanguage.ToString());				Warnin.name = "WarninPopUp";
				Warnin.transform.parent = SelectChar.transform;
				Warnin.transform.localScale = Vector3.one;
				Warnin.transform.localPosition = Vector3.zero;
			}
		}
	}
	/// <summary>
	/// Opens the character popup scrolled to the current character, then fills its stats and the
	/// currency labels.
	/// </summary>
	public void ChangeChar(GameObject obj){	//Load character status 
		SelectChar.SetActive (true);
		UIScrollView Scroll = NGUITools.FindInParents<UIScrollView> (center.transform.gameObject);
		UIGrid Grid = center.transform.GetComponent<UIGrid> ();
		// Scrolling happens only when char_num is between 1 and the grid count; otherwise the
		// scroll position is left as it was.
		if (GameManager.Instance ().char_num > 0 && GameManager.Instance ().char_num < ItemList.Count + 1) {
			// Moves the panel left by (char_num - 1) cell widths and shifts clipOffset.x by the
			// same amount, so the clipped view stays over the same item; for character 3 both are
			// two cell widths, and Recenter then snaps to that child.
			Scroll.transform.localPosition = new Vector3 (-1 * Grid.cellWidth * (GameManager.Instance ().char_num - 1), ItemList [0].localPosition.y, ItemList [0].localPosition.z);
			Vector2 offset = Scroll.GetComponent<UIPanel> ().clipOffset;
			offset.x = Grid.cellWidth * (GameManager.Instance ().char_num - 1);
			Scroll.GetComponent<UIPanel> ().clipOffset = offset;
			center.Recenter ();
		}

		SetCharStatus (GameManager.Instance ().char_num);
		SelectChar.transform.Find ("Child/Ruby").GetComponent<UILabel> ().text = GameManager.Instance ().rubyCount.ToString ("#,##0");
		// The "#,##0" format adds group separators, so 12345 shows as 12,345.
		SelectChar.transform.Find ("Child/Gold").GetComponent<UILabel> ().text = GameManager.Instance ().goldCount.ToString ("#,##0");
	}

	/// <summary>
	/// Moves the selection bar onto the clicked item and shows that item's name, description, price
	/// and active or passive panel.
	/// </summary>
	public void Item_Select(GameObject obj){ 	// shop scene, item arrow..
		ItemSelectBar.transform.localPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y, ItemSelectBar.transform.localPosition.z);
		UILabel item_price = ItemSelectBar.transform.parent.Find ("ItemBuytBtn/Price").GetComponent<UILabel> ();
		UILabel itemName = ItemSelectBar.transform.parent.Find ("ItemName").GetComponent<UILabel>();
		UILabel description = ItemSelectBar.transform.parent.Find ("Description").GetComponent<UILabel>();
		// The item number is the text after the first four characters of the button name, so a
		// button named Item5 gives 5.
		int nItem = int.Parse (obj.name.Substring (4));
		
		GameObject active = ItemSelectBar.transform.parent.Find ("item_active").gameObject;
		GameObject passive = ItemSelectBar.transform.parent.Find ("item_passive").gameObject;
		active.SetActive (false);
		passive.SetActive (false);
		// Items 1 to 3 show the active panel and items 4 to 6 show the passive one.
		if (nItem > 3) {
			passive.SetActive (true);
		} else {
			active.SetActive (true);
		}
		// The bar's name holds the selected item number, and Item_Buy reads it back from there.
		ItemSelectBar.name = nItem.ToString ();
		switch (nItem) {
		case 1:
			itemName.text = GameManager.Instance().getText("Light",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Light_des",Application.systemLanguage.ToString());
			break;
		case 2:
			itemName.text = GameManager.Instance().getText("Prevention",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Prevention_des",Application.systemLanguage.ToString());
			break;
		case 3:
			itemName.text = GameManager.Instance().getText("Portion",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Portion_des",Application.systemLanguage.ToString());
			break;
		case 4:
			itemName.text = GameManager.Instance().getText("Heal",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Heal_des",Application.systemLanguage.ToString());
			break;
		case 5:
			itemName.text = GameManager.Instance().getText("Attack",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Attack_des",Application.systemLanguage.ToString());
			break;
		case 6:
			itemName.text = GameManager.Instance().getText("Health",Application.systemLanguage.ToString());
			description.text = GameManager.Instance().getText("Health_des",Application.systemLanguage.ToString());
			break;
		}
		item_price.text = getItemPrice(nItem);
	}
	/// <summary>
	/// Gold price per item as display text with separators, so 2000 becomes "2,000"; an unknown
	/// index gives "0".
	/// </summary>
	private string getItemPrice(int index){
		int itemcost = 0;
		switch (index) {
		case 1:
			itemcost = 150;
			break;
		case 2:
			itemcost = 500;
			break;
		case 3:
			itemcost = 2000;
			break;
		case 4:
			itemcost = 200;
			break;
		case 5:
			itemcost = 220;
			break;
		case 6:
			itemcost = 250;
			break;
		}
		return itemcost.ToString("#,##0");
	}
	public void Item_Buy(GameObject obj){ // shop scene, item buy button clicked.
		// Commas are stripped before parsing, because getItemPrice formats with separators:
		// "2,000" becomes 2000.
		int cost = int.Parse (ItemSelectBar.transform.parent.Find ("ItemBuytBtn/Price").GetComponent<UILabel> ().text.Replace (",", string.Empty));
		if (cost <= GameManager.Instance ().goldCount) {
			GameManager.Instance ().goldCount -= cost;
			PlayerPrefs.SetInt ("goldCount", GameManager.Instance ().goldCount);
			// Item counts start at 0 when no key exists, unlike character stat levels, which start
			// at 1.
			int level = PlayerPrefs.GetInt ("Item" + ItemSelectBar.name, 0);
			
			PlayerPrefs.SetInt ("Item" + ItemSelectBar.name, ++level);
			// Updates only the counter label of the bought item, found as "Item" + number +
			// "/Num".
			UILabel label = ItemSelectBar.transform.parent.Find ("Item" + ItemSelectBar.name + "/Num").GetComponent<UILabel>();
			label.text = level.ToString();
			Item_Popup.transform.Find ("Child/Gold").GetComponent<IncreasingNum> ().SetNum (GameManager.Instance ().goldCount);
		} else {
			ShowNotEnoughGold ();
		}
	}

	/// <summary>
	/// Opens the item shop with item 1 already selected, and shows the owned count of all six
	/// items.
	/// </summary>
	public void show_Item_Popup(GameObject obj){ // for item and gold popup, item initial screen
		Item_Popup.SetActive (true);
		// Resets the stored selection to item 1, so a purchase made before any Item_Select click
		// buys item 1.
		ItemSelectBar.name = "1";
		Vector3 vector = new Vector3 (ItemSelectBar.transform.parent.Find ("Item1").localPosition.x, ItemSelectBar.transform.parent.Find ("Item1").localPosition.y, ItemSelectBar.transform.localPosition.z);
		ItemSelectBar.transform.localPosition = vector;
		UILabel item_price = ItemSelectBar.transform.parent.Find ("ItemBuytBtn/Price").GetComponent<UILabel> ();
		UILabel itemName = ItemSelectBar.transform.parent.Find ("ItemName").GetComponent<UILabel>();
		UILabel description = ItemSelectBar.transform.parent.Find ("Description").GetComponent<UILabel>();
		GameObject active = ItemSelectBar.transform.parent.Find ("item_active").gameObject;
		GameObject passive = ItemSelectBar.transform.parent.Find ("item_passive").gameObject;
		active.SetActive (true);
		passive.SetActive (false);
		item_price.text = getItemPrice (1);
		itemName.text = GameManager.Instance().getText("Light",Application.systemLanguage.ToString());
		description.text = GameManager.Instance().getText("Light_des",Application.systemLanguage.ToString());

		Item_Popup.transform.Find ("Child/Ruby").GetComponent<UILabel> ().text = GameManager.Instance ().rubyCount.ToString ("#,##0");
		Item_Popup.transform.Find ("Child/Gold").GetComponent<UILabel> ().text = GameManager.Instance ().goldCount.ToString ("#,##0");
		// Loops i from 1 to 6, one pass for each item slot Item1 to Item6.
		for (int i = 1; i < 7; i++) {
			int itemlevel = PlayerPrefs.GetInt ("Item" + i, 0);
			UILabel label = ItemSelectBar.transform.parent.Find ("Item" + i + "/Num").GetComponent<UILabel> ();
			label.text = itemlevel.ToString ();
		}
	}

	public void show_gold_Popup(GameObject obj){
		// The flag picks which tab show_shop_Popup draws and which branch buy_button_click takes.
		goldfirst = true;
		show_shop_Popup ();
	}
	public void show_ruby_Popup(GameObject obj){
		goldfirst = false;
		show_shop_Popup ();
	}
	/// <summary>
	/// Turns a billing product ID into the ruby count from the CSV: the third ID in PID maps to row
	/// "ruby3000", and an ID not in the list falls back to row "ruby1000".
	/// </summary>
	public int getrubycount(string pid){
		int rubycount = 1000;
		for (int i = 0; i < 5; i++) {
			if (pid.Equals (PID [i])) {
				rubycount = (i + 1) * 1000;
				break;
			}
		}
		// int.Parse throws if the CSV cell is not a plain integer.
		int ruby = int.Parse(RubyCsv.Get ("ruby" + rubycount, "count"));
		return ruby;

	}


	/// <summary>
	/// Closes the item, stage and character popups, then opens the shop on the tab chosen by
	/// goldfirst.
	/// </summary>
	public void show_shop_Popup(){
		Item_Popup.SetActive (false);
		StagePopup.SetActive (false);
		SelectChar.SetActive (false);
		Shop_Popup.SetActive (true);
		Shop_Popup.transform.Find ("Child/Ruby").GetComponent<UILabel> ().text = GameManager.Instance ().rubyCount.ToString ("#,##0");
		Shop_Popup.transform.Find ("Child/Gold").GetComponent<UILabel> ().text = GameManager.Instance ().goldCount.ToString ("#,##0");
		if (goldfirst) {
			// setting gold tab 			
			Vector3 load = Shop_Popup.transform.Find ("Child/GoldTap").transform.localPosition;
			// The chosen tab gets z -5 and the other gets z -2, which swaps their depth; the
			// on/off sprites and the shown tab content follow the same choice.
			Shop_Popup.transform.Find ("Child/GoldTap").transform.localPosition = new Vector3 (load.x, load.y, -5);
			Vector3 load1 = Shop_Popup.transform.Find ("Child/RubyTap").transform.localPosition;
			Shop_Popup.transform.Find ("Child/RubyTap").transform.localPosition = new Vector3 (load1.x, load1.y, -2);
			Shop_Popup.transform.Find ("Child/GoldTap/Child").gameObject.SetActive(true);
			Shop_Popup.transform.Find ("Child/GoldTap").GetComponent<UI2DSprite> ().sprite2D = GoldOn;
			// setting ruby tap 
			Shop_Popup.transform.Find ("Child/RubyTap/Child").gameObject.SetActive (false);
			Shop_Popup.transform.Find ("Child/RubyTap").GetComponent<UI2DSprite> ().sprite2D = RubyOff;

		} else {
			Vector3 load = Shop_Popup.transform.Find ("Child/GoldTap").transform.localPosition;
			Shop_Popup.transform.Find ("Child/GoldTap").transform.localPosition = new Vector3 (load.x, load.y, -2);
			Vector3 load1 = Shop_Popup.transform.Find ("Child/RubyTap").transform.localPosition;
			Shop_Popup.transform.Find ("Child/RubyTap").transform.localPosition = new Vector3 (load1.x, load1.y, -5);
			Shop_Popup.transform.Find ("Child/GoldTap/Child").gameObject.SetActive(false);
			Shop_Popup.transform.Find ("Child/GoldTap").GetComponent<UI2DSprite> ().sprite2D = GoldOff;
			Shop_Popup.transform.Find ("Child/RubyTap/Child").gameObject.SetActive (true);
			// Rows ruby1 to ruby5 take their counts from the CSV rows ruby1000 to ruby5000.
			for (int i = 1; i < 6; i++) {
				Shop_Popup.transform.Find ("Child/RubyTap/Child/ruby" + i + "/get").GetComponent<UILabel> ().text = RubyCsv.Get ("ruby" + i * 1000, "count");
			}
			Shop_Popup.transform.Find ("Child/RubyTap").GetComponent<UI2DSprite> ().sprite2D = RubyOn;
			// Korean system language shows the won sprite and the Kor_price column; every other
			// language shows the dollar sprite and the Eng_price column.
			if (Application.systemLanguage.ToString() != "Korean") {
				for (int i = 1; i < 6; i++) {
					Shop_Popup.transform.Find ("Child/RubyTap/Child/ruby" + i + "/dollar").GetComponent<UI2DSprite> ().sprite2D = dollar;
					Shop_Popup.transform.Find ("Child/RubyTap/Child/ruby" + i + "/price").GetComponent<UILabel> ().text = RubyCsv.Get ("ruby" + i * 1000, "Eng_price");
				}
			} else {
				for (int i = 1; i < 6; i++) {
					Shop_Popup.transform.Find ("Child/RubyTap/Child/ruby" + i + "/dollar").GetComponent<UI2DSprite> ().sprite2D = won;
					Shop_Popup.transform.Find ("Child/RubyTap/Child/ruby" + i + "/price").GetComponent<UILabel> ().text = RubyCsv.Get ("ruby" + i*1000, "Kor_price");
				}
			}
			
		}
		return;
	}
	/// <summary>
	/// True when the gold tab is active; it is set by show_gold_Popup, show_ruby_Popup and the Shop
	/// button.
	/// </summary>
	private bool goldfirst = true;
	public void buy_button_click(GameObject obj){ // for both gold and ruby meanin, shop buy.
		// The pack number is the text after the first four characters of the parent row's name, so
		// a row named ruby3 gives 3, which picks PID[2].
		int nRuby = int.Parse (obj.transform.parent.name.Substring (4));
		if (goldfirst) {
			// On the gold tab each row trades rubies for gold: the price label is the ruby cost
			// and the get label is the gold received, both parsed with commas stripped.
			string buy_gold = obj.transform.parent.Find ("get").GetComponent<UILabel> ().text.Replace (",", string.Empty);
			string buy_ruby = obj.transform.parent.Find ("price").GetComponent<UILabel> ().text.Replace (",", string.Empty);
			// Trades only when the ruby balance covers the cost, then saves and redraws both
			// balances.
			if (GameManager.Instance ().rubyCount >= int.Parse (buy_ruby)) {
				GameManager.Instance ().goldCount += int.Parse (buy_gold);
				GameManager.Instance ().rubyCount -= int.Parse (buy_ruby);
				PlayerPrefs.SetInt ("goldCount", GameManager.Instance ().goldCount);
				Shop_Popup.transform.Find ("Child/Gold").GetComponent<IncreasingNum> ().SetNum (GameManager.Instance ().goldCount);
				PlayerPrefs.SetInt ("rubyCount", GameManager.Instance ().rubyCount);
				Shop_Popup.transform.Find ("Child/Ruby").GetComponent<IncreasingNum> ().SetNum (GameManager.Instance ().rubyCount);
			} else {
				ShowNotEnoughRuby ();
			}
		}else {
			// The ruby tab shows a waiting overlay and starts a 30 second timeout before the
			// billing request goes out.
			Shop_Popup.transform.Find ("Waiting").gameObject.SetActive (true);

			StartCoroutine (InAppTimeout(30));
			// Outside Android and iPhone, a fake billing reply for the same ID is sent after 2
			// seconds, so the flow can be tried in the editor.
			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
			{
				StartCoroutine (getfakeFromPhone (2f, PID [nRuby-1]));
			}
			else
			{
				GameManager.Instance().ToMobileNative ("BILLING", PID [nRuby-1]);
			}
		}
	}
	/// <summary>
	/// After the delay it passes "BILLING|" + the product ID to FromNative, in the same message
	/// form InAppTimeout uses for its error.
	/// </summary>
	private IEnumerator getfakeFromPhone(float delayTime, string value){
		yield return new WaitForSeconds (delayTime);
		GameManager.Instance ().FromNative ("BILLING|" + value);
		StopCoroutine ("InAppTimeout");
	}
	/// <summary>
	/// After the delay it sends "BILLING|error" to FromNative.
	/// </summary>
	private IEnumerator InAppTimeout(float delayTime){
		yield return new WaitForSeconds (delayTime);
		GameManager.Instance ().FromNative ("BILLING|error");
	}

	public void ShowNotEnoughRuby(){
		// The popup is parented under the object found by the name WorldMap, and only one
		// YesNoPopUp is created there at a time.
		if (GameObject.Find("WorldMap").transform.Find ("YesNoPopUp") == null) {
			GameObject YNPopup = (GameObject)Instantiate(Resources.Load ("Prefabs/YesNoPopUp"));
			YNPopup.name = "YesNoPopUp";
			YNPopup.transform.parent = GameObject.Find ("WorldMap").transform;
			YNPopup.transform.localScale = Vector3.one;
			YNPopup.transform.localPosition = Vector3.zero;
			UIPopup popup = YNPopup.GetComponent<UIPopup> ();
			YNPopup.GetComponentInChildren<UILabel>().text = GameManager.Instance().getText("No_ruby",Application.systemLanguage.ToString());
			popup.popupType = UIPopupType.NOT_ENOUGH_RUBY;
			// Answering yes reopens the shop on the ruby tab.
			popup.OnYesCallback = this.show_ruby_Popup;
			popup.objectdestoy = true;
		}
	}
	public void ShowNotEnoughGold(){
		if (GameObject.Find("WorldMap").transform.Find ("YesNoPopUp") == null) {
			GameObject YNPopup = (GameObject)Instantiate(Resources.Load ("Prefabs/YesNoPopUp"));
			YNPopup.name = "YesNoPopUp";
			YNPopup.transform.parent = GameObject.Find ("WorldMap").transform;
			YNPopup.transform.localScale = Vector3.one;
			YNPopup.transform.localPosition = Vector3.zero;
			UIPopup popup = YNPopup.GetComponent<UIPopup> ();
			YNPopup.GetComponentInChildren<UILabel>().text = GameManager.Instance().getText("No_gold",Application.systemLanguage.ToString());
			// Answering yes opens the shop on the gold tab.
			popup.OnYesCallback = this.show_gold_Popup;
			popup.objectdestoy = true;
		}
	}
	public void gotoStage(GameObject obj){ 	// go to stage selected.
		// The stage number is the text after the button name's first eight characters; stages
		// above HighStage are ignored.
		int stageNum = int.Parse (obj.name.Substring (8));
		if (stageNum <= GameManager.Instance().HighStage) {
			GameManager.Instance().CurrentStage = stageNum;
			StagePopup.SetActive (true);
			// The character and enemy animators load by number, so each stage needs an
			// "Animator/em_" + stage + "_animator" resource.
			animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("Animator/Cha" + GameManager.Instance().char_num + "_animator");
			animator.CrossFade ("Attack", .1f);
			StagePopup.transform.Find ("Child/name_character").GetComponent<SpriteRenderer>().sprite = charSmallText[GameManager.Instance().char_num-1];
			em_animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> ("Animator/em_"+GameManager.Instance().CurrentStage +"_animator");
			em_animator.CrossFade ("Attack", .1f);


			StagePopup.transform.Find("Child/enemy_name").GetComponent<SpriteRenderer>().sprite=enemyText[GameManager.Instance().CurrentStage-1];
			StagePopup.transform.Find ("Child/Num").GetComponent<UILabel> ().text = stageNum.ToString ();
			int Ingamescore = PlayerPrefs.GetInt ("HighScore_"+GameManager.Instance().CurrentStage, 0);
			StagePopup.transform.Find ("Child/Score").GetComponent<UILabel> ().text = Ingamescore.ToString ("#,##0");
			GameObject Star = StagePopup.transform.Find ("Child/Star").gameObject;
			GameObject Star1 = Star.transform.Find ("Star1").gameObject;
			// All three stars are hidden first, so a stage with fewer stars does not keep stars
			// from the last stage shown.
			Star1.SetActive (false);
			GameObject Star2 = Star.transform.Find ("Star2").gameObject;
			Star2.SetActive (false);
			GameObject Star3 = Star.transform.Find ("Star3").gameObject;
			Star3.SetActive (false);
			// A saved star count of 0, or anything outside 1 to 3, leaves all stars hidden.
			int ScoreCount = PlayerPrefs.GetInt ("Star_" + stageNum, 0);
			 
			if (ScoreCount == 1) {
				StartCoroutine (DoStar(.5f, Star1));
			} else if (ScoreCount == 2) {

				// The stars appear one after another at 0.5, 0.7 and 0.9 seconds.
				StartCoroutine (DoStar(.5f, Star1));
				StartCoroutine (DoStar(.7f, Star2));
			}else if(ScoreCount == 3){
				StartCoroutine (DoStar(.5f, Star1));
				StartCoroutine (DoStar(.7f, Star2));
				StartCoroutine (DoStar(.9f, Star3));
			}
		}
	}
	/// <summary>
	/// Shows the star after the delay at scale 50, then tweens it to 100 over 0.5 seconds with an
	/// elastic ease-out, so it pops in.
	/// </summary>
	private IEnumerator DoStar(float delayTime, GameObject g){
		yield return new WaitForSeconds (delayTime);
		g.SetActive (true);
		g.transform.localScale = new Vector3 (50, 50, 1);
		HOTween.To(g.transform, .5f, new TweenParms().Prop("localScale", new Vector3(100, 100, 1)).Ease(EaseType.EaseOutElastic));
	}
	/// <summary>
	/// Hides the clicked button's parent, closing whatever popup the button sits in.
	/// </summary>
	public void InActiveParent(GameObject obj){
		obj.transform.parent.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Dispatches by button name; achievements and Rank go to native calls with argument "0", Shop
	/// opens the gold tab, and Setting shows the options object.
	/// </summary>
	public void WorldMapBtnClick(GameObject obj){ // World map, Side upper buttons;  leader, achievment and option, shop.
		switch (obj.name) {
		case "achievements":
			GameManager.Instance().ToMobileNative("achievements", "0");
			break;
		case "Rank":
			GameManager.Instance().ToMobileNative("leaderboard", "0");
			break;
		case "Shop":
			goldfirst = true;
			show_shop_Popup ();
			break;
		case "Setting":
			Option.SetActive (true);
			break;
		}
	}
	/// <summary>
	/// Moves the centered item one step left or right without wrapping; at either end the click
	/// does nothing.
	/// </summary>
	public void ArrowClick(GameObject obj){
		
		switch (obj.name) {
		case "Right":
			for (int i=0; i<ItemList.Count; i++) {
				if (ItemList [i] == center.centeredObject.transform) {
					if (i < ItemList.Count - 1) {
						center.CenterOn (ItemList [i + 1]);
					} 
					break;
				}	
			}
			break;
		case "Left":
			for (int i=0; i<ItemList.Count; i++) {
				if (ItemList [i] == center.centeredObject.transform) {
					if (i > 0) {
						center.CenterOn (ItemList [i - 1]);
					}
					break;
				}	
			}
			break;
		}
	}
}
