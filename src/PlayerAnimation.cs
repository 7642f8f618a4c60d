/*
 * Picks one animation state per frame from the player's Health flags, its PlayerController flags
 * and its vertical velocity, checked in a fixed priority order. The state is played through the
 * Animator only when it differs from the last one.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    private const string PLAYER_IDLE = "player-idle";
    private const string PLAYER_RUN = "player-run";
    private const string PLAYER_JUMP = "player-jump";
    private const string PLAYER_FALL = "player-fall";
    private const string PLAYER_SLIDE = "player-slide";
    private const string PLAYER_DAMAGE = "player-damage";

    /// <summary>
    /// Holds the last state passed to am.Play, so a repeated request is skipped rather than
    /// replayed each frame.
    /// </summary>
    private string currentState;
    private Animator am;
    private PlayerController pc;
    private Rigidbody2D rb;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        am = GetComponent<Animator>();
        hc = GetComponent<Health>();
        pc = GetComponent<PlayerController>();
        rb = GetComponent<Rigidbody2D>();
        currentState = PLAYER_IDLE;
    }

    // Update is called once per frame
    void Update()
    {
        if (hc.isDamaged) {
            ChangeAnimationState(PLAYER_DAMAGE);
        } else if (hc.isDead) {
            ChangeAnimationState(PLAYER_DAMAGE);
        } else if (pc.isDashing) {
            ChangeAnimationState(PLAYER_JUMP);
        } else if (pc.isAttacking) {
            if (pc.isMelee) {
                ChangeAnimationState(PLAYER_DAMAGE);
            } else {
                ChangeAnimationState(PLAYER_DAMAGE);
            }
        } else if (pc.isGrounded) {
            if (pc.isHorizontalInput) {
                ChangeAnimationState(PLAYER_RUN);
            } else {
                ChangeAnimationState(PLAYER_IDLE);
            }
        } else if (pc.isSliding) {
            ChangeAnimationState(PLAYER_SLIDE);
        } else if (rb.velocity.y > 0) {
            ChangeAnimationState(PLAYER_JUMP);
        } else {
            ChangeAnimationState(PLAYER_FALL);
        }
    }

    void ChangeAnimationState(string newState)
    {
        if (newState == currentState) return;

        am.Play(newState);
        currentState = newState;
    }
}
