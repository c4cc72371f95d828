/*
 * Shows the end-of-stage result panel each time it is enabled, in a win or a loss layout depending
 * on GameManager's userWin flag. On a win it grades the stage with one to three stars from the
 * player's remaining HP ratio and pops the stars in one after another. It adds a star bonus to the
 * score, turns that score into gold and saves it. It then unlocks the next stage, reports
 * achievements and the summed high score through ToMobileNative, and records a new per-stage best.
 * The three button handlers set GameManager's NextScene and then activate the loading object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Result : MonoBehaviour {

	public GameObject wintext;
	public GameObject losetext;
	public GameObject besttext;
	public GameObject again;
	public GameObject next;
	public UILabel currentscore;
	public UILabel highscore;
	public UILabel getgold;
	public GameScene gameScript;
	public GameObject loading;

	void OnEnable()
	{
		besttext.SetActive(false);
		// Read before any write below, so the best-score check further down compares against the
		// previous record.
		int max = PlayerPrefs.GetInt("HighScore_"+GameManager.Instance().CurrentStage, 0);
		highscore.transform.GetComponent<UILabel>().text = max.ToString("#,##0");
		if(GameManager.Instance().userWin){
			wintext.SetActive(true);
			losetext.SetActive(false);
			if(GameManager.Instance().CurrentStage>=20){
				next.SetActive(false);
			}
			else{
				next.SetActive(true);
			}
			again.SetActive(false);
			
			int oldstar = PlayerPrefs.GetInt("Star_"+GameManager.Instance().CurrentStage, 0);
			float hp_rate = gameScript.pcControl.HP/gameScript.pcControl.MaxHP;
			// A rate of 0.5 falls between 0.4 and 0.7 and earns two stars, and 0.4 or less earns
			// one.
			int star=1;
			if(hp_rate>0.7f)star=3;
			else if(hp_rate>0.4f)star=2;
			// The saved star count only ever rises, so a weaker replay keeps the earlier rating.
			if(star>oldstar){
				PlayerPrefs.SetInt("Star_"+GameManager.Instance().CurrentStage, star);
			}
			// All three are hidden first so only the earned ones reappear, at 0.5, 0.7 and 0.9
			// seconds.
			GameObject starobj = transform.Find ("Child/Ngui/Star").gameObject;
			GameObject star1 = starobj.transform.Find("Star1").gameObject;
			star1.SetActive(false);
			GameObject star2 = starobj.transform.Find("Star2").gameObject;
			star2.SetActive(false);
			GameObject star3 = starobj.transform.Find("Star3").gameObject;
			star3.SetActive(false);
			if(star==1){
				StartCoroutine(DoStar(0.5f, star1));
			}
			else if(star==2){
				StartCoroutine(DoStar(0.5f, star1));
				StartCoroutine(DoStar(0.7f, star2));
			}
			else if(star==3){
				StartCoroutine(DoStar(0.5f, star1));
				StartCoroutine(DoStar(0.7f, star2));
				StartCoroutine(DoStar(0.9f, star3));
			}
			currentscore.text = "0";
			// For example, a GameScore of 1000 with three stars gives 2500, and integer division
			// then gives 2500/150 = 16 gold.
			int score_get = gameScript.GameScore+star*500;
			currentscore.GetComponent<IncreasingNum>().SetNum(score_get);

			int gold_get = score_get/150;
			GameManager.Instance().goldCount += gold_get;
			PlayerPrefs.SetInt("goldCount", GameManager.Instance().goldCount);
			getgold.text = "0";
			getgold.GetComponent<IncreasingNum>().SetNum(gold_get);


			// Progress only advances when the cleared stage is the furthest unlocked one.
			// HighStage can reach 21 in memory, but only values up to 20 are saved.
			if(GameManager.Instance().CurrentStage>=GameManager.Instance().HighStage && GameManager.Instance().HighStage<=20){
				if(GameManager.Instance().CurrentStage==1){
					GameManager.Instance().ToMobileNative("achieve", "1");
				}
				else if(GameManager.Instance().CurrentStage==5){
					GameManager.Instance().ToMobileNative("achieve", "2");
				}
				else if(GameManager.Instance().CurrentStage==10){
					GameManager.Instance().ToMobileNative("achieve", "3");
				}
				else if(GameManager.Instance().CurrentStage==15){
					GameManager.Instance().ToMobileNative("achieve", "4");
				}
				else if(GameManager.Instance().CurrentStage==20){
					GameManager.Instance().ToMobileNative("achieve", "5");
				}
				GameManager.Instance().HighStage++;
				if(GameManager.Instance().HighStage<=20){
					PlayerPrefs.SetInt("HighStage", GameManager.Instance().HighStage);
				}
			}
			
			// This compares and stores the raw GameScore, without the star bonus. The sum runs to
			// the already-incremented HighStage, so a newly unlocked stage with no score adds 0.
			if(gameScript.GameScore>max){
				PlayerPrefs.SetInt("HighScore_"+GameManager.Instance().CurrentStage, gameScript.GameScore);
				besttext.SetActive(true);
				int allscore = 0;
				for(int i=1; i<=GameManager.Instance().HighStage; i++){
					allscore += PlayerPrefs.GetInt("HighScore_"+i, 0);
				}
				GameManager.Instance().ToMobileNative("score", allscore.ToString());
			}
		}
		else{
			// A loss awards no gold and hides the stars entirely.
			wintext.SetActive(false);
			losetext.SetActive(true);
			next.SetActive(false);
			again.SetActive(true);

			GameObject starobj = transform.Find ("Child/Ngui/Star").gameObject;
			starobj.SetActive(false);
			currentscore.text = "0";
			currentscore.GetComponent<IncreasingNum>().SetNum(gameScript.GameScore);
			getgold.text = "0";
		}
	}
	/// <summary>
	/// Waits, then pops the star from scale 50 to 100 over 0.5 seconds with an elastic overshoot.
	/// </summary>
	IEnumerator DoStar(float delayTime, GameObject g) {
		yield return new WaitForSeconds(delayTime);
		g.SetActive(true);
		g.transform.localScale = new Vector3(50.0f, 50.0f, 1.0f);
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(100.0f, 100.0f, 1.0f)).Ease(Holoville.HOTween.EaseType.EaseOutElastic);
		Holoville.HOTween.HOTween.To(g.transform, 0.5f, parms);
	}
	/// <summary>
	/// The GameObject parameter matches the SendMessage call in SendClickEvent and is not used. An
	/// already active loading object makes repeat taps do nothing.
	/// </summary>
	void gotoMain(GameObject obj)
	{
		if(!loading.activeInHierarchy){
			GameManager.Instance().NextScene = "Shop"; //메인메뉴로 돌아간다. << 이 코드로 다음 씬을 결정한다.
			loading.SetActive(true);
		}
	}
	void gotoNext(GameObject obj)
	{
		// The active loading object guards against a second tap skipping a stage.
		if(!loading.activeInHierarchy){
			GameManager.Instance().CurrentStage ++;  //++은 변수값을 1 증가시키는 것이다. 즉, 다음 스테이지로 가는 것이다.
			GameManager.Instance().NextScene = "Game"; //다음 스테이지는 마찬가지로 게임입니다.
			loading.SetActive(true);
		}
	}
	/// <summary>
	/// CurrentStage is left unchanged, so the Game scene replays the same stage.
	/// </summary>
	void gotoAgain(GameObject obj)
	{
		if(!loading.activeInHierarchy){
			GameManager.Instance().NextScene = "Game"; //다시 이 스테이지로 도전합니다.
			loading.SetActive(true);
		}
	}
}
