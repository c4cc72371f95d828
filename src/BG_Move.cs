using UnityEngine;

/// <summary>
/// Moves along local x each frame; once past -4800 it wraps to 0, looping the background.
/// </summary>
public class BG_Move : MonoBehaviour {

	public float _speed = 5.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate (_speed * Time.deltaTime, 0, 0);

		if (transform.localPosition.x < -4800) {
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
		}
	}
}
