using Pathfinding;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the level's scene holds, built in code: ground on layer Ground with the hero at x 0, then to
/// the right a slime, a ghost, a flying and a walking enemy, the moving terrain, the boss door and
/// the boss trigger. Build index 0 is the menu scene, which is not in this project: it is empty.
/// </summary>
public static class Level
{
    public static GameObject Hero, Slime, Ghost, Flyer, Walker, Terrain, Door, BossTrigger, BossBar, PauseMenuUI, Label, MainCamera;

    /// <summary>Starts the program's world: registers both scenes and loads the level.</summary>
    public static void Load()
    {
        Engine.Reset();
        PauseMenu.GameIsPaused = false;
        Engine.RegisterScene(0, "Menu", () => { });
        Engine.RegisterScene(1, "Level", Build);
        Engine.LoadScene(1);
    }

    private static void Build()
    {
        Solid("Ground", 50, -1, 200, 2);
        Solid("WallLeft", -8, 5, 1, 20);
        Solid("WallRight", 100, 5, 1, 20);

        Hero = Body("Hero", "Player", 0, 0.4f, 5f);
        Hero.AddComponent<CircleCollider2D>().radius = 0.4f;
        Hero.AddComponent<CharacterStats>().Set("moveSpeed", 5f).Set("jumpForce", 450f).Set("baseHealth", 10f);
        Hero.AddComponent<PlayerActions>();
        var swapRange = Child(Hero, "SwapRange", 0, 0).AddComponent<CircleCollider2D>();
        swapRange.isTrigger = true;
        swapRange.radius = 1.5f;
        Hero.AddComponent<CharacterHandler>().Set("playerCharacter", Hero).Set("groundCheck", Child(Hero, "GroundPosition", 0, -0.4f).transform)
            .Set("whatIsGround", (LayerMask)LayerMask.GetMask("Ground"));
        Hero.AddComponent<PlayerController>().Set("swapRange", swapRange);
        HitBox(Hero, 0.6f, 0.8f);
        Child(Hero, "AttackOrigin", 0.3f, 0);
        Child(Hero, "BossTargetLeft", -2.5f, 0.2f);
        Child(Hero, "BossTargetRight", 2.5f, 0.2f);

        Slime = Slimy("Slime", 8);

        GameObject projectile = Engine.Prefab(Body("GhostProjectile", "Untagged", 0, 0, 0f));
        projectile.AddComponent<CircleCollider2D>().Set("isTrigger", true).radius = 0.1f;
        projectile.AddComponent<GhostProjectile>();
        Ghost = Enemy("Ghost", 20, 2f, 0f, 0.5f, 0f, true);
        Ghost.AddComponent<GhostActions>().Set("ghostProjectile", projectile).Set("playerRangeCollider", Range(Child(Ghost, "Range", 0, 0), 6f));
        Ghost.AddComponent<GhostAI>().Set("target", Hero.transform);
        Ghost.AddComponent<AIPath>().endReachedDistance = 3f;
        Ghost.AddComponent<AIDestinationSetter>();
        Ghost.AddComponent<Seeker>();

        Flyer = Enemy("Flyer", 30, 0.6f, 0f, 4f, 0f, true);
        Flyer.AddComponent<Flyable>();
        Walker = Enemy("Walker", 36, 0.4f, 1f, 4f, 350f, false);
        Walker.AddComponent<NonFlyable>();

        Terrain = Solid("MovingTerrain", 44, 0.5f, 3, 1);
        Terrain.AddComponent<MoveableTerrain>().Set("target", Marker("MovingTerrainTarget", 44, 3)).Set("interactRange", Range(Child(Terrain, "InteractRange", 0, 0), 3f));

        Door = Solid("BossDoor", 54, 2, 1, 4);
        Door.AddComponent<BossDoor>().Set("target", Marker("BossDoorTarget", 54, 6.5f)).Set("interactRange", Range(Child(Door, "InteractRange", 0, 0), 3f));
        Door.AddComponent<SpawnOnActivate>().Set("enemyToSpawn", Engine.Prefab(Slimy("DoorSlime", 0))).Set("spawnLocation", Marker("DoorSpawn", 60, 0.4f));

        GameObject vfx = Engine.Prefab(new GameObject("BossDeathVFX"));
        vfx.AddComponent<BossDeathVFX>();
        GameObject boss = Engine.Prefab(Body("Boss", "Boss", 0, 0, 0f));
        boss.GetComponent<Rigidbody2D>().linearDamping = 5f;
        boss.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        boss.AddComponent<AIPath>();
        boss.AddComponent<AIDestinationSetter>();
        boss.AddComponent<Seeker>();
        boss.AddComponent<BossAI>().Set("moveSpeed", 2f).Set("attackInterval", 2f).Set("maxHealth", 3f).Set("player", Hero).Set("deathObject", vfx);
        Child(boss, "HitBox", 0, 0).AddComponent<CapsuleCollider2D>().Set("isTrigger", true).Set("size", new Vector2(1.4f, 1.4f))
            .gameObject.AddComponent<BossCollision>();

        BossBar = new GameObject("BossHealthBar");
        BossBar.AddComponent<BossHealthBar>().Set("slider", BossBar.AddComponent<Slider>());
        BossTrigger = new GameObject("ActivateBoss");
        BossTrigger.transform.position = new Vector3(66, 2);
        BossTrigger.AddComponent<BoxCollider2D>().Set("isTrigger", true).size = new Vector2(2, 4);
        BossTrigger.AddComponent<ActivateBoss>().Set("boss", boss).Set("bossDoor", Door).Set("spawnLocation", Marker("BossSpawn", 78, 0.6f)).Set("bossHealthBar", BossBar);

        PauseMenuUI = new GameObject("PauseMenuUI");
        PauseMenuUI.SetActive(false);
        new GameObject("PauseMenu").AddComponent<PauseMenu>().Set("pauseMenuUI", PauseMenuUI).Set("player", Hero);

        Label = new GameObject("HealthLabel");
        Label.AddComponent<TextMeshProUGUI>();
        Label.AddComponent<HealthDebug>().Set("target", Hero);

        MainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        MainCamera.transform.position = new Vector3(0, 0, -10);
        MainCamera.AddComponent<Camera>();
        var vcam = MainCamera.AddComponent<CinemachineCamera>();
        vcam.Follow = vcam.LookAt = Hero.transform;
        MainCamera.AddComponent<CameraController>().cinemachineCam = vcam;

        new GameObject("GameLogic").AddComponent<GameLogic>().Set("player", Hero);
    }

