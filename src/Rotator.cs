using UnityEngine;

/// <summary>
/// Spins the object about its Z axis at 100 degrees per second; direction -1 reverses it.
/// </summary>
public class Rotator : MonoBehaviour {

	private float fTime = 0;
	public int direction = 1;

	// Update is called once per frame
	void Update () {
	
		fTime+=Time.deltaTime;

		if(fTime>=1.0f)
			fTime = 0;

		// Scaled by deltaTime so speed does not depend on frame rate.
		transform.rotation *= Quaternion.Euler(Vector3.forward * Time.deltaTime * -100f * direction);
	}
}
