/*
 * Runs the player's fighter with the same attack, damage and HP-increase flow as the enemy, but
 * its stats come from the chosen character and from saved upgrades and items. Awake picks base
 * stats and an animator for char_num 1 to 4, then multiplies each stat by 1.03 per saved upgrade
 * level. It also uses up one of each held item 4 to 6 for a 20% boost. At zero HP it sets gameOver
 * and, three seconds later, marks the user as loser and tells GameScene. FillHP sets HP directly.
 */
using UnityEngine;
using System.Collections;

public class PcControl : MonoBehaviour {

    public GameObject[] slashEffect;
    public GameObject bloodEffect;
    private SpriteRenderer sRender;
    private Animator animator;
    public float HP;
    public float MaxHP;
    public float AttackPower;
    public float HillPower;
    public float AIPower;

    private float hillsec = 3;

    void Awake()
    {
        animator = transform.Find("Char").GetComponent<Animator>();
        sRender = transform.Find("Char").GetComponent<SpriteRenderer>();
        sRender.material.shader = Shader.Find("Sprites/Additive");
        sRender.material.color = new Color(0f, 0f, 0f, 1f);
        
        // A char_num outside 1 to 4 matches no case, so the stats keep their existing field values
        // and the animator controller is left unchanged.
        switch (GameManager.Instance().char_num)
        {
            case 1:
                HP = 150; 
                AttackPower = 2.5f; 
                HillPower = 1f;
                AIPower = 20;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animator/Cha1_animator");
                break;
            case 2:
                HP = 170; 
                AttackPower = 3.5f; 
                HillPower = 1.5f;
                AIPower = 30;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animator/Cha2_animator");
                break;
            case 3:
                HP = 220; 
                AttackPower = 4.5f; 
                HillPower = 2f;
                AIPower = 40;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animator/Cha3_animator");
                break;
            case 4:
                HP = 300;
                AttackPower = 6f;
                HillPower = 4f;
                AIPower = 35;
                animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animator/Cha4_animator");
                break;
        }
        // Upgrade levels default to 1, so even a character with nothing saved gets ×1.03.
        // Character 1's HP of 150 becomes 154.5, and level 5 gives about 173.9.
        var upgradeNum = PlayerPrefs.GetInt("Char" + GameManager.Instance().char_num + "HpUpgrade", 1);
        HP = MaxHP = HP * Mathf.Pow(1.03f, upgradeNum);
        upgradeNum = PlayerPrefs.GetInt("Char" + GameManager.Instance().char_num + "PwrUpgrade", 1);
        AttackPower = AttackPower * Mathf.Pow(1.03f, upgradeNum);
        upgradeNum = PlayerPrefs.GetInt("Char" + GameManager.Instance().char_num + "HealUpgrade", 1);
        HillPower = HillPower * Mathf.Pow(1.03f, upgradeNum);
        upgradeNum = PlayerPrefs.GetInt("Char" + GameManager.Instance().char_num + "AiUpgrade", 1);
        AIPower = AIPower * Mathf.Pow(1.03f, upgradeNum);
        
        // The first HP increase waits 3 seconds, so it already uses HillPower after the item
        // boosts below.
        StartCoroutine(DoHilling(hillsec));

        for (int i = 4; i < 7; i++)
        {
            var havenum = PlayerPrefs.GetInt("Item" + i, 0);
            // Each held item 4 to 6 is used up by one per Awake and saved back. Item 4 boosts
            // HillPower, item 5 AttackPower, and item 6 both HP and MaxHP, each by 1.2; for
            // example, MaxHP 154.5 becomes 185.4.
            if (havenum > 0)
            {
                PlayerPrefs.SetInt("Item"+i, --havenum);
                switch (i)
                {
                    case 4 : 
                        HillPower *= 1.2f;
                        break;
                    case 5 :
                        AttackPower *= 1.2f;
                        break;
                    case 6 :
                        HP = MaxHP = 1.2f * MaxHP;
                        break;
                }
            }
        }
    }
    
    IEnumerator DoAttack(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // slashEffect is indexed by char_num - 1, so it needs an entry for each character. The
        // negative x scale mirrors the effect compared with the enemy's.
        var instance = Instantiate(slashEffect[GameManager.Instance().char_num - 1]) as GameObject;
        instance.transform.parent = transform.parent;
        instance.transform.localPosition = new Vector3(0, -120f, -12f);
        instance.transform.localScale = new Vector3(-100f, 100f, 1f);
        GameManager.Instance().Effect_sound("Sounds/char_sword");
    }

    IEnumerator DoDamage(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        GameManager.Instance().Effect_sound("Sounds/damage");

        var instance = Instantiate(bloodEffect) as GameObject;
        instance.transform.parent = transform.parent;
        instance.transform.localRotation = Quaternion.Euler(-45f, -140f, 0);
        instance.transform.localPosition = transform.localPosition + new Vector3(0, 20f, -2f);

        // Completing the material's running tween first lets a new hit restart the white flash
        // from the beginning.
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
        GameManager.Instance().userWin = false;
        GameObject.Find("GameScene").SendMessage("gameover", SendMessageOptions.DontRequireReceiver);
    }

    public void Attack()
    {
        if (animator)
            animator.CrossFade("Attack", 0.01f);
        StartCoroutine(DoAttack(0.5f));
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
            // Invoke is not cancelled by StopAllCoroutines. That call stops the HP-increase chain
            // and also the DoDamage just started.
            Invoke("AfterDie", 3);   
            StopAllCoroutines();
        }
        HealthBar healthBar = transform.Find("HealthBar").GetComponent<HealthBar>();
        healthBar.fillAmount = HP / MaxHP;
    }

    IEnumerator DoHilling(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        // Unlike the enemy, nothing pauses this increase; it is capped at MaxHP and then refreshes
        // the bar.
        if (HP < MaxHP)
        {
            HP += HillPower;

            if (HP > MaxHP)
            {
                HP = MaxHP;
            }

            HealthBar hpBar = transform.Find("HealthBar").GetComponent<HealthBar>();
            hpBar.fillAmount = HP / MaxHP;
        }
        // Restarts itself every fixed 3 seconds until StopAllCoroutines in Damage ends the chain.
        StartCoroutine(DoHilling(hillsec));
    }

    /// <summary>
    /// Sets HP to _hp, capped at MaxHP but with no lower limit, and eases the HealthBar child to
    /// the new ratio. For example, FillHP(500) with MaxHP 185.4 gives a full bar.
    /// </summary>
    public void FillHP(float _hp)
    {
        HP = _hp;
        if (HP > MaxHP)
        {
            HP = MaxHP;
        }
        HealthBar healthBar = transform.Find("HealthBar").GetComponent<HealthBar>();
        healthBar.fillAmount = HP / MaxHP;
    }
}
