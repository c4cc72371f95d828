/*
 * Runs the enemy fighter. Its stats scale with GameManager's CurrentStage, a coroutine raises HP
 * every hillsec seconds, and Damage lowers HP and refreshes the HealthBar child. Stop_hill pauses
 * the HP increase for 30 seconds and shows a countdown label. Attack and Damage are called from
 * outside; each plays an animation, then a coroutine adds the slash or blood effect after a short
 * delay. At zero HP it sets the shared gameOver flag and, three seconds later, marks the user as
 * winner and tells GameScene the game is over.
 */
using UnityEngine;
using System.Collections;

public class NpcControl : MonoBehaviour {
    
    public GameObject slashEffect;
    public GameObject bloodEffect;
    public UILabel hillStopTime;
    private SpriteRenderer sRender;
    private Animator animator;
    public float HP;
    public float MaxHP;
    public float AttackPower;
    public float HillPower;
    private float hillsec = 3, StopHealMs = 0;
    public float attackSec = 1f;

    void Awake()
    {
        animator = transform.Find("Char").GetComponent<Animator>();
        sRender = transform.Find("Char").GetComponent<SpriteRenderer>();
        sRender.material.shader = Shader.Find("Sprites/Additive");
        // DoDamage tweens this material color to white and then back to this black.
        sRender.material.color = new Color(0f, 0f, 0f, 1f);

        animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animator/em_"+GameManager.Instance().CurrentStage+"_animator");
        // Stats grow with the stage. Stage 0 gives HP 100, attack 5, HP increase 1 and hillsec
        // 2.9. Stage 10 gives HP of about 405 (100 × 1.15^10) and hillsec of about 2.69.
        HP = MaxHP = 100f * Mathf.Pow(1.15f, GameManager.Instance().CurrentStage);
        AttackPower = 5 * Mathf.Pow(1.14f, GameManager.Instance().CurrentStage);
        HillPower = 1 * Mathf.Pow(1.14f, GameManager.Instance().CurrentStage);
        attackSec = 0.8f - (0.03f * Mathf.Pow(1.12f, GameManager.Instance().CurrentStage));
        hillsec = 3f - (0.1f * Mathf.Pow(1.12f, GameManager.Instance().CurrentStage));
        StartCoroutine(DoHilling(hillsec));
    }

    IEnumerator DoAttack(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        var instance = Instantiate(slashEffect) as GameObject;
        instance.transform.parent = transform.parent;
        instance.transform.localPosition = new Vector3(0, -120f, -12f);
        instance.transform.localScale = new Vector3(100f, 100f, 1f);
        GameManager.Instance().Effect_sound("Sounds/enemy_sword");
    }

    IEnumerator DoDamage(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        GameManager.Instance().Effect_sound("Sounds/damage");

        var instance = Instantiate(bloodEffect) as GameObject;
        instance.transform.parent = transform.parent;
        instance.transform.localPosition = transform.localPosition + new Vector3(0, 20f, -2f);

        // Completing any running tween on the material first lets a new hit restart the flash from
        // white, even in the middle of a fade.
        Holoville.HOTween.HOTween.Complete(sRender.material);
        var seq = new Holoville.HOTween.Sequence(new Holoville.HOTween.SequenceParms());
        var parms = new Holoville.HOTween.TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f));
        seq.Append(Holoville.HOTween.HOTween.To(sRender.material, 0.01f, parms));

        var parms1 = new Holoville.HOTween.TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f));
        seq.Append(Holoville.HOTween.HOTween.To(sRender.material, 1.0f, parms1));

        seq.Play();
    }

    void AfterDie()
    {
        GameManager.Instance().userWin = true;
        GameObject.Find("GameScene").SendMessage("gameover", SendMessageOptions.DontRequireReceiver);
    }

    public void Attack()
    {
        if (animator)
            animator.CrossFade("Attack", 0.1f);
        StartCoroutine(DoAttack(0.5f));
    }

    public void Stop_hill()
    {
        StopHealMs = 30;
        hillStopTime.text = "00:30";
        hillStopTime.transform.parent.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!GameManager.Instance().gameOver)
        {
            // StopHealMs counts seconds, and the label shows whole minutes and seconds; for
            // example, 75.4 gives 01:15. The casts run before / and %, so both results are
            // integers.
            if (StopHealMs > 0)
            {
                StopHealMs -= Time.deltaTime;
                int mi = (int)StopHealMs / 60;
                int se = (int)StopHealMs % 60;
                hillStopTime.text = string.Format("{0:D2}", mi) + ":" + string.Format("{0:D2}", se);
            }
            else if (StopHealMs < 0)
            {
                StopHealMs = 0;
                hillStopTime.text = "00:00";
                hillStopTime.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void Damage(float _damage)
    {
        if (animator)
            animator.CrossFade("Damage", 0.01f);

        StartCoroutine(DoDamage(0.4f));

        HP -= _damage;
        if (HP <= 0)
        {
            HP = 0;
            GameManager.Instance().gameOver = true;
            if (animator)
                animator.CrossFade("Death", 0.01f);
            Invoke("AfterDie", 3);
            // StopAllCoroutines ends the HP-increase chain and also the DoDamage started above, so
            // the killing hit shows no blood or flash. AfterDie is scheduled with Invoke, which
            // StopAllCoroutines does not cancel.
            StopAllCoroutines();
        }
        HealthBar healthBar = transform.Find("HealthBar").GetComponent<HealthBar>();
        // HP / MaxHP goes to the bar, which eases both sprites toward it; at zero HP the bar
        // drains to 0.
        healthBar.fillAmount = HP / MaxHP;
    }

    IEnumerator DoHilling(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        // There is no increase while Stop_hill's countdown is running, and the result is capped at
        // MaxHP.
        if (HP < MaxHP && StopHealMs <= 0)
        {
            HP += HillPower;

            if (HP > MaxHP)
            {
                HP = MaxHP;
            }
            
            HealthBar hpBar = transform.Find("HealthBar").GetComponent<HealthBar>();
            hpBar.fillAmount = HP / MaxHP;
        }
        // Each run starts its successor, so the chain repeats every hillsec seconds until
        // StopAllCoroutines in Damage ends it.
        StartCoroutine(DoHilling(hillsec));
    }
}
