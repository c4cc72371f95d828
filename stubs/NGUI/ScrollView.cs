// Small replacement of NGUI written from the game's callers (scroll view, centring, input state).
using UnityEngine;

public class UIScrollView : MonoBehaviour { }

public class UIPanel : MonoBehaviour
{
    Vector2 mClip;
    public Vector2 clipOffset { get { return mClip; } set { mClip = value; } }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
}

// Sits on the grid; its children are the items to centre on.
public class UICenterOnChild : MonoBehaviour
{
    public System.Action onFinished;
    GameObject mCentered;
    public GameObject centeredObject { get { return mCentered; } }

    public void CenterOn(Transform t)
    {
        if (t == null) return;
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        float x = t.localPosition.x;
        if (sv != null)
        {
            Vector3 p = sv.transform.localPosition;
            p.x = 0f - x;
            sv.transform.localPosition = p;
            UIPanel panel = sv.GetComponent<UIPanel>();
            if (panel != null) { Vector2 o = panel.clipOffset; o.x = x; panel.clipOffset = o; }
        }
        mCentered = t.gameObject;
        if (onFinished != null) onFinished();
    }

    // Centres on the child nearest the panel's current clip offset.
    public void Recenter()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        float at = 0f;
        if (sv != null)
        {
            UIPanel panel = sv.GetComponent<UIPanel>();
            at = panel != null ? panel.clipOffset.x : -sv.transform.localPosition.x;
        }
        Transform best = null;
        float bestD = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform c = transform.GetChild(i);
            float d = Mathf.Abs(c.localPosition.x - at);
            if (d < bestD) { bestD = d; best = c; }
        }
        if (best != null) CenterOn(best);
    }
}

public static class NGUITools
{
    // The component T on go or its nearest parent, else null.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }
}

public static class UICamera
{
    public class MouseOrTouch { public Vector2 pos; }

    static Camera mCam;
    // Falls back to Camera.main when nothing was set.
    public static Camera currentCamera { get { return mCam != null ? mCam : Camera.main; } set { mCam = value; } }
    public static MouseOrTouch currentTouch = new MouseOrTouch();
}
