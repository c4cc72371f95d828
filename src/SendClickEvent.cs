/*
 * Turns a sprite into a button that forwards a click to target through SendMessage, passing its
 * own GameObject. Press feedback takes one of two forms: with no pressed sprite it tweens the tint
 * and the scale, and with one it swaps sprites. Start must capture the resting scale or sprite
 * before any press arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SendClickEvent : MonoBehaviour {

	public GameObject target;
	public string message = "OnClick";
	public bool IsButton = true;

	private UI2DSprite mNguiSprite;
	public Sprite pressed;
	private Sprite normal;
	/// <summary>
	/// Filled by Start only when pressed is null, while normal is filled only when pressed is set.
	/// </summary>
	private Vector3 scale;
	private float scalerate = 1.2f;
	private float duration = 0.3f;
	private float bright = 0.3f;

	void Start()
	{
		if(IsButton){
			mNguiSprite = GetComponent<UI2DSprite>();
			transform.gameObject.AddComponent<BoxCollider>();
			mNguiSprite.autoResizeBoxCollider = true;
	        mNguiSprite.ResizeCollider();
			// The tint rests at black, rises to 0.3 grey while pressed, and OnDragOut tweens it
			// back.
			mNguiSprite.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);

	        if(pressed == null) scale = transform.localScale;
	        else normal = mNguiSprite.sprite2D;
		}
	}

	public void OnDrag(Vector2 delta)
	{
        if(IsButton){
	        // A ray up to 10 units long that hits another collider, or nothing, restores the
	        // resting look.
	        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
	        RaycastHit hit;
	        if (Physics.Raycast(ray, out hit, 10.0f)) {
	            if (!hit.collider.gameObject.Equals(this.gameObject)) OnDragOut();
	        }else {
				OnDragOut();
	        }
		}
	}	

	void OnDragOut()
	{
        if(pressed == null){
        	Holoville.HOTween.TweenParms parms1 = new Holoville.HOTween.TweenParms().Prop("color", new Color(0.0f, 0.0f, 0.0f, 1.0f));
			Holoville.HOTween.HOTween.To(mNguiSprite, duration, parms1);
			Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms().Prop("localScale", scale).Ease(Holoville.HOTween.EaseType.EaseOutBounce);
			Holoville.HOTween.HOTween.To(transform, duration, parms2);
		}else{
			mNguiSprite.sprite2D = normal;
		}
	}

	public void OnPress(bool isPressed)
	{
		if(IsButton){
		    if (isPressed){
		        if(pressed == null){
		        	Holoville.HOTween.TweenParms parms1 = new Holoville.HOTween.TweenParms().Prop("color", new Color(bright, bright, bright, 1.0f));
					Holoville.HOTween.HOTween.To(mNguiSprite, duration, parms1);
					// A (1,1,1) resting scale grows to (1.2,1.2,1), with z always set to 1.
					Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(scale.x*scalerate, scale.y*scalerate, 1.0f)).Ease(Holoville.HOTween.EaseType.EaseOutBounce);
					Holoville.HOTween.HOTween.To(transform, duration, parms2);
				}else{
					mNguiSprite.sprite2D = pressed;
				}
			}else{
				// Reverts 0.2 seconds after release.
				Invoke("OnDragOut", duration-0.1f);
			}
		}
	}	

	void OnClick()
	{
		if(IsButton){
			// The message is delayed so the press animation is seen. While paused, WaitForSeconds
			// would not finish, so the message goes out at once.
			if(Time.timeScale>0.0f && pressed == null)
				StartCoroutine(sendEvent(duration));
			else{
				if(target)
					target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
			}
			GameManager.Instance().Effect_sound("Sounds/button");
		}else{
			if(target)
				target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	IEnumerator sendEvent(float delayTime) {
		yield return new WaitForSeconds(delayTime);
		// Checked again after the wait, because target may have been destroyed in the meantime.
		if(target)
			target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
