// The host's scene data: builds each scene by the build index that the scripts load, as Unity would
// from its scenes, with named boxes for art and plain values that make the game playable.
using System.Reflection;
using UnityEngine;

/// <summary>
/// Lays out each scene's objects by hand: build indices 0 and 1 hold only a start or restart
/// button, and 2 and 3 hold the two levels.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers. Player builds its masks as 1 &lt;&lt; layer, so the player mask is 512 and
    /// the platform mask is 256.
    /// </summary>
    public const int PlatformLayer = 8, PlayerLayer = 9;

    public static void Build(int index)
    {
        // Any other index, such as 4, builds an empty scene.
        switch (index)
        {
            case 0:
                new GameObject("StartButton").AddComponent<StartButtonController>();
                break;
            case 1:
                new GameObject("RestartButton").AddComponent<RestartButtonController>();
                break;
            case 2:
                // Boxes are centred on their position. This ground spans x -10 to 60 and y -2 to
                // 0, so the player at (0, 1), which is 2 high, starts with its feet on the
                // ground's top.
                Platform("Ground", 25, -1, 70, 2);
                Platform("Wall", 12, 1.5f, 1, 3);
                Player(0, 1);
                Raven(20, 1.2f);
                Umibozu(30, 0.75f);
                Oracle(45);
                // Spans x -200 to 200 and y -11 to -9, below every ground in both levels.
                KillZone();
                break;
            case 3:
                // A 30-wide ground from x -15 to 15, closed at each end by a wall spanning 15 to
                // 16 on its side and y -1 to 9.
                Platform("Ground", 0, -1, 30, 2);
                Platform("LeftWall", -15.5f, 4, 1, 10);
                Platform("RightWall", 15.5f, 4, 1, 10);
                Player(-10, 1);
                Boss(5, 1.5f);
                KillZone();
                break;
        }
    }

    /// <summary>Sets each named field, public or serialized private, as a scene's data does.</summary>
    public static T Set<T>(T target, object values)
    {
        foreach (var p in values.GetType().GetProperties())
        {
            typeof(T).GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, p.GetValue(values));
        }
        return target;
    }

    public static T Box<T>(string name, float x, float y, float width, float height, bool trigger = false) where T : Collider2D, new()
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y);
        var collider = go.AddComponent<T>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        return collider;
    }

    public static GameObject Platform(string name, float x, float y, float width, float height)
    {
        // Having no Rigidbody2D, platforms are the static colliders that the physics step pushes
        // bodies out of.
        var go = Box<Collider2D>(name, x, y, width, height).gameObject;
        go.tag = "Platform";
        go.layer = PlatformLayer;
        return go;
    }

    public static void Oracle(float x) => Box<Collider2D>("Oracle", x, 1.5f, 1, 3, true).gameObject.AddComponent<OracleController>();

    public static void KillZone() => Box<Collider2D>("KillZone", 0, -10, 400, 2, true).gameObject.AddComponent<LevelController>();

    static GameObject Child(GameObject parent, string name, float dx, float dy)
    {
        var go = new GameObject(name);
        // The position is set before SetParent, which keeps the world position, so the child ends
        // at parent + (dx, dy).
        go.transform.position = parent.transform.position + new Vector3(dx, dy);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static AudioSource Sound(GameObject owner, string name) => Child(owner, name, 0, 0).AddComponent<AudioSource>();

    static Health AddHealth(GameObject go, int health) => Set(go.AddComponent<Health>(), new { health, maxHealth = health });

    public static GameObject Player(float x, float y)
    {
        var go = Box<CapsuleCollider2D>("Player", x, y, 1, 2).gameObject;
        go.tag = "Player";
        go.layer = PlayerLayer;
        // Falls at 3 × 9.81 ≈ 29.4 units per second squared in the physics step.
        go.AddComponent<Rigidbody2D>().gravityScale = 3;
        // The heart prefabs stay out of the scene until instantiated. Hearts stays a separate root
        // object, which Program finds by name.
        var hearts = Set(new GameObject("Hearts").AddComponent<HealthUIController>(),
            new { heartPrefab = Engine.Prefab(new GameObject("Heart")), brokenHeartPrefab = Engine.Prefab(new GameObject("BrokenHeart")) });
        Set(AddHealth(go, 3), new { healthUIController = hearts });
        Set(go.AddComponent<PlayerController>(), new
        {
            aerialControl = 0.5f, wallPushForce = 6f, jumpForce = 9f, runForce = 1f, maxSpeed = 6f,
            wallSlidingSpeed = 2f, maxFallingSpeed = 15f, dashingPower = 15f, dashingTime = 0.2f, dashingCooldown = 1f,
            damageTime = 0.5f, deathTime = 1f, meleeAttackTime = 0.3f, rangedAttackTime = 0.5f, meleeAttackRange = 1.5f,
            meleeAttackStrength = 1, damageKnockback = 300f, trailRenderer = go.AddComponent<TrailRenderer>(),
            player = (LayerMask)(1 << PlayerLayer), platform = (LayerMask)(1 << PlatformLayer),
        });
        go.AddComponent<Animator>();
        go.AddComponent<PlayerAnimation>();
        // Each sound is a child of the player, which Program.Show needs in order to list what the
        // player played.
        Set(go.AddComponent<PlayerAudio>(), new
        {
            playerRun = Sound(go, "run"), playerJump = Sound(go, "jump"), playerFall = Sound(go, "fall"),
            playerSlide = Sound(go, "slide"), playerDamage = Sound(go, "damage"), playerDeath = Sound(go, "death"),
            playerDash = Sound(go, "dash"), playerAttack = Sound(go, "attack"),
        });
        return go;
    }

    static GameObject Bullet(float force)
    {
        // The bullet is a trigger with no gravity. It is built, then taken out of the scene as a
        // prefab along with its sound child.
        var go = Box<Collider2D>("Bullet", 0, 0, 0.3f, 0.3f, true).gameObject;
        go.AddComponent<Rigidbody2D>().gravityScale = 0;
        Set(go.AddComponent<BulletController>(), new { force });
        Set(go.AddComponent<BulletAudio>(), new { inAir = Sound(go, "inAir") });
        return Engine.Prefab(go);
    }

    static GameObject Enemy<T>(string name, float x, float y, float width, float height, int health, bool trigger = false) where T : Collider2D, new()
    {
        var go = Box<T>(name, x, y, width, height, trigger).gameObject;
        go.tag = "Enemy";
        AddHealth(go, health);
        go.AddComponent<Animator>();
        return go;
    }

    public static GameObject Raven(float x, float y)
    {
        // A trigger with no Rigidbody2D, so the physics step reports its overlaps only with
        // objects that have a body, such as the player.
        var go = Enemy<Collider2D>("Raven", x, y, 1, 1, 1, true);
        Set(go.AddComponent<RavenController>(), new { bullet = Bullet(5f), bulletPos = Child(go, "BulletPos", 0, -0.7f).transform, launch = Sound(go, "launch") });
        go.AddComponent<RavenAnimation>();
        Set(go.AddComponent<RavenAudio>(), new { ravenFly = Sound(go, "fly") });
        return go;
    }

    public static GameObject Umibozu(float x, float y)
    {
        // It is 1.5 high at y 0.75, so it spans 0 to 1.5 and rests on the ground.
        var go = Enemy<CapsuleCollider2D>("Umibozu", x, y, 1, 1.5f, 2);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<UmibozuController>();
        go.AddComponent<UmibozuAnimation>();
        Set(go.AddComponent<UmibozuAudio>(), new { umibozuWalk = Sound(go, "walk"), umibozuCharge = Sound(go, "charge") });
        return go;
    }

    public static GameObject Boss(float x, float y)
    {
        var go = Enemy<PolygonCollider2D>("Boss", x, y, 2, 3, 3);
        go.AddComponent<Rigidbody2D>();
        Set(go.AddComponent<BossController>(), new { bullet = Bullet(0f), bulletPos = Child(go, "BulletPos", 1.3f, 0.5f), attackDelay = 2f });
        return go;
    }
}
