/*
 * Shows a value as two stacked NGUI sprite fills that both ease toward each new value, Fore in 0.3
 * seconds and Middle in 1.2, so Middle trails behind and marks the recent change.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	private UISprite Middle;
    private UISprite Fore;
    public float foreTime = 0.3f;
    public float middleTime = 1.2f;
    	
	// Use this for initialization
	void Start ()
	{
        Middle = transform.Find("Middle").GetComponent<UISprite>();
        Fore = transform.Find("Fore").GetComponent<UISprite>();
        Fore.fillAmount = Middle.fillAmount = 1;
    }

    /// <summary>
    /// Setting skips sprites not yet found, so an assignment made before Start has no effect.
    /// Reading returns Fore's current fill, which may still be mid-tween.
    /// </summary>
    public float fillAmount
    {
        set
        {
            if (Middle != null)
            {
                var parms = new Holoville.HOTween.TweenParms().Prop("fillAmount", value).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
                Holoville.HOTween.HOTween.To(Middle, middleTime, parms);
            }
            if (Fore != null)
            {
                var parms = new Holoville.HOTween.TweenParms().Prop("fillAmount", value).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
                Holoville.HOTween.HOTween.To(Fore, foreTime, parms);
            }
        }

        get
        {
            return Fore.fillAmount;
        }
    }
		
}
