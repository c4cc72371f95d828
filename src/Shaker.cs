using UnityEngine;

public class Shaker : MonoBehaviour {

	public float time = 1.0f;

	void Start()
	{
		{
	    // Bobs 0.005 units down and back forever.
	    Vector3 position =  transform.position - Vector3.up*0.005f;
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("position", position).Ease(Holoville.HOTween.EaseType.Linear).Loops(-1, Holoville.HOTween.LoopType.Yoyo);
		Holoville.HOTween.HOTween.To(transform, time, parms);
		}

		{
		// Rocks between the current rotation and a 1-degree Z tilt of it, over the same period.
		Quaternion rotation = transform.rotation * Quaternion.Euler(0, 0, 1);
		Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms().Prop("rotation", rotation).Ease(Holoville.HOTween.EaseType.Linear).Loops(-1, Holoville.HOTween.LoopType.Yoyo);
		Holoville.HOTween.HOTween.To(transform, time, parms);
		}
	}
}
