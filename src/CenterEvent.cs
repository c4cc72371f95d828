/*
 * After centering finishes, parses the centered child's name after its first three characters as a
 * character number and hands it to ShopScene.SetCharStatus.
 */
using UnityEngine;

public class CenterEvent : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
		GetComponent<UICenterOnChild>().onFinished += onFinished;
	}
	
	void onFinished()
	{
		GameObject g = GetComponent<UICenterOnChild>().centeredObject;
		int _char_num =int.Parse(g.name.Substring(3));
		ShopScene shopscene = GameObject.Find("ShopScene").GetComponent<ShopScene>();
		shopscene.SetCharStatus(_char_num);
	}
	
}