    /// <summary>A slime on the ground at x, with its range trigger.</summary>
    private static GameObject Slimy(string name, float x)
    {
        GameObject slime = Enemy(name, x, 0.4f, 3f, 3f, 300f, false);
        slime.AddComponent<SlimeActions>().Set("playerRangeCollider", Range(Child(slime, "Range", 0, 0), 5f));
        return slime;
    }

    /// <summary>A ControllableEnemy body with its stats, a HitBox dealing contact damage and a GroundPosition.</summary>
    private static GameObject Enemy(string name, float x, float y, float gravity, float speed, float jumpForce, bool canFly)
    {
        GameObject enemy = Body(name, "ControllableEnemy", x, y, gravity);
        enemy.GetComponent<Rigidbody2D>().linearDamping = canFly ? 2f : 0f;
        enemy.AddComponent<CircleCollider2D>().radius = 0.4f;
        enemy.AddComponent<CharacterStats>().Set("moveSpeed", speed).Set("jumpForce", jumpForce).Set("canFly", canFly);
        HitBox(enemy, 0.6f, 0.6f).gameObject.AddComponent<EnemyCollision>();
        Child(enemy, "GroundPosition", 0, -0.4f);
        return enemy;
    }

    private static GameObject Body(string name, string tag, float x, float y, float gravity)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = new Vector3(x, y);
        go.AddComponent<Rigidbody2D>().gravityScale = gravity;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        return go;
    }

    private static CapsuleCollider2D HitBox(GameObject owner, float width, float height)
    {
        GameObject hitBox = Child(owner, "HitBox", 0, 0);
        hitBox.tag = "HitBox";
        return hitBox.AddComponent<CapsuleCollider2D>().Set("isTrigger", true).Set("size", new Vector2(width, height));
    }

    private static CircleCollider2D Range(GameObject owner, float radius)
    {
        return owner.AddComponent<CircleCollider2D>().Set("isTrigger", true).Set("radius", radius);
    }

    /// <summary>A solid box tagged Ground on layer Ground, centred on (x, y).</summary>
    private static GameObject Solid(string name, float x, float y, float width, float height)
    {
        var go = new GameObject(name) { tag = "Ground", layer = LayerMask.NameToLayer("Ground") };
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    private static Transform Marker(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y);
        return go.transform;
    }
}
