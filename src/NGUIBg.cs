/*
 * On Start, sets this object's UI2DSprite to white at alpha (0.5 by default) and adds a
 * BoxCollider sized to the sprite.
 */
using UnityEngine;

public class NGUIBg : MonoBehaviour {
    public float alpha = 0.5f;

    void Start ()
    {
        UI2DSprite spr = GetComponent<UI2DSprite>();
        spr.color = new Color(1f, 1f, 1f, alpha);
        transform.gameObject.AddComponent<BoxCollider>();
        spr.autoResizeBoxCollider = true;
        spr.ResizeCollider();
	}
}
