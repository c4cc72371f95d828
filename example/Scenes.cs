// The host's part, as the Unity editor would hold it: the Shop and Game scenes and the prefabs, with
// the objects, names, components and inspector fields that the scripts look up. Art is blank.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// BuildGame reads its prefabs through Resources.Load. The prefabs must therefore be registered
	/// through Build by the time the Game scene loads.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Shop", BuildShop);
		EngineHost.RegisterScene("Game", BuildGame);
		EngineHost.Build(BuildPrefabs);
	}

	/// <summary>
	/// Every object in the scenes is made here: a new GameObject under a parent, at a local
	/// position, and inactive when it is a panel that scripts open later.
	/// </summary>
	static GameObject Node(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// When counting is set, an IncreasingNum is added to the label.
	/// </summary>
	static UILabel Label(string name, Transform parent, string text = "0", bool counting = false)
	{
		UILabel label = Node(name, parent).AddComponent<UILabel>();
		label.text = text;
		if (counting) label.gameObject.AddComponent<IncreasingNum>();
		return label;
	}

	static GameObject Sprite2D(string name, Transform parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = Node(name, parent, x, y, active);
		go.AddComponent<UI2DSprite>();
		return go;
	}

	// A button as the inspector wires it: a sprite whose NGUIBtn (or, the other kind, SendClickEvent)
	// sends message to target.
	static GameObject Button(string name, Transform parent, GameObject target, string message, float x = 0, float y = 0, bool clickEvent = false)
	{
		GameObject go = Sprite2D(name, parent, x, y);
		if (clickEvent)
		{
			SendClickEvent click = go.AddComponent<SendClickEvent>();
			click.target = target;
			click.message = message;
			return go;
		}
		NGUIBtn btn = go.AddComponent<NGUIBtn>();
		btn.target = target;
		btn.message = message;
		return go;
	}

	static SpriteRenderer Renderer(string name, Transform parent)
	{
		return Node(name, parent).AddComponent<SpriteRenderer>();
	}

	/// <summary>
	/// A blank sprite carries only its name, which show prints in brackets.
	/// </summary>
	static Sprite Blank(string name) { return new Sprite { name = name }; }

	static Sprite[] Blanks(string prefix, int count)
	{
		Sprite[] sprites = new Sprite[count];
		// Names are numbered from 1: Blanks("tile", 3) gives tile1, tile2 and tile3 at indices 0
		// to 2.
		for (int i = 0; i < count; i++) sprites[i] = Blank(prefix + (i + 1));
		return sprites;
	}

	static GameObject Effect(string path, float delay, bool sprite = false)
	{
		// The object takes the last part of the path as its name: "Prefabs/star3" becomes "star3".
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		// Each effect destroys itself after its delay through DelayDestroy; combo lasts 1.6 s and
		// most others 0.5 s or 0.8 s.
		go.AddComponent<DelayDestroy>().delayTime = delay;
		if (sprite) go.AddComponent<SpriteRenderer>().sprite = Blank(go.name);
		EngineHost.RegisterPrefab(path, go);
		return go;
	}

	static void BuildPrefabs()
	{
		// A board tile is a MatchItem with a BoxCollider and two child renderers, "item" and
		// "outline".
		GameObject match = new GameObject("match");
		match.AddComponent<MatchItem>();
		match.AddComponent<BoxCollider>();
		Renderer("item", match.transform);
		Renderer("outline", match.transform);
		EngineHost.RegisterPrefab("Prefabs/match", match);

		Effect("Prefabs/explosion", 0.5f);
		// The combo and score effects each carry a "Num" label under them.
		Label("Num", Effect("Prefabs/combo", 1.6f).transform);
		Label("Num", Effect("Prefabs/score", 0.8f).transform);
		// These are seven star effects, star1 to star7, one for each slot of starEffectPrefabs in
		// BuildGame.
		for (int i = 1; i <= 7; i++) Effect("Prefabs/star" + i, 0.8f);
		for (int i = 1; i <= 4; i++) Effect("Prefabs/Cha" + i + "_slash", 0.5f);
		Effect("Prefabs/em_slash", 0.5f);
		Effect("Prefabs/blood", 0.5f);
		Effect("Prefabs/FlashEffect", 0.5f);
		Effect("Prefabs/geus_light", 0.5f, true);

		// There are two popup prefabs, registered under these exact names.
		foreach (string kind in new string[] { "YesNoPopUp", "WarninPopUp" })
		{
			GameObject popup = new GameObject(kind);
			UIPopup uiPopup = popup.AddComponent<UIPopup>();
			// objectdestoy is set, so closing a popup made from these prefabs destroys it instead
			// of hiding it.
			uiPopup.objectdestoy = true;
			Label("Text", popup.transform, "");
			if (kind == "YesNoPopUp")
			{
				// Yes and No target the popup itself, and UIPopup handles their messages; the
				// warning popup has only Ok.
				Button("Yes", popup.transform, popup, "onYesClicked", -100, -100);
				Button("No", popup.transform, popup, "onCloseClicked", 100, -100);
			}
			else Button("Ok", popup.transform, popup, "onCloseClicked", 0, -100);
			EngineHost.RegisterPrefab("Prefabs/" + kind, popup);
		}
	}

	/// <summary>
	/// Prefab adds "Prefabs/" to the path, so Prefab("match") loads what BuildPrefabs registered as
	/// "Prefabs/match".
	/// </summary>
	static GameObject Prefab(string path) { return (GameObject)Resources.Load("Prefabs/" + path); }

	static GameObject Loading(Transform parent)
	{
		// The loading overlay starts inactive, and its Mark child spins through Rotator.
		GameObject loading = Sprite2D("Loading", parent, 0, 0, false);
		loading.AddComponent<Loading>();
		Sprite2D("Mark", loading.transform).AddComponent<Rotator>();
		return loading;
	}

	static void BuildShop()
	{
		GameObject sceneObject = new GameObject("ShopScene");
		ShopScene shop = sceneObject.AddComponent<ShopScene>();
		// UI Root has no parent, so it is a root object, as is ShopScene.
		Transform root = Node("UI Root", null).transform;
		GameObject map = Node("WorldMap", root);
		shop.WorldMap = map;
		shop.loading = Loading(root);

		// The background gets a BG_Move speed of -60.
		Sprite2D("Background", map.transform).AddComponent<BG_Move>()._speed = -60;
		// Twenty stage buttons lie at x = -900 + i*80, so StageBtn1 is at -820 and StageBtn20 at
		// 700. All of them send gotoStage to ShopScene.
		for (int i = 1; i <= 20; i++) Button("StageBtn" + i, map.transform, sceneObject, "gotoStage", -900 + i * 80, 0);
		foreach (string name in new string[] { "achievements", "Rank", "Shop", "Setting" })
			Button(name, map.transform, sceneObject, "WorldMapBtnClick");
		Button("Character", map.transform, sceneObject, "ChangeChar");
		Button("ItemShop", map.transform, sceneObject, "show_Item_Popup");

		// There are four character sprites in each array and twenty enemy sprites, as many as
		// there are stage buttons.
		shop.charText = Blanks("charText", 4);
		shop.charSmallText = Blanks("charSmallText", 4);
		shop.enemyText = Blanks("enemyText", 20);
		shop.GoldOn = Blank("GoldOn"); shop.GoldOff = Blank("GoldOff");
		shop.RubyOn = Blank("RubyOn"); shop.RubyOff = Blank("RubyOff");
		shop.won = Blank("won"); shop.dollar = Blank("dollar");

		// Stage popup
		GameObject stage = shop.StagePopup = Node("StagePopup", map.transform, 0, 0, false);
		Transform child = Node("Child", stage.transform).transform;
		// The Animators sit on the Char and Enemy renderers inside the stage popup's Child.
		shop.animator = Renderer("Char", child).gameObject.AddComponent<Animator>();
		shop.em_animator = Renderer("Enemy", child).gameObject.AddComponent<Animator>();
		Renderer("name_character", child);
		Renderer("enemy_name", child);
		Label("Num", child);
		Label("Score", child);
		Transform stars = Node("Star", child).transform;
		for (int i = 1; i <= 3; i++) Sprite2D("Star" + i, stars);
		Button("Start", child, sceneObject, "gotoGame");
		Button("Character", child, sceneObject, "ChangeChar");
		// This Close sits directly on StagePopup, not on its Child.
		Button("Close", stage.transform, sceneObject, "InActiveParent");

		// Character panel
		GameObject select = shop.SelectChar = Node("SelectChar", map.transform, 0, 0, false);
		// This UIPopup keeps objectdestoy false, so the Close button below, which targets select,
		// hides the panel.
		select.AddComponent<UIPopup>();
		child = Node("Child", select.transform).transform;
		Renderer("CharText", child);
		Transform levels = Node("Level", child).transform;
		foreach (string stat in new string[] { "Hp", "Pwr", "Heal", "Ai" })
		{
			// The level labels are named in lower case: hp, pwr, heal and ai.
			Label(stat.ToLower(), levels);
			// Only "Hp" upper-cases to "HP", so the bars are named HPBar, PwrBar, HealBar and
			// AiBar, each with a max and a current UISprite.
			Transform bar = Node(stat.ToUpper() == "HP" ? "HPBar" : stat + "Bar", child).transform;
			Node("max", bar).AddComponent<UISprite>();
			Node("current", bar).AddComponent<UISprite>();
			// Each stat has an Upgrade button with a Cost label under it, and all four send
			// upgradeClick.
			Label("Cost", Button(stat + "Upgrade", child, sceneObject, "upgradeClick").transform);
		}
		Label("Ruby", child, "0", true);
		Label("Gold", child, "0", true);
		Button("Choose", child, sceneObject, "choose_char");
		Button("Close", child, select, "onCloseClicked");
		GameObject scroll = Node("Scroll", child);
		scroll.AddComponent<UIScrollView>();
		scroll.AddComponent<UIPanel>();
		GameObject grid = Node("Grid", scroll.transform);
		// The cell width of 400 matches the spacing of the character cards, (i - 1) * 400, which
		// gives 0, 400, 800 and 1200.
		grid.AddComponent<UIGrid>().cellWidth = 400;
		shop.center = grid.AddComponent<UICenterOnChild>();
		grid.AddComponent<CenterEvent>();
		for (int i = 1; i <= 4; i++)
		{
			GameObject cha = Sprite2D("Cha" + i, grid.transform, (i - 1) * 400);
			cha.AddComponent<CharLock>();
			// The Lock button targets its own card, so unlockClick goes to that card's CharLock.
			Label("Cost", Button("Lock", cha.transform, cha, "unlockClick").transform);
			Sprite2D("Chain", cha.transform);
		}
		Transform navi = Node("navi", child).transform;
		// Both arrows send the same ArrowClick message and differ only by name and by x position.
		Button("Left", navi, sceneObject, "ArrowClick", -300);
		Button("Right", navi, sceneObject, "ArrowClick", 300);

		// Item shop
		GameObject item = shop.Item_Popup = Node("Item_Popup", map.transform, 0, 0, false);
		child = Node("Child", item.transform).transform;
		Label("Ruby", child, "0", true);
		Label("Gold", child, "0", true);
		Transform items = Node("Items", child).transform;
		// Six item buttons lie at x = 120 to 720, each with a "Num" label.
		for (int i = 1; i <= 6; i++) Label("Num", Button("Item" + i, items, sceneObject, "Item_Select", i * 120).transform);
		shop.ItemSelectBar = Sprite2D("ItemSelectBar", items);
		Label("Price", Button("ItemBuytBtn", items, sceneObject, "Item_Buy").transform);
		Label("ItemName", items, "");
		Label("Description", items, "");
		Sprite2D("item_active", items);
		Sprite2D("item_passive", items);
		Button("Close", item.transform, sceneObject, "InActiveParent");

		// Gold and ruby shop
		GameObject store = shop.Shop_Popup = Node("Shop_Popup", map.transform, 0, 0, false);
		child = Node("Child", store.transform).transform;
		Label("Ruby", child, "0", true);
		Label("Gold", child, "0", true);
		// The two arrays pair by index: gold1 shows "1,000" with price "10", and gold5 shows
		// "80,000" with price "550".
		string[] goldGet = { "1,000", "3,500", "6,000", "20,000", "80,000" };
		string[] goldPrice = { "10", "30", "50", "150", "550" };
		// The gold packs hang under GoldTap/Child and the ruby packs under RubyTap/Child, so a
		// path lookup needs the parent to tell the two Child nodes apart.
		Transform packs = Node("Child", Button("GoldTap", child, sceneObject, "show_gold_Popup").transform).transform;
		for (int i = 1; i <= 5; i++)
		{
			Transform pack = Node("gold" + i, packs).transform;
			Label("get", pack, goldGet[i - 1]);
			Label("price", pack, goldPrice[i - 1]);
			Button("Buy", pack, sceneObject, "buy_button_click");
		}
		packs = Node("Child", Button("RubyTap", child, sceneObject, "show_ruby_Popup").transform).transform;
		for (int i = 1; i <= 5; i++)
		{
			Transform pack = Node("ruby" + i, packs).transform;
			// The ruby pack labels keep the default text "0".
			Label("get", pack);
			Label("price", pack);
			Sprite2D("dollar", pack);
			Button("Buy", pack, sceneObject, "buy_button_click");
		}
		// The Waiting node starts inactive, with a "Waiting..." label.
		Label("Waiting", Node("Waiting", store.transform, 0, 0, false).transform, "Waiting...");
		Button("Close", store.transform, sceneObject, "InActiveParent");

		GameObject option = shop.Option = Node("Option", map.transform, 0, 0, false);
		Button("Close", option.transform, sceneObject, "InActiveParent");
	}

	static void BuildGame()
	{
		GameObject sceneObject = new GameObject("GameScene");
		GameScene game = sceneObject.AddComponent<GameScene>();
		// The board uses seven tile sprites, tile1 to tile7, and three backgrounds.
		game.sprites = Blanks("tile", 7);
		game.background = Blanks("background", 3);
		game.matchItemPrefab = Prefab("match");
		game.explosionPrefab = Prefab("explosion");
		game.comboPrefab = Prefab("combo");
		game.scorePrefab = Prefab("score");
		game.starEffectPrefabs = new GameObject[7];
		// Index i holds "star" + (i + 1), so starEffectPrefabs[0] is star1.
		for (int i = 0; i < 7; i++) game.starEffectPrefabs[i] = Prefab("star" + (i + 1));

		// The board, from (0,0) right and down; the UI lies far above it, so no widget covers a tile.
		GameObject panel = game.panel = Node("Panel", null);
		Renderer("Background", panel.transform);
		GameObject puzzle = game.puzzle = Node("Puzzle", panel.transform);
		game.grid = Node("Grid", puzzle.transform);
		game.effectArea = Node("EffectArea", puzzle.transform).transform;
		// Shaking starts inactive at (306, -255) under Panel.
		game.shaking = Sprite2D("Shaking", panel.transform, 306, -255, false);

		// Player and Monster stand at y 600, on either side of x 0.
		GameObject player = Node("Player", panel.transform, -200, 600);
		PcControl pc = game.pcControl = player.AddComponent<PcControl>();
		pc.slashEffect = new GameObject[4];
		// Index i holds Cha(i + 1)_slash, one slash effect per character.
		for (int i = 0; i < 4; i++) pc.slashEffect[i] = Prefab("Cha" + (i + 1) + "_slash");
		pc.bloodEffect = Prefab("blood");
		GameObject monster = Node("Monster", panel.transform, 200, 600);
		NpcControl npc = game.npcControl = monster.AddComponent<NpcControl>();
		npc.slashEffect = Prefab("em_slash");
		npc.bloodEffect = Prefab("blood");
		foreach (GameObject fighter in new GameObject[] { player, monster })
		{
			// Each fighter gets a Char renderer with an Animator, an inactive child named potion
			// for the player or curse for the monster, and a HealthBar with Middle and Fore
			// UISprites.
			GameObject character = Renderer("Char", fighter.transform).gameObject;
			character.AddComponent<Animator>();
			Sprite2D(fighter == player ? "potion" : "curse", character.transform, 0, 0, false);
			GameObject bar = Node("HealthBar", fighter.transform);
			bar.AddComponent<HealthBar>();
			Node("Middle", bar.transform).AddComponent<UISprite>();
			Node("Fore", bar.transform).AddComponent<UISprite>();
		}

		Transform ui = Node("UI Root", null, 0, 2000).transform;
		game.loading = Loading(ui);
		game.ScoreNum = Label("ScoreNum", ui, "0", true);
		// The HealStop panel starts inactive, and its Time label, starting at "00:00", is given to
		// the monster as hillStopTime.
		npc.hillStopTime = Label("Time", Node("HealStop", ui, 0, 0, false).transform, "00:00");
		Button("Pause", ui, sceneObject, "pauseClick", 500, 0);
		game.activeItem = new GameObject[3];
		for (int i = 1; i <= 3; i++)
		{
			// The three active item buttons lie at x 120, 240 and 360, each with a Num label under
			// a Child node.
			game.activeItem[i - 1] = Button("Active" + i, ui, sceneObject, "ActiveClick", i * 120, -200);
			Label("Num", Node("Child", game.activeItem[i - 1].transform).transform);
		}

		Transform intro = Node("Intro", ui).transform;
		game.stagenum = Label("StageNum", intro);
		Sprite2D("VS", ui, 0, 200).AddComponent<Shaker>();
		// This button uses SendClickEvent instead of NGUIBtn.
		Button("TouchToStart", ui, sceneObject, "StartGame", 0, -400, true);

		GameObject pause = game._pause = Node("Pause_Popup", ui, 0, 0, false);
		Sprite2D("darkbg", pause.transform).AddComponent<SpongeBg>();
		foreach (string name in new string[] { "pause_but_home", "pause_but_restart", "pause_but_resume" })
			Button(name, pause.transform, sceneObject, "PauseCallback", 0, 0, true);

		GameObject resultPanel = game._result = Node("Result", ui, 0, 0, false);
		Result result = resultPanel.AddComponent<Result>();
		result.gameScript = game;
		// The result panel shares the game's loading overlay instead of having its own.
		result.loading = game.loading;
		Transform child = Node("Child", resultPanel.transform).transform;
		result.wintext = Sprite2D("win", child);
		result.losetext = Sprite2D("lose", child);
		result.besttext = Sprite2D("best", child);
		result.currentscore = Label("Score", child, "0", true);
		result.highscore = Label("HighScore", child);
		result.getgold = Label("GetGold", child, "0", true);
		Transform stars = Node("Star", Node("Ngui", child).transform).transform;
		for (int i = 1; i <= 3; i++) Sprite2D("Star" + i, stars);
		result.again = Button("again", child, resultPanel, "gotoAgain");
		result.next = Button("next", child, resultPanel, "gotoNext");
		// Home, like again and next, targets the result panel itself, but it is not stored on
		// Result.
		Button("home", child, resultPanel, "gotoMain");
	}
}
