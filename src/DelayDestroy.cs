using UnityEngine;

public class DelayDestroy : MonoBehaviour {

	public float delayTime = 2f;

	// Use this for initialization
	void Start () {
		// Removes the whole object delayTime seconds after Start, 2 by default.
		Destroy(this.gameObject, delayTime);
	}

}
