/*
 * Animates a UILabel's integer toward a target set by SetNum. Each frame it eases a float by a
 * growing fraction of the gap and prints the rounded value, with thousands separators if comma is
 * set.
 */
using UnityEngine;

public class IncreasingNum : MonoBehaviour {

    private UILabel label;
    private int ToNum, DisplayNum;
    private float CurrentNum;
    public bool comma = true;

    private float rate = 0.01f;
    
    void Awake() {
        label = GetComponent<UILabel>();
    }

    void Update ()
    {
        if (ToNum != DisplayNum)        {
            rate += 0.001f;
            // Going from 0 to 1000, the first frame uses rate 0.011 and moves to 11. Rate keeps
            // rising, so the steps speed up, and the value snaps to the target once within 1.
            CurrentNum += (ToNum - CurrentNum) * rate;
            if (Mathf.Abs(ToNum - CurrentNum) < 1)
            {
                CurrentNum = ToNum;
                DisplayNum = ToNum;
            }
            DisplayNum = Mathf.RoundToInt(CurrentNum);
            label.text = comma ? DisplayNum.ToString("#,##0") : DisplayNum.ToString();
        }
	}

    public void SetNum(int _num)
    {
        if (label == null)
            label = GetComponent<UILabel>();
        // The start value is parsed from the label's current text with commas removed, so that
        // text must be a plain integer.
        CurrentNum = DisplayNum = int.Parse(label.text.Replace(",", string.Empty));
        ToNum = _num;
        rate = 0.01f;
    }
}
