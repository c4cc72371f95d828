using UnityEngine;

/// <summary>
/// The dark background under a panel (the pause panel); closing it closes the panel it lies on.
/// </summary>
public class SpongeBg : MonoBehaviour {

	public void onClose()
	{
		transform.parent.gameObject.SetActive(false);
	}
}
