/*
 * Plays sounds each frame from the same flags and priority order as the player animation: damage,
 * death, dash, attack, ground, slide, then rising or falling.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    public AudioSource playerRun;
    public AudioSource playerJump;
    public AudioSource playerFall;
    public AudioSource playerSlide;
    public AudioSource playerDamage;
    public AudioSource playerDeath;
    public AudioSource playerDash;
    public AudioSource playerAttack;
    private PlayerController pc;
    private Rigidbody2D rb;
    private Health hc;
    // Start is called before the first frame update
    void Start()
    {
        hc = GetComponent<Health>();
        pc = GetComponent<PlayerController>();
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (hc.isDamaged) {
            playerDamage.Play();
        } else if (hc.isDead) {
            playerDeath.Play();
        } else if (pc.isDashing) {
            playerDash.Play();
        } else if (pc.isAttacking) {
            if (pc.isMelee) {
                // Only melee attacks play a sound.
                playerAttack.Play();
            }
        } else if (pc.isGrounded) {
            // The run and jump sounds are guarded by isPlaying so their clips are not restarted
            // each frame. The run sound plays only while there is horizontal input.
            if (pc.isHorizontalInput && !playerRun.isPlaying) {
                playerRun.Play();
            }
        } else if (pc.isSliding) {
            playerSlide.Play();
        } else if (rb.velocity.y > 0) {
            if (!playerJump.isPlaying) {
                playerJump.Play();
            }
        } else {
            playerFall.Play();
        }
    }
}
