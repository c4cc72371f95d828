// Small replacement of NGUI written from the game's callers (widgets: label, sprite, 2D sprite).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
    public bool autoResizeBoxCollider;
    Color mColor = new Color(1f, 1f, 1f, 1f);

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    // Sizes the BoxCollider on the same object (if any) to the widget.
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        box.center = new Vector3(0f, 0f, 0f);
        box.size = new Vector3(width, height, 0f);
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    float mFill = 1f;
    public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}
