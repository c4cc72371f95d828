/*
 * Keeps one persistent object holding the player's saved state (currency, stage, purchases, sound
 * settings), the localized text table and two audio sources, reachable through Instance(). Awake
 * loads the localization CSV, sets up HOTween, reads saved values and gets the current Android
 * activity. Update handles the Escape key, and messages from the native side arrive through
 * FromNative to credit purchased rubies.
 */
using UnityEngine;
using System;

public class GameManager : MonoBehaviour {

	private GameManager() {}   // 생성자를 private으로 선언해 외부에서 new 생성자로 생성하는 것을 막는다.

	private static GameManager _instance = null;
	AndroidJavaObject curActivity;
	public static GameManager Instance()
	{
		// Lazily finds an existing GameManager in the scene, or creates a new object that is kept
		// across scene loads.
		if( _instance == null )
		{
			_instance = (GameManager)FindObjectOfType(typeof(GameManager));
			if( _instance == null )
			{
				GameObject GameManagerObject = new GameObject("GameManager");
				DontDestroyOnLoad(GameManagerObject);
				_instance =GameManagerObject.AddComponent<GameManager>();  
			}
		}
		return _instance;
	} 
	public CSVLoad TextCsv;
	public int goldCount;
	public int rubyCount;
	public int char_num;
	public int charPurchase;
	public int itemPurchase;
	public int Music ;
	public int Effect;

	public int CurrentStage; 
	public int HighStage; 
	public double gameTime;
	public bool gameOver = false;
	public bool userWin = true;
	
	public string NextScene;
	
	public AudioSource BgAudio;
	public AudioSource EffectAudio;

	
	void Awake () {
		TextCsv = new CSVLoad ("CSV/Localization");


		Holoville.HOTween.HOTween.Init(true);
		// Tweens ignore Time.timeScale, so they keep playing even when the time scale is 0.
		Holoville.HOTween.HOTween.defUpdateType = Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate;
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop ("localScale", new Vector3(1, 1, 1));
		Holoville.HOTween.HOTween.To (this.transform, 0.01f, parms);

		getInitValue ();

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		
	}
	
	
	void getInitValue()
	{

		BgAudio = gameObject.AddComponent <AudioSource>();
		BgAudio.loop = true;
		
		EffectAudio= gameObject.AddComponent <AudioSource>();
		
		
		rubyCount = PlayerPrefs.GetInt ("rubyCount", 0);
		goldCount = PlayerPrefs.GetInt ("goldCount", 0);

		CurrentStage= PlayerPrefs.GetInt ("CurrentStage", 1);
		HighStage= PlayerPrefs.GetInt ("HighStage", 1);

		char_num = PlayerPrefs.GetInt ("char_num", 1);
		// The default of 1 sets bit 0, so character 1 counts as owned on first run.
		charPurchase= PlayerPrefs.GetInt ("charPurchase", 1);
		itemPurchase = PlayerPrefs.GetInt ("itemPurchase", 0);
		
		Music = PlayerPrefs.GetInt("Music", 1);
		// A saved value above zero unmutes; zero or below mutes.
		if(Music>0){ BgAudio.mute =false; }
		else { BgAudio.mute=true;}
		
		
		Effect = PlayerPrefs.GetInt("Effect", 1);
		if(Effect>0){ EffectAudio.mute =false; }
		else { EffectAudio.mute=true;}



	}
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if (Application.loadedLevelName == "Game")
			{
				GameScene gamescene = GameObject.Find ("GameScene").GetComponent<GameScene>();
				// In the game scene, Escape pauses when neither the pause nor the result panel is
				// showing; otherwise it restores normal time and loads the shop.
				if( !gamescene._pause.activeInHierarchy  && !gamescene._result.activeInHierarchy )
					gamescene.pauseClick (null);
				else
				{
					Time.timeScale = 1;
					Application.LoadLevel ("Shop");
				}
			} else {
				Application.Quit ();
			}
		}
	}

	public string getText(string key, string lan )
	{
		return TextCsv.Get (key, lan );
	}

	public void Bg_sound(string file)
	{

		BgAudio.clip = Resources.Load(file, typeof(AudioClip)) as AudioClip;
		BgAudio.Play();
	}
	
	public void Effect_sound(string file)
	{
		AudioClip sfx = Resources.Load(file, typeof(AudioClip)) as AudioClip;
		EffectAudio.PlayOneShot (sfx);
	}
	
	public void ToMobileNative(string Command, string value)
	{
		Debug.Log (value);
		curActivity.Call("ToNative" , Command,value);
	}
	

	public void FromNative(string strMsg)
	{
		Debug.Log (strMsg);
		// Messages are pipe-separated: "BILLING|<product>" credits rubies for that product through
		// ShopScene, while a second field of "error" only logs.
		string[] msgs = strMsg.Split(new char[] {'|'});
		if (msgs[0] == "BILLING")
		{

			GameObject shopPopup = GameObject.Find ("Shop_Popup");
			GameObject Waiting = GameObject.Find ("Waiting");
			// Rubies are credited only while the Waiting object exists and the shop popup is open;
			// the waiting indicator is hidden in either case if the popup exists.
			if(msgs[1] !="error" && Waiting!=null)
			{
				if(shopPopup !=null)
				{
					ShopScene shopscene = GameObject.Find ("ShopScene").GetComponent<ShopScene>();
					rubyCount += shopscene.getrubycount(msgs[1]);
					PlayerPrefs.SetInt("rubyCount", rubyCount);

					shopPopup.transform.Find ("Child/Ruby").GetComponent<IncreasingNum>().SetNum ( GameManager.Instance().rubyCount);
				}
			}else {
				Debug.Log("BILLING error");			}
			if(shopPopup !=null)
			{
				shopPopup.transform.Find ("Waiting").gameObject.SetActive(false);
			}
		}
		

	}


}
