/*
 * Runs a match-3 battle on a 7 by 6 grid where clearing tiles makes the player character hit a
 * monster that attacks back on a random timer. Start fills the cell grid without ready-made
 * matches, and StartGame builds one MatchItem per cell, drops the grid in and starts the monster
 * loop. A press and a drag to a side neighbour swap two tiles; CheckMatch3Tile then clears
 * matches, scores them and starts FillEmpty, which refills and calls it again, so cascades repeat
 * until none remain. ReadyGameTurn then reopens input, queues a hint, or reshuffles when no swap
 * can match. The isDoing flag blocks input for the whole chain.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameScene : MonoBehaviour
{
	/// <summary>
	/// Grid size: x runs over the 7 columns (first cells index), y over the 6 rows (second index).
	/// </summary>
	private const int tileWidth = 7;
	private const int tileHeight = 6;

	public const int cellScale = 100;

	/// <summary>
	/// Tiles sit 102 units apart but are scaled to 100, leaving a small gap; a tile's local
	/// position is (x * 102, y * -102), so row 0 is the top row and y grows downward.
	/// </summary>
	public const int cellWidth = 102;

	public const int cellHeight = 102;

	

	public GameObject loading;
	public Sprite[] sprites;
	public Sprite[] background;
	public UILabel ScoreNum;
	public GameObject _pause;
	public GameObject _result;
	public GameObject grid;
	public GameObject puzzle;
	public GameObject panel;
	public GameObject shaking;
	public GameObject matchItemPrefab;
	public GameObject explosionPrefab;
	public GameObject comboPrefab;
	public GameObject scorePrefab;
	public Transform effectArea;
	public GameObject[] starEffectPrefabs;
	public GameObject[] activeItem;
	public UILabel stagenum;


	/// <summary>
	/// The logical board, indexed [x, y]; tiles holds the MatchItem views, each keeping its own
	/// cell and point, and FindTile links the two by point.
	/// </summary>
	private Cell[,] cells = new Cell[tileWidth, tileHeight];
	private List<MatchItem> tiles;
    MatchItem curTile;

	public PcControl pcControl;
	public NpcControl npcControl;

    /// <summary>
    /// isDoing is true while a swap, clear, refill or reshuffle is running and ignores input;
    /// ReadyGameTurn clears it. zeus_Down marks power-up 1 as armed.
    /// </summary>
    private bool isDoing;
    private bool zeus_Down;
	/// <summary>
	/// True during a reshuffle, so AttackPlayer skips its attack; mouseDown lets a single press
	/// make at most one swap.
	/// </summary>
	private bool shakingStart;
	private bool mouseDown;

	/// <summary>
	/// The two points of the hint swap found by checkMatchExist, with their cell types after the
	/// swap.
	/// </summary>
	Dictionary<TilePoint, int> Hintstack;

	/// <summary>
	/// Counts cascade clears since the last player swap; it is paid out as a bonus and reset once
	/// the board settles.
	/// </summary>
	private int ComboCount;
	public int GameScore;


	/// <summary>
	/// Rerolls every cell until FindMatch finds nothing, then sets each tile's sprite from its new
	/// type and shows it again, since the reshuffle hid them all. Called at the end of
	/// ReadyGameTurn's reshuffle sequence.
	/// </summary>
	public void shakeTileGrid() 
	{
		while(true)
		{
			for(int x = 0; x < tileWidth; x ++)
			{
				for(int y = 0; y < tileHeight; y ++)
				{
					cells[x,y].SetRandomTile();
				}
			}
			Dictionary<TilePoint,int> stack = FindMatch(cells);
			if(stack.Count < 1) break;
		}
		for(int x = 0; x < tileWidth; x ++)
		{
			for(int y = 0; y < tileHeight; y ++)
			{
				MatchItem tile = FindTile(new TilePoint(x, y));
				Sprite sprite = sprites[cells[x,y].cellType - 1];

				tile.itemRenderer.sprite = tile.oulineRenderer.sprite = sprite;
				tile.itemRenderer.enabled = true;
				
			}
		}
		StartPuzzle();
	}



	/// <summary>
	/// Moves the grid up by 300 and tweens it back to where it was with an elastic ease, so its
	/// resting place does not change. ReadyGameTurn is invoked after 1.2 s, before the 1.5 s drop
	/// ends.
	/// </summary>
	public void StartPuzzle()
	{
		grid.transform.localPosition = grid.transform.localPosition + new Vector3(0, 300, 0);
		Vector3 endpos = new Vector3(grid.transform.localPosition.x, grid.transform.localPosition.y - 300, grid.transform.localPosition.z);
		TweenParms tparms = new TweenParms().Prop("localPosition", endpos).Ease(EaseType.EaseOutElastic, .4f, .6f);
		Invoke("ReadyGameTurn", 1.2f);
		HOTween.To(grid.transform, 1.5f, tparms);
	}

	/// <summary>
	/// Returns every cell that is part of a run of at least three equal, non-empty types, keyed by
	/// point with its type; duplicates are skipped, so a cell in two runs is listed once. Any match
	/// adds at least three points.
	/// </summary>
	private Dictionary<TilePoint, int> FindMatch(Cell[,] cells)
	{
		Dictionary<TilePoint, int> stack = new Dictionary<TilePoint, int>();
		for (int x = 0; x < tileWidth; x ++) 
		{
			for(int y=0; y<tileHeight; y++)
			{
				Cell P = cells[x,y];
				
				//공백이면 스킵
				if(P.IsEmpty) continue;

				// Counts equal cells after P along y, looking at most two cells ahead, so this
				// branch marks a run of exactly three starting at P. Example: types at
				// (2,1),(2,2),(2,3) all 4 gives a count of 2, and points y=1..3 are added.
				int aXcount = 0;
				var tX = y + 1;
				for(; tX <= Mathf.Min(tileHeight-1, y+2) ; tX++)
				{
					if(cells[x, tX].IsEmpty || P.cellType != cells[x, tX].cellType) 
					{
						break;
					}
					aXcount ++; 
				}

				if(aXcount >= 2)
				{
					// tX stopped one past the last equal cell, so stepping back gives the run's
					// end.
					tX = Mathf.Min(tileHeight-1, tX - 1);
					for(var i = y; i <= tX; i++){
						if(!stack.ContainsKey(new TilePoint(x, i)))
							stack.Add(new TilePoint(x, i), cells[x, i].cellType);
					}
				}
				

				// Counts equal cells after P along x, looking up to three cells ahead, so a run of
				// three or four starting at P is added. Longer runs are also covered by the later
				// starting cells.
				int aYcount = 0;
				var tY = x + 1;
				for(; tY <= Mathf.Min(tileWidth-1, x+3) ; tY ++)
				{
					if(cells[tY, y].IsEmpty || P.cellType != cells[tY, y].cellType) 
					{
						break;
					}
					aYcount ++;
				}

				if(aYcount >= 2)
				{
					tY = Mathf.Min(tileWidth-1, tY - 1);
					for(var i = x; i <= tY; i++){
						if(!stack.ContainsKey(new TilePoint(i, y)))
							stack.Add(new TilePoint(i, y), cells[i, y].cellType);
					}	
				}

			}

		}
		return stack;
	}

	/// <summary>
	/// Linear search over all tiles by point; returns null if no tile has it.
	/// </summary>
	private MatchItem FindTile(TilePoint point)
	{
        foreach(MatchItem tile in tiles)
		{
			if (tile.point.Equals(point)) return tile;
		}

        return null;
	}

	/// <summary>
	/// Casts a ray from each touch, or from the mouse when there is no touch, up to 10 units, and
	/// returns the tile whose GameObject the ray hit. With several touches, the last touch that hit
	/// a tile wins; null if none did.
	/// </summary>
	MatchItem FindTileForTouch()
	{
		//touch 좌표 >> Physics.Raycast >> 그 위치에 있는 vMatchItem
		MatchItem item = null;

		// gets the position for the ray
		if (Input.touches.Length > 0)
		{
			foreach (Touch t in Input.touches)
			{
				// makes the ray
				Ray ray = Camera.main.ScreenPointToRay(t.position);
				RaycastHit hit;

				// hit stuff
				foreach(MatchItem i in tiles)
				{
					// The same ray is cast again for every tile and compared with that tile.
					if(Physics.Raycast(ray, out hit, 10))
					{
						if(hit.collider.gameObject.Equals(i.gameObject))
						{
							item = i;
							break;
						}
					}
				}
			}
		}
		else
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			// hit stuff
			foreach(MatchItem i in tiles)
			{
				if(Physics.Raycast(ray, out hit, 10))
				{
					if(hit.collider.gameObject.Equals(i.gameObject))
					{
						item = i;
						break;
					}
				}
			}
		}

		return item;
	}

    /// <summary>
    /// Tweens two tiles to each other's positions over 0.2 s, flattening both targets to z = 0.
    /// Only the visuals move; DoSwapTile swaps the logical side.
    /// </summary>
    void DoSwapMotion(Transform a, Transform b)
    {
        Vector3 aPos = a.localPosition;
        Vector3 bPos = b.localPosition;

		aPos.z = bPos.z = 0;

        TweenParms parms;

        parms = new TweenParms()
            	.Prop("localPosition", bPos)
                .Ease(EaseType.EaseOutQuad);
		HOTween.To(a, .2f, parms);

		parms = new TweenParms()
            	.Prop("localPosition", aPos)
                .Ease(EaseType.EaseOutQuad);
		HOTween.To(b, .2f, parms);
    }

	/// <summary>
	/// Swaps the two cells in the board and the two tiles' points. Each tile keeps its own cell, so
	/// the tile, its cell and its new point stay together; transforms are not moved here.
	/// </summary>
	private void DoSwapTile(MatchItem a, MatchItem b)
	{
		TilePoint aPoint = a.point;
		TilePoint bPoint = b.point;

		Cell col = cells[aPoint.x, aPoint.y];

		cells[aPoint.x, aPoint.y] = cells[bPoint.x, bPoint.y];
		cells[bPoint.x, bPoint.y] = col;

		a.point = bPoint;
		b.point = aPoint;
	}


   
	#region CoRoutines

	/// <summary>
	/// Monster attack loop: waits, attacks, then schedules itself again after 3 to 5 times
	/// attackSec, until the game is over. StopAllCoroutines in gameover also ends it.
	/// </summary>
	IEnumerator RandomMonsterAttack(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		if(GameManager.Instance().gameOver==false)
		{
			StartCoroutine(AttackPlayer(0.4f));
			StartCoroutine(RandomMonsterAttack(UnityEngine.Random.Range(3.0f,5.0f)*npcControl.attackSec));
		}
		

	}

	/// <summary>
	/// Starts the player's attack animation and applies damage after the delay, scaled by how many
	/// tiles were cleared.
	/// </summary>
	IEnumerator AttackMonster(float delayTime, int _match)
	{
		pcControl.Attack();
		
		yield return new WaitForSeconds(delayTime);
		npcControl.Damage(pcControl.AttackPower*_match);
	}
	
	IEnumerator AttackPlayer(float delayTime)
	{
		if(shakingStart== false)
		{
			npcControl.Attack();
			yield return new WaitForSeconds(delayTime);
			pcControl.Damage(npcControl.AttackPower);
		}
	}

	/// <summary>
	/// Flies a star effect from a cleared tile toward a fixed point of the panel along a curved
	/// path. pos is grid-local, so adding the grid and puzzle offsets moves it into the panel's
	/// space; type 0 (empty) is ignored and type n uses starEffectPrefabs[n-1].
	/// </summary>
	void DoEnergyEffect(Vector3 pos, int type)
	{
		if(type < 1) return;
		pos += grid.transform.localPosition + puzzle.transform.localPosition;
		pos.Set(pos.x, pos.y, -100);
		GameObject tObj = Instantiate(starEffectPrefabs[type-1]) as GameObject;

		Transform tmp = tObj.transform;
		tmp.parent = panel.transform;
		tmp.localScale = new Vector3(100f, 100f, 1f);
		Vector3[] tPath = { pos, new Vector3(0, 100, -100), new Vector3(-120, 240, -100) };
		
		tmp.localPosition = pos;

		HOTween.To(tmp,
            .8f,
            new TweenParms()
                .Prop("localPosition", new PlugVector3Path(tPath
                                                         , EaseType.Linear
                                                         , true
                                                         , PathType.Curved)));
	}

	/// <summary>
	/// Refills after a clear: empty cells are bubbled to the top of each column, then new random
	/// tiles are placed above the grid and all tiles bounce into their slots. Ends by calling
	/// CheckMatch3Tile with no swap pair, so any new matches count as a combo.
	/// </summary>
	IEnumerator FillEmpty(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		//inspect all cell
		//if it's empty, clamp up
		for(int x = 0; x < tileWidth; x ++)
		{
			for(int y = 0; y < tileHeight; y ++)
			{
				Cell thiscell = cells[x, y];
				
				if(thiscell.IsEmpty == false)
					continue;

				
				// Swaps the empty cell upward one step at a time until it reaches row 0, pulling
				// the tiles above it down by one.
				for(int iy = y; iy > 0 ; iy --)
				{
					DoSwapTile(FindTile(new TilePoint(x, iy)), FindTile(new TilePoint(x, iy - 1)));
				} 
				
			}

			//맨위 가상의? cell을 체크하자
			int emptyY = tileHeight - 1;

			while(emptyY >= 0)
			{
				Cell thiscell = cells[x, emptyY];
				if(thiscell.IsEmpty) break;
				emptyY--;
			}

			if(emptyY < 0) continue;

			for(int y = 0; y <= emptyY; y++)
			{
				MatchItem tile = FindTile(new TilePoint(x, y));
				tile.itemRenderer.enabled = true;
				// Places new tiles above the grid in the same order. Example: emptyY = 1 gives row
				// 0 at y offset 204 and row 1 at 102, so they fall into place above row 0 at 0.
				tile.transform.localPosition = new Vector3(x * cellWidth, (y - (emptyY + 1)) * -cellHeight, 0);
				tile.cell.SetRandomTile();
				tile.oulineRenderer.sprite = tile.itemRenderer.sprite = sprites[tile.cell.cellType - 1];
			}
		}
		foreach(MatchItem tile in tiles)
		{
			Vector3 pos = new Vector3(tile.point.x * cellWidth, tile.point.y * -cellHeight);
			TweenParms parms = new TweenParms().Prop("localPosition", pos);
			parms.Ease(EaseType.EaseOutBounce);
			HOTween.To(tile.transform, 0.5f, parms);
		}

		StartCoroutine(CheckMatch3Tile(0.2f));
	}
   

	#endregion

	/// <summary>
	/// Stops all blinking and cancels any queued DisplayHint, so a hint never appears mid-move.
	/// </summary>
	private void DeletHint()
	{
		foreach(MatchItem tile in tiles){
			tile.Blink(false);
		}
		CancelInvoke("DisplayHint");
	}

	/// <summary>
	/// Looks for one swap that would make a match and stores its two points in Hintstack; returns
	/// whether one exists. Works on a copy of the board, so cells is not changed.
	/// </summary>
	private bool checkMatchExist()
	{
		Hintstack.Clear();
		Cell[,] tempcells = new Cell[tileWidth, tileHeight];
		// Scans rows from the bottom up; the outer loop stops once a pair is found and each break
		// ends the current row, so at most one pair is stored.
		for(int y= tileHeight-1; y>-1 && Hintstack.Count==0;y--){
			for(int x=0; x<tileWidth; x++){

				//옆에것과 바꾼다.
				if(x < tileWidth-1)
				{  
					// Resets the copy before each trial, so only one swap is tested at a time;
					// Array.Copy treats the 2D arrays as 42 items in a row.
					Array.Copy(cells, tempcells, tileWidth*tileHeight);
					
					Cell tempCell = tempcells[x,y];
					tempcells[x,y] = tempcells[x+1, y];
					tempcells[x+1, y] = tempCell;

					Dictionary<TilePoint,int> tstack = FindMatch(tempcells);
					if(tstack.Count>0)
					{
						TilePoint tPoint = new TilePoint(x, y);
						if(!Hintstack.ContainsKey(tPoint))
				        	Hintstack.Add(tPoint, tempcells[x, y].cellType);

						tPoint = new TilePoint(x+1, y);
						if(!Hintstack.ContainsKey(tPoint))
				        	Hintstack.Add(tPoint, tempcells[x+1, y].cellType);


						break;
					}
				}

				//밑에 것과 바꾼다.
				if(y < tileHeight-1)
				{  
				    Array.Copy(cells, tempcells, tileWidth*tileHeight);
					
					Cell tempCell = tempcells[x,y];
					tempcells[x,y] = tempcells[x, y+1];
					tempcells[x, y+1] = tempCell;

					Dictionary<TilePoint,int> tstack = FindMatch(tempcells);
					if(tstack.Count>0)
					{
						TilePoint tPoint = new TilePoint(x, y);
						if(!Hintstack.ContainsKey(tPoint))
				        	Hintstack.Add(tPoint, tempcells[x, y].cellType);

						tPoint = new TilePoint(x, y+1);
						if(!Hintstack.ContainsKey(tPoint))
				        	Hintstack.Add(tPoint, tempcells[x, y+1].cellType);

						break;
					}
				}
			}
		}

		if(Hintstack.Count>0) return true;

		return false;
	}

	/// <summary>
	/// Blinks the stored hint tiles; it runs through Invoke, so the pair was set by the last
	/// checkMatchExist.
	/// </summary>
	private void DisplayHint()
	{
		if(Hintstack.Count > 0)
		{
			foreach(KeyValuePair<TilePoint, int> pair in Hintstack)
			{
				MatchItem tile = FindTile(pair.Key);
				tile.Blink(true);
			}
		}
	}

    
    /// <summary>
    /// Ends a turn and reopens input. If a swap can still match, a hint is queued; the delay
    /// shrinks as AIPower grows, e.g. AIPower 100 gives 0.5 + 1.5 = 2 s. Otherwise every tile is
    /// blown up and a reshuffle sequence plays, ending in shakeTileGrid and a new StartPuzzle.
    /// </summary>
    void ReadyGameTurn()
    {
        //게임을 위한 준비
		
        isDoing = false;
		shakingStart = false;
		if(GameManager.Instance().gameOver==false)
		{
			foreach(MatchItem i in tiles)
			{
				i.SetDark(false);
			}
			DeletHint();
			
			if(checkMatchExist()){
				Invoke("DisplayHint", 0.5f + (150f / pcControl.AIPower));
			} 
			else{
				// isDoing stays true through the reshuffle; the ReadyGameTurn that StartPuzzle
				// invokes clears it.
				isDoing = true;
				GameManager.Instance().Effect_sound("Sounds/blockbreak");
				foreach(MatchItem i in tiles)
				{
					i.cell.cellType=0;
					i.itemRenderer.enabled=false;

					GameObject instance = Instantiate(explosionPrefab) as GameObject;
					instance.transform.parent = effectArea;
					instance.transform.localPosition = new Vector3(i.point.x * cellWidth, i.point.y * -cellHeight, -2);
				}
				shakingStart = true;
				shaking.transform.localScale = new Vector3(10, 10, 1);
				// Sequence: wait 0.5 s, show the shaking object, grow it over 0.5 s, wait, hide
				// it, wait, then reroll the board.
				Sequence tsequence = new Sequence(new SequenceParms());
				tsequence.AppendInterval(0.5f);
				tsequence.AppendCallback(this.gameObject, "MakeActive", shaking, SendMessageOptions.DontRequireReceiver);
				tsequence.Append(HOTween.To(shaking.transform, 0.5f, new TweenParms()
                .Prop("localScale", new Vector3(100, 100, 1))
                .Ease(EaseType.EaseOutQuint)));
				tsequence.AppendInterval(0.5f);
				tsequence.AppendCallback(this.gameObject, "MakeInactive", shaking, SendMessageOptions.DontRequireReceiver);
				tsequence.AppendInterval(0.5f);
				tsequence.AppendCallback(shakeTileGrid);
				tsequence.Play();
			}
		}
    }

	void MakeInactive(GameObject g)
	{
		g.SetActive(false);
	}

	void MakeActive(GameObject g)
	{
		g.SetActive(true);
	}

	/// <summary>
	/// Power-up 1: clears every tile of type _idx, drawing a light beam from the first power-up
	/// button to each one, then scores, attacks and refills like a normal match.
	/// </summary>
	IEnumerator DestroyItems(float delayTime, int _idx)
	{
		yield return new WaitForSeconds(delayTime);
		if(GameManager.Instance().gameOver==false)
		{
			GameManager.Instance().Effect_sound("Sounds/mon_attacked_light");
			// hit stuff
			List<MatchItem> destroyList = new List<MatchItem>();

			foreach(MatchItem i in tiles)
			{
				i.SetDark(true);
				if(i.cell.cellType == _idx)
				{
					destroyList.Add(i);

					//geus_light
					GameObject geus_light = Instantiate(Resources.Load("Prefabs/geus_light")) as GameObject;
					geus_light.transform.parent = panel.transform;

					Vector3 strartpos = activeItem[0].transform.position;
					Vector3 endpos = i.transform.position;
					
					float distance = Vector2.Distance(strartpos, endpos);
					Vector3 size = geus_light.GetComponent<SpriteRenderer>().bounds.size;
					
					// Stretches the beam along its y axis in proportion to the distance between
					// the two points; it is centred on the midpoint and LookRotation aims its up
					// axis from the tile toward the button.
					geus_light.transform.localScale = new Vector3(100, size.y*0.7f*distance,1);

					Vector3 midpoint = (endpos + strartpos)/2;
					midpoint.z = -0.1f;
					geus_light.transform.position = midpoint;
					geus_light.transform.rotation = Quaternion.LookRotation(Vector3.forward, strartpos - endpos);
				}
			}

			foreach(MatchItem i in destroyList)
			{
				//공백으로 만들자
				i.cell.cellType=0;
				i.itemRenderer.enabled=false;

				GameObject instance = Instantiate(explosionPrefab) as GameObject;
				instance.transform.parent = effectArea;
				instance.transform.localPosition = new Vector3(i.point.x * cellWidth, i.point.y * -cellHeight, -2);
				DoEnergyEffect(instance.transform.localPosition, _idx);
			}

			int matchcount = destroyList.Count;

			GameManager.Instance().Effect_sound("Sounds/blockbreak");
			// Score grows with the count: (int)1.5^n truncates, e.g. 3 tiles give 10 * 3 = 30, 5
			// tiles give 10 * 7 = 70.
			int tScore = 10 * (int)Mathf.Pow(1.5f, matchcount);
			GameObject Score = Instantiate(scorePrefab) as GameObject;

			Score.transform.parent = effectArea;			
			Score.transform.localScale = Vector3.one;
			Score.transform.localPosition = new Vector3(destroyList[0].point.x * cellWidth, destroyList[0].point.y * -cellHeight, -50f);

			UILabel scoreNum = Score.transform.Find("Num").GetComponent<UILabel>();
			scoreNum.text = tScore.ToString();
			// Tints the score label per cleared type; types outside 1 to 7 keep the prefab colour.
			switch (_idx)
			{
				case 1: scoreNum.color = new Color(178f/255f,113f/255f,197f/255f);
					break;
				case 2: scoreNum.color = new Color(78f/255f,242f/255f,106f/255f);
					break;
				case 3: scoreNum.color = new Color(1f,8f/255f,44f/255f);
					break;
				case 4: scoreNum.color = new Color(146f / 255f, 127f / 255f, 1f);
					break;
				case 5: scoreNum.color = new Color(238f / 255f, 187f / 255f, 19f / 255f);
					break;
				case 6: scoreNum.color = new Color(74f / 255f, 83f / 255f, 1);
					break;
				case 7: scoreNum.color = new Color(0f, 244f/255f, 1f);
					break;
			}

			Sequence ScoreSequence = new Sequence(new SequenceParms());
			ScoreSequence.AppendInterval(0.5F);
			ScoreSequence.Append(HOTween.To(scoreNum, 0.3f, new TweenParms().Prop("alpha", 0)
			.Ease(EaseType.Linear)));
			ScoreSequence.Play();

			

			GameScore += tScore;
			
			ScoreNum.GetComponent<IncreasingNum>().SetNum(GameScore);

			StartCoroutine(AttackMonster(0.4f, matchcount));
			StartCoroutine(FillEmpty(0.5f));

		}
		
		
	}

    /// <summary>
    /// Clears all current matches, or, when there are none, ends the move. A player swap passes a
    /// and b: they add no combo, and if no match forms the swap is undone and the turn ends. Calls
    /// from FillEmpty pass none, so each match is a combo step.
    /// </summary>
    IEnumerator CheckMatch3Tile(float delayTime, MatchItem a = null, MatchItem b = null)
    {
        yield return new WaitForSeconds(delayTime);

        Dictionary<TilePoint,int> stack = FindMatch(cells);
		int cellType =0;
        if (stack.Count > 0 && GameManager.Instance().gameOver==false)
        {
            // matchs found

			foreach(MatchItem i in tiles)
			{
				i.SetDark(true);
			} 

            // hit stuff
            List<MatchItem> destroyList = new List<MatchItem>();

            foreach(KeyValuePair<TilePoint, int> pair in stack)
            {
                MatchItem tile = FindTile(pair.Key);
                destroyList.Add(tile);
            }

			int matchcount = destroyList.Count;

            foreach(MatchItem i in destroyList)
            {
                //공백으로 만들자
				cellType = i.cell.cellType;
                i.cell.cellType=0;
                i.itemRenderer.enabled=false;

				GameObject instance = Instantiate(explosionPrefab) as GameObject;
				instance.transform.parent = effectArea;
				instance.transform.localPosition = new Vector3(i.point.x * cellWidth, i.point.y * -cellHeight, -2);
				DoEnergyEffect(instance.transform.localPosition, cellType);
            }

			if(a==null && b==null)
			{
				ComboCount++;
				GameObject Combo = Instantiate(comboPrefab) as GameObject;
				Combo.transform.parent = panel.transform;			
				Combo.transform.localScale = Vector3.one;
				Combo.transform.localPosition = new Vector3(500f, 480f, -100f);
				Combo.transform.Find("Num").GetComponent<UILabel>().text = ComboCount.ToString();
				Sequence sequence = new Sequence(new SequenceParms());
        		sequence.Append(HOTween.To(Combo.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0f, 480f,-100f))
                .Ease(EaseType.Linear)));
				sequence.AppendInterval(1f);
				sequence.Append(HOTween.To(Combo.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(-600f, 480f,-100f))
                .Ease(EaseType.Linear)));
				sequence.Play();
					
			}

			GameManager.Instance().Effect_sound("Sounds/blockbreak");
			// Same curve as power-up scores but ten times larger: 3 tiles give 100 * 3 = 300.
			int tScore = 100 * (int)Mathf.Pow(1.5f, matchcount);
			GameObject Score = Instantiate(scorePrefab) as GameObject;

			Score.transform.parent = effectArea;			
			Score.transform.localScale = Vector3.one;
			// Any match has at least three tiles, so index 1 always exists here.
			Score.transform.localPosition = new Vector3(destroyList[1].point.x * cellWidth, destroyList[1].point.y * -cellHeight, -50f);

			UILabel scoreNum = Score.transform.Find("Num").GetComponent<UILabel>();
			scoreNum.text = tScore.ToString();
			switch (cellType)
			{
				case 1: scoreNum.color = new Color(178f/255f,113f/255f,197f/255f);
					break;
				case 2: scoreNum.color = new Color(78f/255f,242f/255f,106f/255f);
					break;
				case 3: scoreNum.color = new Color(1f,8f/255f,44f/255f);
					break;
				case 4: scoreNum.color = new Color(146f / 255f, 127f / 255f, 1f);
					break;
				case 5: scoreNum.color = new Color(238f / 255f, 187f / 255f, 19f / 255f);
					break;
				case 6: scoreNum.color = new Color(74f / 255f, 83f / 255f, 1);
					break;
				case 7: scoreNum.color = new Color(0f, 244f/255f, 1f);
					break;
			}

			Sequence ScoreSequence = new Sequence(new SequenceParms());
			ScoreSequence.AppendInterval(0.5F);
			ScoreSequence.Append(HOTween.To(scoreNum, 0.3f, new TweenParms().Prop("alpha", 0)
			.Ease(EaseType.Linear)));
			ScoreSequence.Play();

			GameScore += tScore;

			ScoreNum.GetComponent<IncreasingNum>().SetNum(GameScore);

			StartCoroutine(AttackMonster(0.4f, matchcount));
			StartCoroutine(FillEmpty(0.5f));

        }
        else
        {
            if(a != null && b != null)
            {
                DoSwapTile(a, b);
                DoSwapMotion(a.transform, b.transform);
				ReadyGameTurn();
            }
            else
            {
				if(ComboCount > 0)
				{
					// Combo bonus doubles per step: 2 cascades give 200 * 4 = 800.
					GameScore += 200 * (int)Mathf.Pow(2, ComboCount);
					ComboCount = 0;
					ScoreNum.GetComponent<IncreasingNum>().SetNum(GameScore);
				}
                ReadyGameTurn();
            }
        }
    }

    /// <summary>
    /// Press: picks the tile under the pointer as the swap source unless a move is running. With
    /// power-up 1 armed, this tile instead sets the type to clear.
    /// </summary>
    void OnMouseDown()
    {
		
		mouseDown = true;
        if(isDoing) return;
        MatchItem tileBoard = FindTileForTouch();
		if(tileBoard == null) return;

        if(curTile == null) 
        {
			DeletHint();
            curTile = tileBoard;
			curTile.Select(true);
			// When power-up 1 is armed, the next touched tile picks the type to clear, and the
			// power-up is then disarmed. isDoing blocks input until the clear and refill end.
			if(zeus_Down==true)
			{
				isDoing = true;
				StartCoroutine(DestroyItems(.2f, tileBoard.cell.cellType));
				mouseDown = zeus_Down = false;
			}
        }
    }

    /// <summary>
    /// Drag: once the pointer is over a side neighbour (sum of x and y distances equal to 1) of the
    /// selected tile, swaps them and checks for a match after the 0.5 s motion. Diagonal or far
    /// tiles do nothing.
    /// </summary>
    void OnMouseDrag()
    {
		if(isDoing || mouseDown==false) return;
		
        MatchItem tileBoard = FindTileForTouch();
		if(tileBoard == null || curTile == null) return;

        if (Mathf.Abs(curTile.point.x - tileBoard.point.x) + Mathf.Abs(curTile.point.y - tileBoard.point.y) == 1)
        {
            isDoing = true;
			mouseDown = false;
            DoSwapTile(curTile, tileBoard);
            DoSwapMotion(curTile.transform, tileBoard.transform);
            StartCoroutine(CheckMatch3Tile(0.5f, curTile, tileBoard));
            curTile.Select(false);
        }
    }

    /// <summary>
    /// Release ends the press and drops the selection, so a new press is needed for the next swap.
    /// </summary>
    void OnMouseUp()
    {
        mouseDown = false;
       
        if(curTile != null)
        {
            curTile.Select(false);
        }
        curTile = null;
    }


	/// <summary>
	/// Shows the result panel once, shows the ad, stops every coroutine, including the monster
	/// loop, and stops hints blinking.
	/// </summary>
	void gameover()
	{
		if(!_result.activeInHierarchy)
		{
			GameManager.Instance().ToMobileNative("AD", "show");
			StopAllCoroutines();
			foreach(MatchItem i in tiles)
			{
				i.Blink(false);
			}

			_result.SetActive(true);
		}
	}

	
	/// <summary>
	/// Freezes game time while the pause panel is open; PauseCallback restores it.
	/// </summary>
	public void pauseClick(GameObject obj)
	{
		if(!_pause.activeInHierarchy)
		{
			_pause.SetActive(true);
			Time.timeScale = 0;
		}
		
	}

	/// <summary>
	/// Uses a power-up. n is read from the button name after its first six characters and picks the
	/// power-up and its PlayerPrefs count "Item" + n. Case 1 returns early when already armed, so
	/// the count is not spent twice; at zero the button is hidden.
	/// </summary>
	public void ActiveClick(GameObject obj)
	{
		if(!GameManager.Instance().gameOver)
		{
			int n = int.Parse(obj.name.Substring(6));
			switch (n)
			{
				case 1: 
						if(zeus_Down)
							return;
						zeus_Down=true;
					break;
				case 2: 
						GameManager.Instance().Effect_sound("Sounds/curse");
						npcControl.Stop_hill();
						npcControl.transform.Find("Char/curse").gameObject.SetActive(true);
					break;
				case 3: 
						GameManager.Instance().Effect_sound("Sounds/Heal");
						pcControl.FillHP(pcControl.MaxHP);
						pcControl.transform.Find("Char/potion").gameObject.SetActive(true);
					break;
			}
			int ItemNum = PlayerPrefs.GetInt("Item" + n, 0);
			
			PlayerPrefs.SetInt("Item" + n,--ItemNum);
					
			if(ItemNum > 0)
			{
				UILabel ItemCountLabel = activeItem[n-1].transform.Find("Child/Num").GetComponent<UILabel>();
				ItemCountLabel.text = ItemNum.ToString();
			}
			else
				activeItem[n-1].SetActive(false);
		
		}
	}

	/// <summary>
	/// Restores time first, then acts on the pressed button. The loading check stops a second click
	/// from starting another scene change.
	/// </summary>
	void PauseCallback(GameObject obj)
	{
		Time.timeScale = 1;
		switch(obj.name)
		{
			case "pause_but_home":
				if(!loading.activeInHierarchy)
				{
				GameManager.Instance().NextScene = "Shop";
				loading.SetActive(true);
				}
				break;
			case "pause_but_restart":
				if(!loading.activeInHierarchy)
				{
				GameManager.Instance().NextScene = "Game";
				loading.SetActive(true);
				}
				break;
			case "pause_but_resume" :
				_pause.transform.Find("darkbg").GetComponent<SpongeBg>().onClose();
				break;
		}
	}


	void Awake()
	{
		GameManager.Instance().ToMobileNative("AD","hide");
	}

	// Use this for initialization
	void Start () 
	{

		// Random.Range with ints excludes the upper bound, so bg is 0 to 2 and the music index is
		// 1 to 3.
		int bg = UnityEngine.Random.Range(0,3);	
		panel.transform.Find("Background").GetComponent<SpriteRenderer>().sprite = background[bg];
		
		PlayerPrefs.SetInt("CurrentStage", GameManager.Instance().CurrentStage);
		stagenum.text = GameManager.Instance().CurrentStage.ToString();

		// Shows the stored count of each of the three power-ups, hiding the button for any with
		// none left.
		for(int i = 1; i < 4; i++)
		{
			int ItemNum = PlayerPrefs.GetInt("Item" + i, 0);
			if(ItemNum > 0)
			{
				UILabel ItemCountLabel = activeItem[i-1].transform.Find("Child/Num").GetComponent<UILabel>();
				ItemCountLabel.text = ItemNum.ToString();
			}
			else	//아이템 수량 체크 여기서 해준다.
				activeItem[i-1].SetActive(false);
		}
		GameManager.Instance().Bg_sound("Sounds/bgm_stage0"+(bg+1));
		
		GameScore = 0;
		ScoreNum.text = "0";
		// Input stays blocked until the first ReadyGameTurn after StartGame.
		isDoing = true;

		Hintstack = new Dictionary<TilePoint, int>();
		GameManager.Instance().gameTime=0.0f;

		for(int i = 0; i < tileWidth; i ++)
		{
			for(int j = 0; j < tileHeight; j ++)
			{
				cells[i,j] = new Cell();
				
			}
		}

		
		// Rerolls the whole board until FindMatch finds nothing, so the game never opens with a
		// match already on the board.
		while(true)
		{
			for(int i = 0; i < tileWidth; i ++)
			{
				for(int j = 0; j < tileHeight; j ++)
				{
					cells[i,j] = new Cell();
					cells[i,j].SetRandomTile();
				}
			}
			Dictionary<TilePoint,int> stack = FindMatch(cells);
			if(stack.Count < 1) break;
		}

		// Keeps the game marked over until StartGame, so monster and turn logic stay idle during
		// the intro.
		GameManager.Instance().gameOver = true;
		tiles = new List<MatchItem>();
	}	

	/// <summary>
	/// Removes the intro objects, creates one tile per cell at its grid position, wired to this
	/// object, then drops the grid in, starts the monster loop and marks the game as running.
	/// </summary>
	void StartGame(GameObject g)
	{
		Destroy (g);
		Destroy(stagenum.transform.parent.gameObject);
		GameObject VS = GameObject.Find("VS");
		Destroy(VS);
		for(int i = 0; i < tileWidth; i ++)
		{
			for(int j = 0; j < tileHeight; j ++)
			{
				Sprite sprite = sprites[cells[i,j].cellType - 1];

				GameObject newItem = Instantiate(matchItemPrefab) as GameObject;
				newItem.name = "match";
				newItem.transform.parent = grid.transform;
				newItem.transform.localScale = new Vector3(cellScale, cellScale, 1f);
				newItem.transform.localPosition = new Vector3(i * cellWidth, j * -cellHeight);
				MatchItem item = newItem.GetComponent<MatchItem>();

				item.itemRenderer.sprite = item.oulineRenderer.sprite = sprite;
				item.target = this.gameObject;
				item.cell = cells[i,j];
				item.point = new TilePoint(i, j);
				tiles.Add(item);
			}
		}

		StartPuzzle();
		StartCoroutine(RandomMonsterAttack(UnityEngine.Random.Range(3.0f,5.0f)*npcControl.attackSec));
		GameManager.Instance().gameOver = false;	//실제 게임 시작
	}


	
	
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Going to the background opens the pause panel unless a pause or result panel is already
	/// showing.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			if(!_pause.activeInHierarchy && !_result.activeInHierarchy)
				pauseClick(null);
		}
		else
		{
			// When the app comes back, any half-finished selection is dropped. Input stays as the
			// turn left it: ReadyGameTurn opens it.
			if(curTile != null)
			{
				curTile.Select(false);
			}
			curTile = null;
		}
	}
	
}
