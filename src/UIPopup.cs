using UnityEngine;

/// <summary>
/// A popup panel. Yes calls OnYesCallback with the popup's own GameObject and then closes it; closing
/// destroys the popup when objectdestoy is set, else only hides it.
/// </summary>
public class UIPopup : MonoBehaviour {

	public UIPopupType popupType;
	public System.Action<GameObject> OnYesCallback;
	public bool objectdestoy = false;

	void onYesClicked(GameObject obj)
	{
		if(OnYesCallback != null)
			OnYesCallback(gameObject);
		onCloseClicked(obj);
	}

	public void onCloseClicked(GameObject obj)
	{
		if(objectdestoy)
			Destroy(gameObject);
		else
			gameObject.SetActive(false);
	}
}
