/*
 * Switches between the walk and charge animations from uc.isAttacking, and only logs while Health
 * reports damage or death.
 */
using UnityEngine;

public class UmibozuAnimation : MonoBehaviour
{
    /// <summary>
    /// Not const, because Update overwrites it with the charge state.
    /// </summary>
    private string UMIBOZU_WALK = "umibozu-walk";
    private const string UMIBOZU_AGRO = "umibozu-charge";

    private string currentState;
    private Animator am;
    private UmibozuController uc;
    private Rigidbody2D rb;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        am = GetComponent<Animator>();
        uc = GetComponent<UmibozuController>();
        rb = GetComponent<Rigidbody2D>();
        currentState = UMIBOZU_WALK;
    }

    // Update is called once per frame
    void Update()
    {
        if (hc.isDamaged) {
            Debug.Log("animating damage");
        } else if (hc.isDead) {
            Debug.Log("animating death");
        } else if (uc.isAttacking) {
            ChangeAnimationState(UMIBOZU_AGRO);
            // After the first attack, the walk state name holds the charge state, so later
            // non-attacking frames also play the charge animation.
            UMIBOZU_WALK = UMIBOZU_AGRO;
        } else {
            ChangeAnimationState(UMIBOZU_WALK);
        }
        
    }

    void ChangeAnimationState(string newState)
    {
        if (newState == currentState) return;

        am.Play(newState);
        currentState = newState;
    }
}
