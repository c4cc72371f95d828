/*
 * Turns an NGUI sprite or label into a clickable control that sends message to target, passing
 * itself as the argument. Sprites get press feedback, either a tint-and-grow tween or a swap to
 * the pressed sprite. Labels only get a collider and act as plain senders. OnPress starts the
 * feedback, OnDrag and release undo it, and OnClick delivers the message, delayed in tint mode so
 * the animation can show.
 */
using UnityEngine;
using System.Collections;

public class NGUIBtn : MonoBehaviour
{

    public GameObject target;
    public string message = "OnClick";
    public bool Disabled = false;
    public bool IsButton = true;
    public bool ButtonSize = true;
    
    private UI2DSprite mNguiSprite; 
    public Sprite pressed;
    private Sprite normal;
    private Vector3 scale;
    private float scalerate = 1.2f, duration = 0.3f, bright = 0.8f;

    void Start()
    {
        mNguiSprite = GetComponent<UI2DSprite>();
        if (mNguiSprite != null)
        {
            transform.gameObject.AddComponent<BoxCollider>();
            mNguiSprite.autoResizeBoxCollider = true;
            mNguiSprite.ResizeCollider();
        }
        else
        {
            UILabel lb = GetComponent<UILabel>();
            if (lb != null)
            {
                transform.gameObject.AddComponent<BoxCollider>();
                lb.autoResizeBoxCollider = true;
                lb.ResizeCollider();
            }
            // Anything without a UI2DSprite is not treated as a button, so the feedback code that
            // needs mNguiSprite never runs for it.
            IsButton = false;
        }


        if (IsButton)
        {
            if (pressed == null)
            {
                // The rest scale is recorded only for tint mode, which tweens back to it.
                // Sprite-swap mode keeps the normal sprite instead.
                scale = transform.localScale;
            }
            else
            {
                normal = mNguiSprite.sprite2D;
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (IsButton)
        {
            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            RaycastHit hit;
            // The touch's ray is cast up to 10 units. If it hits nothing or a different collider,
            // the finger has left the button and the feedback is undone.
            if (!Physics.Raycast(ray, out hit, 10) ||
                !hit.collider.gameObject.Equals(gameObject))
            {
                OnDragOut();
            }
        }
    }

    void OnDragOut()
    {
        if (pressed == null)
        {
            var parms = new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f));
            Holoville.HOTween.HOTween.To(mNguiSprite, duration, parms);

            if (ButtonSize)
            {
                var parms1 = new Holoville.HOTween.TweenParms().Prop("localScale", scale).Ease(Holoville.HOTween.EaseType.EaseOutBounce);
                Holoville.HOTween.HOTween.To(transform, duration, parms1);
            }
        }
        else
        {
            mNguiSprite.sprite2D = normal;
        }
    }

    public void OnPress(bool isPressed)
    {
        if (IsButton)
        {
            if (isPressed)
            {
                if (pressed == null)
                {
                    var parms = new Holoville.HOTween.TweenParms().Prop("color", new Color(bright, bright, bright, bright));
                    Holoville.HOTween.HOTween.To(mNguiSprite, duration, parms);

                    if (ButtonSize)
                    {
                        // Pressing tints to 0.8 of white, alpha included, and scales x and y by
                        // 1.2 (for example 1 becomes 1.2), with z set to 1.
                        var parms1 = new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(scale.x * scalerate, scale.y * scalerate, 1)).Ease(Holoville.HOTween.EaseType.EaseOutBounce);
                        Holoville.HOTween.HOTween.To(transform, duration, parms1);
                    }
                }
                else
                {
                    mNguiSprite.sprite2D = pressed;
                }
            }
            else
            {
                // Release restores the look after 0.2 seconds, which is duration minus 0.1.
                Invoke("OnDragOut", duration - 0.1f);
            }
        }
    }

    void OnClick() {
        if (IsButton)
        {
            // WaitForSeconds runs on scaled time and would not finish while timeScale is 0. So a
            // paused game, or sprite-swap mode, sends at once; otherwise the send waits 0.3
            // seconds.
            if (Time.timeScale > 0 && pressed == null)
            {
                StartCoroutine(sendEvent(duration));
            }
            else
            {
                if (target && !Disabled)
                {                    
                    target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        else
        {
            if (target && !Disabled)
            {
                target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
            }

        }
        // The click sound plays even when the control is Disabled or has no target.
        GameManager.Instance().Effect_sound("Sounds/button");
    }

    IEnumerator sendEvent(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // Disabled and target are checked after the wait, so changes made during the delay still
        // apply.
        if (target && !Disabled)
        {                    
            target.SendMessage(message, transform.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

}
