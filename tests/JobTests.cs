/*
 * Drives the game's scenes frame by frame and checks player movement, combat, health, enemies and
 * scene loading against them. Load points the engine's builder at Scenes.Build and then loads a
 * scene by index. Flat builds a small arena in scene 4, and Run presses keys, holds a horizontal
 * axis value, steps frames and then releases the axis. Assertions read component state directly,
 * and private tuning fields through reflection. All tests share static engine and input state, so
 * the assembly attribute runs them one at a time.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job: scenes built by the start's builder, stepped with input as a player presses it.</summary>
public class JobTests
{
    /// <summary>
    /// Frames per second of simulated time: a duration in seconds times this gives a frame count,
    /// e.g. a time of 0.5 becomes 25 frames.
    /// </summary>
    const int Second = 50;

    static GameObject Load(int scene)
    {
        // The builder is set before loading so that the requested index is filled by Scenes.Build;
        // Find returns null when the built scene has no object named Player.
        Engine.builder = Scenes.Build;
        Engine.Load(scene);
        return GameObject.Find("Player");
    }

    /// <summary>The empty end scene with a long ground, a tall wall and the player at the origin.</summary>
    static GameObject Flat(float wallX = 100)
    {
        // Load's returned player is discarded; the platforms and the player made below are added
        // on top of whatever scene 4 holds.
        Load(4);
        Scenes.Platform("Ground", 0, -1, 200, 2);
        Scenes.Platform("Wall", wallX, 5, 1, 12);
        var player = Scenes.Player(0, 1);
        // One stepped frame runs the new objects once before any test input arrives.
        Run(1);
        return player;
    }

    static void Run(int frames, float horizontal = 0, params KeyCode[] keys)
    {
        // Each key is pressed once before stepping, while the axis value stays in effect for every
        // frame and is reset afterwards, so the next Run starts with no horizontal input.
        foreach (var key in keys) Input.Press(key);
        Input.SetAxis("Horizontal", horizontal);
        Engine.Step(frames);
        Input.SetAxis("Horizontal", 0);
    }

    /// <summary>
    /// Reads an instance field of any visibility and converts it to float, which also covers int
    /// fields such as meleeAttackStrength; an unknown name makes GetField return null and the
    /// GetValue call throws.
    /// </summary>
    static float Field(object o, string name) =>
        Convert.ToSingle(o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o));

    static Vector2 Velocity(GameObject go) => go.GetComponent<Rigidbody2D>().velocity;
    /// <summary>
    /// Only direct children are searched, and First throws when no child has the name.
    /// </summary>
    static AudioSource Sound(GameObject go, string name) => go.transform.Cast<Transform>().First(t => t.gameObject.name == name).GetComponent<AudioSource>();
    static string State(GameObject go) => go.GetComponent<Animator>().state;
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// Counts direct children of Hearts by name; with 2 of 3 health the tests expect 2 "Heart" and
    /// 1 "BrokenHeart".
    /// </summary>
    static int Hearts(string name) => GameObject.Find("Hearts").transform.Cast<Transform>().Count(t => t.gameObject.name == name);

    static void DiesAndNoSceneLoads(GameObject enemy, float deathTime)
    {
        enemy.GetComponent<Health>().TakeDamage(2);
        // Waiting deathTime plus one frame lets the removal happen; Assert.False then relies on
        // Unity's bool conversion, which is false for a destroyed object.
        Run((int)(deathTime * Second) + 1);
        Assert.False(enemy);
        // The scene index stays 4, so an enemy death loads nothing, unlike the player's death or
        // the boss's.
        Assert.Equal(4, Scene);
    }

    [Fact]
    public void ButtonsLoadTheirScenes()
    {
        Load(0);
        GameObject.Find("StartButton").GetComponent<StartButtonController>().OnStartButtonClick();
        // The load is checked only after a stepped frame.
        Run(1);
        Assert.Equal(2, Scene);
        Load(1);
        GameObject.Find("RestartButton").GetComponent<RestartButtonController>().OnRestartButtonClick();
        Run(1);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void RunningTurnsAndCapsTheSpeed()
    {
        var player = Flat();
        float maxSpeed = Field(player.GetComponent<PlayerController>(), "maxSpeed");
        Run(Second, 1);
        // After a second of full right input the speed sits within 0.5 below the cap, and the
        // positive x scale means the player faces right.
        Assert.InRange(Velocity(player).x, maxSpeed - 0.5f, maxSpeed);
        Assert.True(player.transform.localScale.x > 0);
        Run(Second, -1);
        Assert.InRange(Velocity(player).x, -maxSpeed, 0.5f - maxSpeed);
        Assert.True(player.transform.localScale.x < 0);
        // A second left after a second right brings the player back below x = 5, so the turn
        // reverses travel rather than only braking.
        Assert.True(player.transform.position.x < 5);
    }

    [Fact]
    public void JumpsTwiceBeforeLanding()
    {
        var player = Flat();
        Run(2, 0, KeyCode.Space);
        Assert.True(Velocity(player).y > 0);
        Run(10);
        float falling = Velocity(player).y;
        Run(2, 0, KeyCode.Space);
        // The second press adds more than 5 to the falling speed; the third press below changes
        // nothing, and the speed keeps dropping.
        Assert.True(Velocity(player).y > falling + 5);
        Run(10);
        falling = Velocity(player).y;
        Run(2, 0, KeyCode.Space);
        Assert.True(Velocity(player).y < falling);
        Run(2 * Second);
        Assert.True(player.GetComponent<PlayerController>().isGrounded);
    }

    [Fact]
    public void WallSlideHoldsTheFallAndWallJumpPushesOff()
    {
        // A wall at x = 2 lies within reach of a jump with right held.
        var player = Flat(wallX: 2);
        var pc = player.GetComponent<PlayerController>();
        Run(2, 1, KeyCode.Space);
        Run(Second / 2, 1);
        Assert.True(pc.isSliding);
        Assert.Equal("player-slide", State(player));
        Assert.True(Sound(player, "slide").plays > 0);
        // Falling is no faster than wallSlidingSpeed, with 1 of slack.
        Assert.True(Velocity(player).y >= -Field(pc, "wallSlidingSpeed") - 1);
        Run(1, 1, KeyCode.LeftShift);
        // A dash press is refused while sliding.
        Assert.False(pc.isDashing);
        Run(2, 1, KeyCode.Space);
        // The wall jump flips the player to face left and pushes it up and away from the wall.
        Assert.True(player.transform.localScale.x < 0);
        Assert.True(Velocity(player).x < 0 && Velocity(player).y > 0);
    }

    [Fact]
    public void DashGoesLevelAndWaitsForTheCooldown()
    {
        var player = Flat();
        var pc = player.GetComponent<PlayerController>();
        var rb = player.GetComponent<Rigidbody2D>();
        float gravity = rb.gravityScale;
        Run(1, 0, KeyCode.LeftShift);
        Assert.True(pc.isDashing);
        Assert.Equal(0, rb.gravityScale);
        Assert.True(player.GetComponent<TrailRenderer>().emitting);
        // The player faces right at the start, so the dash velocity is +dashingPower with no
        // vertical part, since gravity is zeroed.
        Assert.Equal(new Vector2(Field(pc, "dashingPower"), 0), rb.velocity);
        Run(Second / 2);
        Assert.False(pc.isDashing);
        Assert.Equal(gravity, rb.gravityScale);
        Assert.False(player.GetComponent<TrailRenderer>().emitting);
        Run(1, 0, KeyCode.LeftShift);
        // The press right after the dash ends is refused, and one a second later is accepted, so
        // the cooldown runs out between those two presses.
        Assert.False(pc.isDashing);
        Run(Second);
        Run(1, 0, KeyCode.LeftShift);
        Assert.True(pc.isDashing);
    }

    [Fact]
    public void MeleeHurtsOnlyEnemiesAndPushesThemAway()
    {
        foreach (var tag in new[] { "Enemy", "Untagged" })
        {
            var player = Flat();
            // The target stands 1.6 to the right, within melee reach; the loop repeats with a
            // fresh arena for each tag.
            var target = Scenes.Umibozu(1.6f, 0.75f);
            target.tag = tag;
            Run(1, 0, KeyCode.Mouse0);
            var health = target.GetComponent<Health>();
            int strength = (int)Field(player.GetComponent<PlayerController>(), "meleeAttackStrength");
            // Only the Enemy-tagged target loses meleeAttackStrength and is pushed right, away
            // from the player.
            Assert.Equal(tag == "Enemy" ? health.maxHealth - strength : health.maxHealth, health.health);
            Assert.Equal(tag == "Enemy", Velocity(target).x > 0);
        }
    }

    [Fact]
    public void DamageRedrawsHeartsIgnoresHitsForAWhileAndDeathLoadsSceneOne()
    {
        var player = Flat();
        var health = player.GetComponent<Health>();
        health.TakeDamage(1);
        Run(1);
        // The player starts at 3: one hit leaves 2 full hearts and 1 broken heart after a frame of
        // redraw.
        Assert.Equal((2, 2, 1), (health.health, Hearts("Heart"), Hearts("BrokenHeart")));
        health.TakeDamage(1);
        // A second hit in the same window is ignored.
        Assert.Equal(2, health.health);
        Run((int)(Field(player.GetComponent<PlayerController>(), "damageTime") * Second));
        // After damageTime has passed, 2 damage takes the remaining 2, leaving 0 full hearts and 3
        // broken ones.
        health.TakeDamage(2);
        Run(1);
        Assert.Equal((0, 0, 3), (health.health, Hearts("Heart"), Hearts("BrokenHeart")));
        Run((int)(Field(player.GetComponent<PlayerController>(), "deathTime") * Second) + 1);
        Assert.False(player);
        // The player's death loads scene 1.
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void HealAndMaxHealthStayInBoundsAndRedraw()
    {
        var health = Flat().GetComponent<Health>();
        // Heal clamps health to the range 0 to maxHealth: +5 from 3 stays 3, and -5 gives 0.
        health.Heal(5);
        Assert.Equal(3, health.health);
        health.Heal(-5);
        Assert.Equal(0, health.health);
        health.Heal(2);
        health.IncreaseMaxHealth(2);
        Run(1);
        // Raising the cap to 5 keeps health at 2 and redraws 2 full hearts and 3 broken ones;
        // lowering it to 4 leaves 2 broken.
        Assert.Equal((2, 5, 2, 3), (health.health, health.maxHealth, Hearts("Heart"), Hearts("BrokenHeart")));
        health.DecreaseMaxHealth(1);
        Run(1);
        Assert.Equal((2, 4, 2, 2), (health.health, health.maxHealth, Hearts("Heart"), Hearts("BrokenHeart")));
    }

    [Fact]
    public void AnimationAndSoundsFollowThePlayersState()
    {
        var player = Flat();
        Run(10, 1);
        Assert.Equal("player-run", State(player));
        // The run sound plays once over 10 frames, so it is not restarted each frame.
        Assert.Equal(1, Sound(player, "run").plays);
        Run(Second);
        Assert.Equal("player-idle", State(player));
        Run(3, 0, KeyCode.Space);
        Assert.Equal("player-jump", State(player));
        Run(5);
        // While still rising no fall sound plays; it starts only once the fall state is reached.
        Assert.Equal(0, Sound(player, "fall").plays);
        Assert.Equal(1, Sound(player, "jump").plays);
        Run(15);
        Assert.Equal("player-fall", State(player));
        Assert.True(Sound(player, "fall").plays > 0);
        player.GetComponent<Health>().TakeDamage(1);
        Run(1);
        Assert.Equal("player-damage", State(player));
        Assert.True(Sound(player, "damage").plays > 0);
    }

    [Fact]
    public void RavenFacesAttacksInRangeAndDies()
    {
        var player = Flat();
        // The raven starts 4 units to the left of the player, so it turns left and starts
        // attacking on the first frame.
        var raven = Scenes.Raven(-4, 1.2f);
        var rc = raven.GetComponent<RavenController>();
        Run(1);
        Assert.True(raven.transform.localScale.x < 0);
        Assert.True(rc.isAttacking);
        Run((int)(2 * rc.attackDelay * Second) + 1);
        // 2 × attackDelay + 1 frames hold two launches.
        Assert.Equal(2, Sound(raven, "launch").plays);
        Assert.Equal("raven-attack", State(raven));
        // Moving the player to x = 20 takes it out of range, so attacks stop and the launch count
        // stays at 2.
        player.transform.position = new Vector3(20, 1);
        Run(2 * Second);
        Assert.False(rc.isAttacking);
        Assert.Equal(2, Sound(raven, "launch").plays);
        DiesAndNoSceneLoads(raven, rc.deathTime);
    }

    [Fact]
    public void BulletFliesAtThePlayerAndIsGoneOnHitOrAfterItsLifetime()
    {
        foreach (var lifetime in new[] { 7f, 0.5f })
        {
            var player = Flat();
            var raven = Scenes.Raven(-4, 1.2f);
            var prefab = raven.GetComponent<RavenController>().bullet.GetComponent<BulletController>();
            prefab.lifetime = lifetime;
            Run(Second + 3);
            var bullet = GameObject.Find("Bullet");
            // Removing the raven stops further shots, so only this bullet is checked.
            UnityEngine.Object.Destroy(raven);
            Assert.InRange(Velocity(bullet).magnitude, prefab.force - 0.01f, prefab.force + 0.01f);
            Assert.True(Velocity(bullet).x > 0);
            Run(Second);
            Assert.False(bullet);
            Assert.Equal(lifetime > 1 ? 2 : 3, player.GetComponent<Health>().health);
        }
    }

    [Fact]
    public void UmibozuWalksChargesHurtsAndDies()
    {
        var player = Flat();
        var umibozu = Scenes.Umibozu(5, 0.75f);
        var uc = umibozu.GetComponent<UmibozuController>();
        Run(5);
        // Starting right of the player, the umibozu walks left at walkSpeed.
        Assert.Equal(-uc.walkSpeed, Velocity(umibozu).x, 0.01f);
        Assert.True(umibozu.transform.localScale.x < 0);
        Assert.True(Sound(umibozu, "walk").plays > 0);
        Run(3 * Second);
        Assert.True(uc.isAttacking);
        Assert.Equal("umibozu-charge", State(umibozu));
        // Three seconds hold at most six plays of the half-second clip.
        Assert.InRange(Sound(umibozu, "charge").plays, 1, 6);
        // Exactly one hit lands during the charge.
        Assert.Equal(2, player.GetComponent<Health>().health);
        DiesAndNoSceneLoads(umibozu, uc.deathTime);
    }

    [Fact]
    public void BossMovesFacesShootsTradesHitsAndItsDeathLoadsTheNextScene()
    {
        Load(3);
        var boss = GameObject.Find("Boss");
        float path = 0;
        // Adds up the per-frame distance over about two seconds; the boss must move between 1 and
        // 100 units and end facing left.
        for (int i = 0; i < 2 * Second + 2; i++)
        {
            var before = boss.transform.position;
            Run(1);
            path += Vector2.Distance(before, boss.transform.position);
        }
        Assert.InRange(path, 1, 100);
        Assert.True(boss.transform.localScale.x < 0);
        var bullet = GameObject.Find("Bullet").GetComponent<BulletController>();
        Assert.Equal((3f, 3f), (bullet.lifetime, bullet.force));

        var player = Flat();
        // With maxSpeed 0 the boss stays put; the player dropped just above it takes 1 damage and
        // is pushed left.
        Scenes.Boss(2.5f, 1.5f).GetComponent<BossController>().maxSpeed = 0;
        player.transform.position = new Vector3(2, 4.05f);
        Run(3);
        Assert.Equal(2, player.GetComponent<Health>().health);
        Assert.True(Velocity(player).x < 0);

        player = Flat();
        boss = Scenes.Boss(3.5f, 1.5f);
        boss.GetComponent<BossController>().maxSpeed = 0;
        // Dashing into a still boss costs the player nothing and leaves the boss at 2 health,
        // pushed right.
        Run(1, 0, KeyCode.LeftShift);
        Run(10);
        Assert.Equal((3, 2), (player.GetComponent<Health>().health, boss.GetComponent<Health>().health));
        Assert.True(Velocity(boss).x > 0);

        Run(Second);
        boss.GetComponent<Health>().TakeDamage(2);
        Run(2 * Second);
        // The boss's death loads scene 5.
        Assert.Equal(5, Scene);
    }

    [Fact]
    public void KillZoneKillsWhateverHasHealth()
    {
        Load(4);
        Scenes.KillZone();
        // The player and the umibozu both start at y = -5, inside the kill zone.
        var player = Scenes.Player(0, -5);
        var umibozu = Scenes.Umibozu(5, -5);
        Run(Second);
        Assert.True(player.GetComponent<Health>().isDead && umibozu.GetComponent<Health>().isDead);
        Run(2 * Second);
        // The player's death from the kill zone loads scene 1.
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void OracleLoadsTheNextSceneForThePlayerOnly()
    {
        Flat().transform.position = new Vector3(-20, 1);
        Scenes.Oracle(3);
        // The player is moved 20 units left, out of reach, and an umibozu falls onto the oracle
        // instead; the scene must stay 4.
        Scenes.Umibozu(3, 4);
        Run(Second);
        Assert.Equal(4, Scene);
        Flat();
        Scenes.Oracle(3);
        Run(Second, 1);
        // The player running right into the oracle loads scene 5.
        Assert.Equal(5, Scene);
    }
}
