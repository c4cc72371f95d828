/*
 * Shows or removes the lock and chain over one character slot in the shop, based on a purchase
 * bitmask in GameManager, and runs the ruby purchase through a yes/no popup. Start derives the
 * slot's character number from its sibling position and fills in the cost label. A confirmed
 * purchase deducts rubies, sets the character's bit, saves both to PlayerPrefs and destroys the
 * lock objects.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CharLock : MonoBehaviour {
	
	GameObject Chain;
	GameObject Lock;
	int _char_num ;
	ShopScene shopscene;
	// Use this for initialization
	void Start () {
		shopscene=GameObject.Find("ShopScene").GetComponent<ShopScene>();
		// The character number is the 1-based sibling index, so the third child of the parent is
		// character 3.
		for(int n =0; n < transform.parent.childCount ; n++) {
			Transform child=transform.parent.transform.GetChild(n);
			if(child== transform)
			{ _char_num = n+1; break;}
		}
		
		Lock=transform.Find ("Lock").gameObject;
		Chain=transform.Find ("Chain").gameObject;
		// Character n maps to bit n-1, so character 3 checks mask 4.
		int num=1<<(_char_num-1);
		if((GameManager.Instance().charPurchase & num)>0)
		{
			Destroy (Lock);
			Destroy (Chain);
		}
		else
		{
			Lock.transform.Find ("Cost").GetComponent<UILabel > ().text= getNeededRuby().ToString("#,##0");
		}

	}
	
	void unlockClick()
	{
		// Only one popup is created at a time; the check depends on the name assigned just below.
		if( GameObject.Find ("WorldMap").transform.Find("YesNoPopUp") ==null)
		{
			GameObject PopUp=(GameObject)Instantiate(Resources.Load("Prefabs/YesNoPopUp"));
			PopUp.name="YesNoPopUp";
			PopUp.GetComponentInChildren<UILabel>().text=GameManager.Instance().getText ("Buy_char", Application.systemLanguage.ToString());
			
			
			PopUp.transform.parent = GameObject.Find ("WorldMap").transform;
			PopUp.transform.localScale = Vector3.one;
			PopUp.transform.localPosition = Vector3.zero;
			UIPopup popup= PopUp.GetComponent<UIPopup> ();
			popup.popupType=UIPopupType.CHAR_BUY;
			popup.OnYesCallback=YesCallback;
			popup.objectdestoy=true;
		}
		
	}
	int getNeededRuby()
	{
		int NeededRuby=0;
		// Characters other than 2, 3 and 4, including character 1, cost 0.
		switch(_char_num)
		{
		case 2: NeededRuby=10; break;
		case 3: NeededRuby=30; break;
		case 4: NeededRuby=80; break;
		}
		return NeededRuby;
	}
	void YesCallback( GameObject g)
	{
		int NeededRuby = getNeededRuby();
		if(NeededRuby <= GameManager.Instance().rubyCount)
		{
			GameManager.Instance().rubyCount -= NeededRuby;
			PlayerPrefs.SetInt("rubyCount", GameManager.Instance().rubyCount);
			shopscene.SelectChar.transform.Find ("Child/Ruby").GetComponent<IncreasingNum>().SetNum (GameManager.Instance().rubyCount);				
			int num=1<<(_char_num-1);
			GameManager.Instance().charPurchase |= num;
			PlayerPrefs.SetInt("charPurchase",GameManager.Instance().charPurchase);
			
			Destroy(Lock);
			Destroy (Chain);
		}else
		{
			UIPopup popup= g.GetComponent<UIPopup> ();
			popup.onCloseClicked (null);
			Invoke ("ShowNotEnoughRuby", 0.4F);
		}
		
	}
	void ShowNotEnoughRuby()
	{
		shopscene.ShowNotEnoughRuby ();
		
	}
	
	
}
