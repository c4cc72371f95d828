/*
 * Drives one tile's visuals. It forwards mouse events to target, raises and enlarges the tile when
 * selected, dims its sprite, and blinks an additive outline while spawning flash effects. Select,
 * SetDark and Blink are called from outside, and Blink keeps a flag so repeated calls do not
 * restart its timer.
 */
using UnityEngine;

public class MatchItem : MonoBehaviour {
	
	public GameObject target;
    public Cell cell;
    public TilePoint point;
    public SpriteRenderer oulineRenderer;
    public SpriteRenderer itemRenderer;

    /// <summary>
    /// The three mouse handlers pass each event by name to target, if one is set.
    /// DontRequireReceiver means a target without that method is simply ignored.
    /// </summary>
    public void OnMouseDown()
    {
        if(target)
            target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
    }

    void OnMouseDrag()
    {
        if (target)
            target.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
    }

    void OnMouseUp()
    {
        if (target)
            target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
            
    }

    void Awake()
    {
        itemRenderer = transform.Find("item").GetComponent<SpriteRenderer>();
        oulineRenderer = transform.Find("outline").GetComponent<SpriteRenderer>();
        // The outline draws with the additive sprite shader and stays hidden until Blink turns it
        // on.
        oulineRenderer.material.shader = Shader.Find("Sprites/Additive");
        oulineRenderer.enabled = false;
    }
	
    /// <summary>
    /// Selecting moves the tile to z -10 and scales it to 150 in 0.1 seconds. Deselecting scales it
    /// back to 100, and only after that, through the sequence callback, returns z to 0.
    /// </summary>
    public void Select(bool _value)
    {
        if (_value)
        {
            transform.localPosition = new Vector3(transform.localPosition.x,
                    transform.localPosition.y, -10);

            var parms = new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(150f, 150f, 1)).Ease(Holoville.HOTween.EaseType.Linear);
            Holoville.HOTween.HOTween.To(transform, 0.1f, parms);
        }
        else
        {
            var seq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms());


            var parms = new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(100f, 100f, 1)).Ease(Holoville.HOTween.EaseType.Linear);
            seq.Append(Holoville.HOTween.HOTween.To(transform, 0.1f, parms));

            seq.AppendCallback(() => transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0));

            seq.Play();
        }
    }

    public void SetDark(bool _value)
    {
        if (_value)
        {
            // Darkening is immediate, to 0.8 grey at 0.8 alpha. Undarkening tweens the material
            // back to opaque white over 0.2 seconds.
            itemRenderer.material.color = new Color(0.8f, 0.8f, 0.8f, 0.8f);
        }
        else
        {
            var parms = new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f));
            Holoville.HOTween.HOTween.To(itemRenderer.material, 0.2f, parms);
        }
    }

    private bool blinkEnable;
    public void Blink(bool _blick)
    {
        if (_blick)
        {
            // The blinkEnable check keeps a repeated Blink(true) from restarting the half-second
            // timer.
            if (!blinkEnable)
            {
                CancelInvoke("Blinking");
                InvokeRepeating("Blinking", 0, 0.5f);
            }
        }
        else
        {
            if (blinkEnable)
            {
                CancelInvoke("Blinking");
            }
            oulineRenderer.enabled = false;
        }
        blinkEnable = _blick;
    }

    private void Blinking()
    {
        // Each tick flips the outline and spawns a FlashEffect prefab as a child at local z -20,
        // so a new instance appears every 0.5 seconds while blinking.
        oulineRenderer.enabled = !oulineRenderer.enabled;
        var obj = (GameObject)Instantiate(Resources.Load("Prefabs/FlashEffect"));
        obj.name = "FlashEffect";
        obj.transform.parent = transform;
        obj.transform.localPosition = new Vector3(0f, 0f, -20f);
        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        obj.transform.localScale = Vector3.one;
    }
}
