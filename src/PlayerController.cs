/*
 * Handles the player's movement, jumping, wall sliding, dashing and melee attack. Update reads key
 * presses and starts the Dash, Attack, Damage and Die coroutines. FixedUpdate reads the movement
 * axes, refreshes the ground and wall checks and applies forces, with spacePressed carrying a jump
 * press from Update to the next physics step. The coroutines own the isDashing, isAttacking and
 * animatingDamage flags, and while these or the Health flags are set, the input and physics
 * methods return early. The public flags are read by the animation and audio components and by the
 * boss.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private float aerialControl;
    [SerializeField]
    private float wallPushForce; // force to negate wall sliding
    [SerializeField]
    private float jumpForce; // personal preference
    [SerializeField]
    private float runForce;
    [SerializeField]
    private float maxSpeed;
    [SerializeField]
    private float wallSlidingSpeed;
    [SerializeField]
    private float maxFallingSpeed;
    [SerializeField]
    private float dashingPower;
    [SerializeField]
    private float dashingTime;
    [SerializeField]
    private float dashingCooldown; // so that it can't be spammed for infinite speed
    [SerializeField]
    private float damageTime;
    [SerializeField]
    private float deathTime;

    [SerializeField]
    private float meleeAttackTime;
    [SerializeField]
    private float rangedAttackTime;

    [SerializeField]
    private float meleeAttackRange;

    [SerializeField]
    private int meleeAttackStrength;

    [SerializeField]
    private float damageKnockback;

    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private LayerMask player;
    [SerializeField]
    private LayerMask platform; // personal preference

    private Rigidbody2D rb; // Contains velocity
    private CapsuleCollider2D cc;
    private Health hc;

    [HideInInspector]
    public bool isFacingRight;
    [HideInInspector]
    public bool isTouchingWall;
    [HideInInspector]
    public bool isGrounded;
    [HideInInspector]
    public bool isSliding;
    [HideInInspector]
    public bool isWallJumping;
    [HideInInspector]
    public bool isHorizontalInput;
    [HideInInspector]
    public bool isDashing;
    [HideInInspector]
    public bool isAttacking;
    [HideInInspector]
    public bool isMelee;

    private int jumpCounter; // only 2 jumps are possible; double jump
    private const int MAX_JUMPS = 2;

    // because of how keydown works; in rare cases, the jump may not be performed because it's pressed after FixedUpdate is called

    // ideally Update() is the only method that contains input care bare; to that end, saving input to a variable temporarily

    private bool spacePressed; 
    /// <summary>
    /// Raw axis values from the latest FixedUpdate, reused within the same step by MoveHorizontally
    /// and FacingCorrectDirection.
    /// </summary>
    private float moveHorizontal;
    private float moveVertical;

    // isFacingRight might not be accurate in situations where there's no horizontal movement (when in air)
    private bool isFacingCorrectDirection;

    /// <summary>
    /// Cleared while a dash or attack runs and set again when it, or its cooldown, ends.
    /// </summary>
    private bool canDash;
    private bool canAttack;

    private bool animatingDamage;

    void Start()
    {
        spacePressed = false;
        isFacingRight = true;
        isFacingCorrectDirection = true;
        isTouchingWall = false;
        isGrounded = true;
        isSliding = false;
        isWallJumping = false;
        isDashing = false;
        canDash = true;
        canAttack = true;
        isAttacking = false;
        animatingDamage = false;
        jumpCounter = 0;
        hc = GetComponent<Health>();
        rb = GetComponent<Rigidbody2D>();
        cc = GetComponent<CapsuleCollider2D>();
    }

    private void Update()
    {
        // Because input is skipped here, key presses made during a dash, an attack or the damage
        // delay are dropped, not queued.
        if (animatingDamage || isAttacking || isDashing) {
            return;
        }
        // Damage and Die set animatingDamage before their first yield, so the check above stops
        // them from being started twice.
        if (hc.isDamaged) {
            StartCoroutine(Damage());
        } else if (hc.isDead) {
            StartCoroutine(Die());
        }
        // A press stays in spacePressed until a jump is allowed. If none is allowed, it remains
        // pending and fires on a later step, for example on landing.
        if (Input.GetKeyDown(KeyCode.Space)) {
            spacePressed = true;
        }
        if (Input.GetKeyDown(KeyCode.LeftShift) && canDash)
        {
            StartCoroutine(Dash());
        }
        if (Input.GetKeyDown(KeyCode.Mouse0) && canAttack)
        {
            StartCoroutine(Attack(true));
        }
        
    }

    void FixedUpdate()
    {

        // Time.deltaTime not required for Rigidbody2D
        if (hc.isDamaged || isAttacking || hc.isDead || isDashing) {
            return;
        }

        moveHorizontal = Input.GetAxisRaw("Horizontal");
        moveVertical = Input.GetAxisRaw("Vertical");

        isGrounded = Grounded();
        isTouchingWall = WallCheck();

        isFacingCorrectDirection = FacingCorrectDirection();
        // This reads isSliding from the previous step, before it is refreshed on the next line, so
        // a wall jump needs the player to have already been sliding.
        isWallJumping = isSliding && spacePressed;
        isSliding = isTouchingWall && isFacingCorrectDirection;
        isHorizontalInput = Mathf.Abs(moveHorizontal) > 0.1f;

        // Zero input counts as the correct direction, so the sprite keeps its facing when no key
        // is held.
        if (!isFacingCorrectDirection)
        {
            Flip(); // if it is not facing the right direction, then flip
        }

        if (isWallJumping)
        {
            Flip();
        }

        // jumping only performed if on ground or on wall; no midair jump
        // vertical velocity (y axis velocity) set to 0 to avoid being "pushed down" by the impulse force
        // spacebar is reset to false after jump has been performed so that it can only jump once

        if (isWallJumping) {
            JumpIfSpacePressed(new Vector2(transform.localScale.x * wallPushForce, jumpForce));
            isSliding = false;
            isWallJumping = false;
        }
        else if (isGrounded)
        {
            // Touching the ground restores both jumps.
            jumpCounter = 0;
            MoveHorizontally();
            JumpIfSpacePressed(new Vector2(0, jumpForce));
            
        }
        // if the player is trying to move towards a wall that is perpendicular to
        // the ground, then the player is sliding:
        // the player falls, but not too fast
        // the player's jump counter is reset, giving the player one more jump
        else if (isSliding)
        {
            // Leaving a wall by falling off it leaves one jump available.
            jumpCounter = 1;
            rb.velocity = new Vector2(rb.velocity.x, Mathf.Clamp(rb.velocity.y, -wallSlidingSpeed, float.MaxValue));
        }
        else
        {
            MoveHorizontally(aerialControl);
            JumpIfSpacePressed(new Vector2(0, jumpForce)); 
        }
        // This runs in every branch, including right after a jump impulse.
        CapVelocity();
    }

    void JumpIfSpacePressed(Vector2 force)
    {
        // For example, a ground jump makes jumpCounter 1, one air jump makes it 2, and further
        // presses wait. Walking off a ledge keeps the counter at 0, which leaves two air jumps.
        if (spacePressed && jumpCounter < MAX_JUMPS)
        {
            rb.AddForce(force, ForceMode2D.Impulse);
            spacePressed = false;
            jumpCounter++;
        }
    }

    void MoveHorizontally(float multiplier = 1)
    {
        if (isHorizontalInput)
        {
            // An impulse is added on every step with input, so speed is held down only by the
            // CapVelocity call afterwards. Airborne calls scale the impulse by aerialControl.
            rb.AddForce(new Vector2(multiplier * moveHorizontal * runForce, 0), ForceMode2D.Impulse);
        }
    }

    bool Grounded()
    {
        // The box is shrunk by 0.1 per axis and cast 0.1 down, and it can hit only layers in the
        // platform mask.
        return Physics2D.BoxCast(cc.bounds.center, cc.bounds.size - new Vector3(0.1f, 0.1f), 0f, Vector2.down, 0.1f, platform);
    }

    void CapVelocity()
    {
        Vector2 cappedVelocity = rb.velocity;
        // Keeps the sign and caps the magnitude: with maxSpeed 5, an x velocity of −8 becomes −5.
        cappedVelocity.x = Mathf.Sign(rb.velocity.x) * Mathf.Min(Mathf.Abs(rb.velocity.x), maxSpeed);
        if (!isGrounded)
        {
            // Fall speed is capped only in the air, and upward speed is not limited.
            cappedVelocity.y = Mathf.Max(rb.velocity.y, -maxFallingSpeed);
        }
        rb.velocity = cappedVelocity;
    }

    void Flip()
    {
        Vector3 scaler = gameObject.transform.localScale;
        scaler.x *= -1;
        gameObject.transform.localScale = scaler;
        // isFacingRight has to stay in step with scale.x, since WallCheck aims its ray by it.
        isFacingRight = !isFacingRight;
    }

    bool WallCheck()
    {
        // Maps true to +1 and false to −1: 2·1−1 = 1 and 2·0−1 = −1.
        Vector3 direction = Mathf.Sign(2 * Convert.ToInt32(isFacingRight) - 1) * Vector2.right;
        // The ray length is half the bounds width divided by the x scale, plus 0.4; a width of 1
        // at scale 1 gives 0.9. The ~player mask keeps the ray off the player's own layers.
        RaycastHit2D raycast = Physics2D.Raycast(cc.bounds.center, direction, (cc.bounds.size.x/(Mathf.Abs(transform.lossyScale.x)*2) + 0.4f),~player);
        // The hit layer's single bit must equal the platform mask exactly, so the platform mask is
        // expected to hold one layer.
        return raycast && (1 << raycast.collider.gameObject.layer) == platform;
    }

    RaycastHit2D CheckForEnemy()
    {
        Vector3 direction = transform.localScale.x * Vector2.right;
        // The ray starts offset toward the front by the same half-width term that WallCheck uses.
        // It has no layer mask, so it returns the first collider of any layer.
        RaycastHit2D raycast = Physics2D.Raycast(cc.bounds.center + (cc.bounds.size.x / (Mathf.Abs(transform.lossyScale.x) * 2)) * direction, direction, meleeAttackRange);
        return raycast;
    }

    bool FacingCorrectDirection()
    {
        return (moveHorizontal) * transform.localScale.x >= 0;
    }

    IEnumerator Dash()
    {
        // Nothing happens while wall sliding, and canDash stays true.
        if (!isSliding)
        {
            Debug.Log("dashing");
            canDash = false;
            isDashing = true;
            // Gravity is removed for the dash so the move stays flat, and it is restored from the
            // saved value afterwards.
            float originalGravity = rb.gravityScale;
            rb.gravityScale = 0f;
            rb.velocity = new Vector2(transform.localScale.x * dashingPower, 0);
            trailRenderer.emitting = true;
            yield return new WaitForSeconds(dashingTime);
            trailRenderer.emitting = false;
            rb.gravityScale = originalGravity;
            isDashing = false;
            // The cooldown counts from the end of the dash, so dashes start at least dashingTime +
            // dashingCooldown apart.
            yield return new WaitForSeconds(dashingCooldown);
            canDash = true;
        }
    }

    IEnumerator Attack(bool melee)
    {
        if (!isSliding)
        {
            Debug.Log("attacking");
            canAttack = false;
            isAttacking = true;
            isMelee = melee;
            if (melee)
            {
                RaycastHit2D raycast = CheckForEnemy();
                if (raycast)
                {
                    Debug.Log(raycast.collider.gameObject.tag);
                }
                // Only an Enemy-tagged hit is damaged, and that object must carry a Health
                // component.
                if (raycast && raycast.collider.gameObject.tag == "Enemy")
                {
                    Debug.Log(raycast.collider.gameObject);
                    raycast.collider.gameObject.GetComponent<Health>().TakeDamage(meleeAttackStrength);
                    if (raycast.collider.attachedRigidbody)
                    {
                        // The knockback follows the player's facing.
                        raycast.collider.attachedRigidbody.AddForce(new Vector2(transform.localScale.x * damageKnockback, 0), ForceMode2D.Force);
                    }
                }
                yield return new WaitForSeconds(meleeAttackTime);
            }
            else
            {
                yield return new WaitForSeconds(rangedAttackTime);
            }
            canAttack = true;
            isAttacking = false;
        }
    }

    private IEnumerator Damage() {
        animatingDamage = true;
        yield return new WaitForSeconds(damageTime);
        hc.isDamaged = false;
        animatingDamage = false;
    }

    /// <summary>
    /// Player death returns to build index 1, whereas the boss's death moves on to the next index.
    /// </summary>
    private IEnumerator Die() {
        animatingDamage = true;
        yield return new WaitForSeconds(deathTime);
        Destroy(gameObject);
        SceneManager.LoadScene(1);
        animatingDamage = false;
    }

    /// <summary>
    /// Draws editor-only lines for the attack and wall-check rays from the collider centre, at a
    /// quarter of the summed length.
    /// </summary>
    void OnDrawGizmos()
    {
        CapsuleCollider2D capsule = gameObject.GetComponent<CapsuleCollider2D>();
        Vector3 direction = transform.localScale.x * Vector2.right;

        // Debug Attack Raycast
        Gizmos.color = Color.green;
        Gizmos.DrawLine(capsule.bounds.center, capsule.bounds.center + ((capsule.bounds.size.x / (Mathf.Abs(transform.lossyScale.x) * 2)) + meleeAttackRange) * 0.25f * direction);

        // Debug Wall jumping raycast
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(capsule.bounds.center, capsule.bounds.center + ((capsule.bounds.size.x / (Mathf.Abs(transform.lossyScale.x) * 2)) + 0.4f) * 0.25f * direction);


        Gizmos.color = Color.white;
    }
}
