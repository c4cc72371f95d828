/*
 * xUnit tests that play stage battles end to end through Play and the host, then check UI labels,
 * saved PlayerPrefs and the GameScene's hero and monster. The constructor gives every test a fresh
 * start, and Dispose fails the test if any script recorded an error. The board helpers find tiles
 * by their point and read their cell type. Battle enters stage 1 and, when rows are given,
 * overwrites every tile's type so the board is known. Commands such as wait move the game on, so
 * each assertion depends on the delays run before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : System.IDisposable
{
	// Rows y = 0 (top) to 5: no match and one move, swapping (2,3) and (2,4) lines up three 7s on
	// row 3; the tiles above then fall into four 3s in column 0.
	static readonly string[] Planted = { "1234561", "3456123", "3612345", "7734561", "3476123", "3612345" };
	// No match and no move.
	static readonly string[] Stuck = { "1234561", "3456123", "5612345", "1234561", "3456123", "5612345" };

	public BattleTests() { Play.Start(); }

	// No script threw along the way.
	public void Dispose() { Assert.Equal(0, EngineHost.errors); }

	static GameScene Game() { return GameObject.Find("GameScene").GetComponent<GameScene>(); }

	/// <summary>
	/// Every tile is a "match" object; Cell calls this again on each lookup, so HasMatch rescans
	/// all 42 tiles for every cell it reads.
	/// </summary>
	static MatchItem[] Tiles() { return Host.Objects("match").Select(go => go.GetComponent<MatchItem>()).ToArray(); }

	/// <summary>
	/// First throws if no tile holds the point, so x must be 0 to 6 and y 0 to 5.
	/// </summary>
	static int Cell(int x, int y) { return Tiles().First(t => t.point.x == x && t.point.y == y).cell.cellType; }

	// Opens stage 1's battle and taps to start it; with rows given, lays them on the board.
	static GameScene Battle(params string[] rows)
	{
		Play.Run("tap StageBtn1", "tap Start", "wait 0.1", "tap TouchToStart");
		// The Where test ignores the tile itself: it keeps all tiles when rows are given and none
		// otherwise, which leaves the generated board as it is.
		foreach (MatchItem tile in Tiles().Where(t => rows.Length > 0))
			tile.cell.cellType = rows[tile.point.y][tile.point.x] - '0';
		return Game();
	}

	static bool HasMatch()
	{
		// Scans the 7 by 6 board for three equal cells in a row or column; the x < 5 and y < 4
		// guards keep x + 2 and y + 2 on the board. Empty cells of type 0 count like any other
		// type.
		for (int x = 0; x < 7; x++)
			for (int y = 0; y < 6; y++)
				if ((x < 5 && Cell(x, y) == Cell(x + 1, y) && Cell(x, y) == Cell(x + 2, y)) || (y < 4 && Cell(x, y) == Cell(x, y + 1) && Cell(x, y) == Cell(x, y + 2)))
					return true;
		return false;
	}

	[Fact]
	public void BattleStartUsesPassiveItemsAndBuildsABoardWithNoReadyMatch()
	{
		// Seeds saved counts: 2 of Item1, 1 of Item3, 1 of Item4 and 2 of Item6.
		foreach (int[] item in new[] { new[] { 1, 2 }, new[] { 3, 1 }, new[] { 4, 1 }, new[] { 6, 2 } })
			PlayerPrefs.SetInt("Item" + item[0], item[1]);
		Play.Run("tap StageBtn1", "tap Start", "wait 0.1");
		Assert.Equal("1", Play.Text("Intro/StageNum"));
		Assert.Equal("2", Play.Text("Active1/Child/Num"));
		// Active2 is hidden because no Item2 is owned.
		Assert.False(Play.Active("Active2"));
		Assert.Equal("1", Play.Text("Active3/Child/Num"));
		// Starting the battle takes one each of Item4 and Item6, from 1 to 0 and from 2 to 1,
		// while Item5 stays 0.
		Assert.Equal(new[] { 0, 0, 1 }, new[] { 4, 5, 6 }.Select(i => PlayerPrefs.GetInt("Item" + i)));
		PcControl pc = Game().pcControl;
		// These products are the stats the passive items must yield, compared to 4 decimal places,
		// or to 3 for MaxHP's larger value.
		Assert.Equal(1.03f * 1.2f, pc.HillPower, 4);
		Assert.Equal(2.5f * 1.03f, pc.AttackPower, 4);
		Assert.Equal(150 * 1.03f * 1.2f, pc.MaxHP, 3);

		Play.Run("tap TouchToStart");
		Assert.False(Play.Active("Intro") || Play.Active("VS") || Play.Active("TouchToStart"));
		Assert.Equal(42, Tiles().Length);
		Assert.False(HasMatch());
		// No tile is moved, so the drop in HP shows the monster attacking on its own within 5
		// seconds.
		Play.Run("wait 5");
		Assert.True(pc.HP < pc.MaxHP);
	}

	[Fact]
	public void SwapMatchesScoresAttacksCascadesAndSwapsBack()
	{
		GameScene game = Battle(Planted);
		NpcControl npc = game.npcControl;
		Transform touched = Tiles().First(t => t.point.x == 3 && t.point.y == 0).transform;
		Play.Run("wait 1.5", "touch 3 0", "wait 0.3");
		Assert.Equal(0, touched.localPosition.z);
		// Tiles two apart are not swapped: (0,0) and (2,0) keep Planted's 1 and 3.
		Play.Run("swap 0 0 2 0", "wait 1");
		Assert.Equal(new[] { 1, 3 }, new[] { Cell(0, 0), Cell(2, 0) });
		// An adjacent swap that makes no match is undone within the second, so (4,0) and (5,0)
		// still hold 5 and 6 and nothing is scored.
		Play.Run("swap 4 0 5 0", "wait 1");
		Assert.Equal(new[] { 5, 6 }, new[] { Cell(4, 0), Cell(5, 0) });
		Assert.Equal(0, game.GameScore);

		Play.Run("swap 2 3 2 4", "wait 0.6");
		Assert.Equal(300, game.GameScore);
		Play.Run("wait 0.4");
		// Three matched tiles deal three times AttackPower to the monster.
		Assert.Equal(npc.MaxHP - 3 * game.pcControl.AttackPower, npc.HP, 3);
		Play.Run("wait 0.3");
		Assert.Equal("1", Play.Text("combo/Num"));
		Play.Run("wait 3");
		// After the fall, (0,2) to (0,5) read 3, 3, 3, 3; the score is checked only as a lower
		// bound of 1,200.
		Assert.True(game.GameScore >= 300 + 500 + 400);
		// Seven matched tiles (3, then 4) at AttackPower each, less up to three monster heals of
		// HillPower, bound the monster's HP from above.
		Assert.True(npc.HP < npc.MaxHP - 7 * game.pcControl.AttackPower + 3 * npc.HillPower);
		Play.Run("wait 3");
		// By now every emptied cell is refilled and the settled board holds no ready match.
		Assert.True(Tiles().All(t => t.cell.cellType > 0));
		Assert.False(HasMatch());
	}

	[Fact]
	public void IdleBoardHintsAMoveAndStuckBoardIsRerolled()
	{
		Battle(Planted);
		Play.Run("wait 9.5");
		// The hint flags both tiles of the move at (0,3) and (0,4): that swap brings a 3 up under
		// the 3s at (0,1) and (0,2). Sorting the strings makes the order of tiles irrelevant.
		Assert.Equal(new[] { "0,3", "0,4" }, Tiles().Where(t => t.transform.Find("FlashEffect") != null).Select(t => t.point.x + "," + t.point.y).OrderBy(p => p));

		Play.Start();
		Battle(Stuck);
		Play.Run("wait 1.8");
		// With no move available, after 1.8 s every tile is emptied and hidden while the Shaking
		// object shows.
		Assert.True(Tiles().All(t => t.cell.cellType == 0 && !t.itemRenderer.enabled));
		Assert.True(Play.Active("Shaking"));
		Play.Run("wait 2");
		// Two seconds later the board is refilled and shown again, with no ready match.
		Assert.True(Tiles().All(t => t.cell.cellType > 0 && t.itemRenderer.enabled));
		Assert.False(HasMatch());
	}

	[Fact]
	public void MonsterHitsHeroBothHealAndHeroDeathLoses()
	{
		GameScene game = Battle();
		NpcControl npc = game.npcControl;
		PcControl pc = game.pcControl;
		npc.HP = npc.MaxHP - 50;
		Play.Run("wait 3");
		// Exactly one heal of HillPower lands in 3 s, and the monster's bar fill is HP over MaxHP.
		Assert.Equal(npc.MaxHP - 50 + npc.HillPower, npc.HP, 3);
		Assert.Equal(npc.HP / npc.MaxHP, Host.Objects("Monster/HealthBar/Fore").First().GetComponent<UISprite>().fillAmount, 3);
		Play.Run("wait 1.5");
		Assert.True(pc.HP < pc.MaxHP);

		// At 1 HP the next monster hit ends the game, and the player's bar then reads 0.
		pc.HP = 1;
		Play.Run("wait 5");
		Assert.True(GameManager.Instance().gameOver);
		Assert.Equal(0, Host.Objects("Player/HealthBar/Fore").First().GetComponent<UISprite>().fillAmount);
		Play.Run("wait 3");
		Assert.False(GameManager.Instance().userWin);
		Assert.True(Play.Active("Result/Child/lose") && Play.Active("Result/Child/again"));
		Assert.False(Play.Active("Result/Child/win") || Play.Active("Result/Child/next") || Play.Active("Result/Child/Ngui/Star"));
		// The again button restarts the battle at its TouchToStart screen.
		Play.Run("tap again", "wait 0.1");
		Assert.True(Play.Active("TouchToStart"));
	}

	[Fact]
	public void ItemsClearATypeStopHealingAndRefillTheHero()
	{
		// Adds to whatever counts are saved: one Item1, two Item2 and one Item3.
		foreach (int item in new[] { 1, 2, 2, 3 }) PlayerPrefs.SetInt("Item" + item, PlayerPrefs.GetInt("Item" + item) + 1);
		GameScene game = Battle(Planted);
		Play.Run("wait 1.5", "tap Active1");
		// Item1 is used at once: its button hides and its count falls from 1 to 0.
		Assert.False(Play.Active("Active1"));
		Assert.Equal(0, PlayerPrefs.GetInt("Item1"));
		// Touching (1,3), which holds a 7, picks that type; the swap after it changes nothing.
		Play.Run("touch 1 3", "swap 5 0 6 0");
		Assert.Equal(new[] { 6, 1 }, new[] { Cell(5, 0), Cell(6, 0) });
		Play.Run("wait 0.1");
		// Planted holds exactly three 7s, at (0,3), (1,3) and (2,4); clearing them scores 10 each,
		// 30 in all.
		Assert.Equal(10 * 3, game.GameScore);
		Assert.True(Tiles().Where(t => t.cell.cellType == 0).Select(t => t.point.x + "," + t.point.y).OrderBy(p => p).SequenceEqual(new[] { "0,3", "1,3", "2,4" }));

		NpcControl npc = game.npcControl;
		// Item2 goes from 2 to 1, curses the monster and starts a heal stop whose clock reads
		// 00:28 a second later.
		Play.Run("wait 2", "tap Active2", "wait 1");
		Assert.Equal("1", Play.Text("Active2/Child/Num"));
		Assert.True(Play.Active("Monster/Char/curse"));
		Assert.Equal("00:28", Play.Text("HealStop/Time"));
		npc.HP = npc.MaxHP - 50;
		Play.Run("wait 4");
		// With the curse on, the monster does not heal in 4 s.
		Assert.Equal(npc.MaxHP - 50, npc.HP, 3);

		game.pcControl.HP = 10;
		Play.Run("tap Active3");
		// Item3 refills the hero; the bound allows for one monster hit.
		Assert.True(game.pcControl.HP >= game.pcControl.MaxHP - npc.AttackPower);
		Assert.False(Play.Active("Active3"));
		Assert.Equal(new[] { 0, 1, 0 }, new[] { 1, 2, 3 }.Select(i => PlayerPrefs.GetInt("Item" + i)));
	}

	[Fact]
	public void PauseStopsTimeUntilResumeAndRestartsOrGoesHome()
	{
		GameScene game = Battle(Planted);
		Play.Run("wait 1.5", "swap 2 3 2 4", "pause", "resume", "tap pause_but_resume", "swap 4 0 5 0");
		Assert.Equal(new[] { 5, 6 }, new[] { Cell(4, 0), Cell(5, 0) });
		// Three ways open the pause popup: its button, the Escape key and the host's pause
		// command. Each sets timeScale to 0, so the hero loses no HP in 6 s, and the resume button
		// sets it back to 1.
		foreach (string pause in new[] { "tap Pause", "key Escape", "pause" })
		{
			Play.Run(pause);
			Assert.True(Play.Active("Pause_Popup"));
			Assert.Equal(0, Time.timeScale);
			float hp = game.pcControl.HP;
			Play.Run("wait 6");
			Assert.Equal(hp, game.pcControl.HP);
			Play.Run("tap pause_but_resume");
			Assert.False(Play.Active("Pause_Popup"));
			Assert.Equal(1, Time.timeScale);
		}
		// Restart reopens the battle and home loads the Shop level; both leave timeScale at 1.
		Play.Run("resume", "tap Pause", "tap pause_but_restart", "wait 0.1");
		Assert.True(Play.Active("TouchToStart"));
		Assert.Equal(1, Time.timeScale);
		Play.Run("tap Pause", "tap pause_but_home", "wait 0.1");
		Assert.Equal("Shop", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void WinShowsStarsScoreAndGoldAndUnlocksNextStage()
	{
		// Console output is captured to read the lines the game sends with an [android] prefix.
		System.IO.StringWriter android = new System.IO.StringWriter();
		System.Console.SetOut(android);
		GameScene game = Battle(Planted);
		// The monster dies on the first match; with the hero at half HP the result shows two stars
		// of three.
		game.npcControl.HP = 1;
		game.pcControl.HP = game.pcControl.MaxHP / 2;
		Play.Run("wait 1.5", "swap 2 3 2 4", "wait 8");
		Assert.True(GameManager.Instance().userWin);
		Assert.True(Play.Active("Result/Child/win") && Play.Active("Result/Child/next") && Play.Active("Result/Child/best"));
		Assert.True(Play.Active("Star/Star1") && Play.Active("Star/Star2"));
		Assert.False(Play.Active("Star/Star3"));
		// The shown score is GameScore plus 2 × 500, and gold is that over 150, rounded down: a
		// GameScore of 1,300 would show 2,300 and 15 gold.
		int score = game.GameScore + 2 * 500;
		Assert.Equal(score.ToString("#,##0"), Play.Text("Result/Child/Score"));
		Assert.Equal((score / 150).ToString(), Play.Text("Result/Child/GetGold"));
		Assert.Equal(score / 150, PlayerPrefs.GetInt("goldCount"));
		// Progress is saved: stage 2 unlocked, two stars, and GameScore without the added 1,000 as
		// stage 1's high score.
		Assert.Equal(2, PlayerPrefs.GetInt("HighStage"));
		Assert.Equal(2, PlayerPrefs.GetInt("Star_1"));
		Assert.Equal(game.GameScore, PlayerPrefs.GetInt("HighScore_1"));
		Assert.Contains("[android] achieve 1", android.ToString());
		Assert.Contains("[android] score " + game.GameScore, android.ToString());

		// next is clicked through SendMessage and then tapped by name; the intro that follows is
		// for stage 2.
		Host.Objects("Result/Child/next").First().SendMessage("OnClick", null);
		Play.Run("tap next", "wait 0.1");
		Assert.Equal("2", Play.Text("Intro/StageNum"));
		// The first Escape pauses and the second returns to the world map, where stage 2 now opens
		// its popup.
		Play.Run("key Escape", "key Escape", "tap StageBtn2");
		Assert.True(Play.Active("StagePopup"));
	}

	[Fact]
	public void EscapePausesThenLeavesBattleAndQuitsFromWorldMap()
	{
		Battle();
		// Each Escape goes one step back: the pause popup, then the Shop level with time running,
		// then quitting.
		Play.Run("key Escape");
		Assert.True(Play.Active("Pause_Popup"));
		Play.Run("key Escape");
		Assert.Equal("Shop", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.False(EngineHost.quit);
		Play.Run("key Escape");
		Assert.True(EngineHost.quit);
	}

	[Fact]
	public void SceneEffectsMoveAndRemoveThemselves()
	{
		Transform map = Host.Objects("WorldMap/Background").First().transform;
		float x = map.localPosition.x;
		Play.Run("wait 1");
		// The map scrolls left at 60 units a second; precision 0 allows for half a unit.
		Assert.Equal(x - 60, map.localPosition.x, 0);
		// Near its far end the map jumps back to between -10 and 0 within a tenth of a second.
		map.localPosition = new Vector3(-4799, 0, 0);
		Play.Run("wait 0.1");
		Assert.InRange(map.localPosition.x, -10, 0);

		Play.Run("tap StageBtn1");
		Host.Objects("StagePopup/Child/Start").First().SendMessage("OnClick", null);
		// Frames are stepped by hand at 1/30 s, at most 20, until the loading mark appears; one
		// more frame must turn it.
		for (int frame = 0; frame < 20 && !Play.Active("Loading/Mark"); frame++) EngineHost.Frame(1f / 30);
		Transform mark = Host.Objects("Loading/Mark").First().transform;
		EngineHost.Frame(1f / 30);
		Assert.NotEqual(Quaternion.identity, mark.localRotation);

		Transform vs = Host.Objects("VS").First().transform;
		float y = vs.position.y;
		// A Shaker on an object turned 180 degrees about y must keep it facing back, with forward
		// z below -0.99, while it shakes.
		GameObject turned = new GameObject("turned");
		turned.transform.rotation = Quaternion.Euler(0, 180, 0);
		turned.AddComponent<Shaker>();
		Play.Run("wait 0.5");
		Assert.True(vs.position.y < y);
		Assert.True((turned.transform.rotation * Vector3.forward).z < -0.99f);
		Battle(Planted);
		Play.Run("wait 1.5", "swap 2 3 2 4", "wait 0.6");
		GameObject[] explosions = Host.Objects("EffectArea/explosion").ToArray();
		// The three matched tiles each spawn an explosion under EffectArea, and 0.6 s later all of
		// them are gone.
		Assert.Equal(3, explosions.Length);
		Play.Run("wait 0.6");
		Assert.True(explosions.All(explosion => explosion == null));
	}
}
