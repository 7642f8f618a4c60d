/*
 * Shows the attack animation while the raven's controller reports isAttacking and the fly
 * animation otherwise. While the Health flags are set, it only logs and leaves the current state
 * playing.
 */
using UnityEngine;

public class RavenAnimation : MonoBehaviour
{
    private const string RAVEN_FLY = "raven-fly";
    private const string RAVEN_ATTACK = "raven-attack";

    private string currentState;
    private Animator am;
    private RavenController rc;
    private Rigidbody2D rb;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        am = GetComponent<Animator>();
        rc = GetComponent<RavenController>();
        rb = GetComponent<Rigidbody2D>();
        currentState = RAVEN_FLY;
    }

    // Update is called once per frame
    void Update()
    {
        // Damage is checked before death, in the same order the controllers use.
        if (hc.isDamaged) {
            Debug.Log("animating damage");
        } else if (hc.isDead) {
            Debug.Log("animating death");
        } else if (rc.isAttacking) {
            ChangeAnimationState(RAVEN_ATTACK);
        } else {
            ChangeAnimationState(RAVEN_FLY);
        }
        
    }

    void ChangeAnimationState(string newState)
    {
        // Skipping a repeated state means am.Play is called only when the state changes.
        if (newState == currentState) return;

        am.Play(newState);
        currentState = newState;
    }
}
