/*
 * Checks the level's fixed pieces by playing the scene through Play: the boss trigger and fight,
 * the sliding door and terrain, pausing and the menu buttons, game settings with the reload after
 * the hero dies, the health label and the camera. The boss tests share StartFight, which walks the
 * hero to x 66, where the trigger is expected. The door and terrain share
 * SlidesWithTheHeroInRange. Reloading replaces scene objects, so identity is checked with
 * Assert.Same and Assert.NotSame, and objects are fetched again through Level after each load.
 */
using Pathfinding;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The boss fight, door, terrain, pause menu, game logic, label and camera.</summary>
public class LevelTests
{
    private static CharacterStats HeroStats => Level.Hero.Get<CharacterStats>();

    /// <summary>The hero, too heavy to be knocked back, walks into the boss trigger.</summary>
    private static BossAI StartFight()
    {
        Play.From(66);
        Level.Hero.Get<Rigidbody2D>().mass = 1000f;
        Play.Frames(2);
        return Object.FindFirstObjectByType<BossAI>();
    }

    [Fact]
    public void BossFightStartsOnceAndOnlyForTheHero()
    {
        Play.From(60);
        // Only another body stands on the trigger at x 66, so no boss appears and the bar stays
        // hidden.
        Level.Walker.transform.position = new Vector3(66, 0.4f);
        Play.Frames(5);
        Assert.Null(Object.FindFirstObjectByType<BossAI>());
        Assert.False(Level.BossBar.activeSelf);

        BossAI boss = StartFight();
        // The boss appears near x 78, the bar's maximum of 3 matches the boss's three hits, and
        // the trigger object switches itself off.
        Assert.Equal(78f, boss.transform.position.x, 0);
        Assert.True(Level.BossBar.activeSelf);
        Assert.Equal(3f, Level.BossBar.Get<Slider>().maxValue);
        Assert.False(Level.BossTrigger.activeSelf);

        // Leaving and re-entering the trigger area still leaves one boss.
        Level.Hero.transform.position = new Vector3(60, 0.4f);
        Play.Frames(5);
        Level.Hero.transform.position = new Vector3(66, 0.4f);
        Play.Frames(5);
        Assert.Single(Object.FindObjectsByType<BossAI>(FindObjectsSortMode.None));
    }

    [Fact]
    public void BossComesToTheHeroTakesHitsAndDies()
    {
        BossAI boss = StartFight();
        Play.Frames(240);
        // After 240 frames the boss has come from 78 and stopped between 68.3 and 68.9, short of
        // the hero at 66, and has taken no damage.
        Assert.InRange(boss.transform.position.x, 68.3f, 68.9f);
        Assert.Equal(3f, Level.BossBar.Get<Slider>().value);

        Play.Frames(1, KeyCode.E);
        Play.Frames(20);
        Assert.Equal(2f, boss.GetHealth());
        Assert.True(boss.GetComponent<Animator>().GetBool("Damaged"));
        Assert.Equal(2f, Level.BossBar.Get<Slider>().value);
        // The boss is put back at 68.5 before each further hit so it is in reach of the attack.
        boss.transform.position = new Vector3(68.5f, 0.6f);
        Play.Frames(1, KeyCode.E);
        Play.Frames(20);
        boss.transform.position = new Vector3(68.5f, 0.6f);
        Play.Frames(1, KeyCode.E);
        Play.Frames(1);
        Assert.True(boss.GetComponent<Animator>().GetBool("IsDead"));
        Play.Frames(20);
        // Two or three death effects exist 20 frames after the third hit.
        int effects = Object.FindObjectsByType<BossDeathVFX>(FindObjectsSortMode.None).Length;
        Assert.InRange(effects, 2, 3);
        Play.Frames(60);
        // Destroyed within 80 frames of death; the bar hides one frame later and the effects are
        // gone 40 frames after that.
        Assert.True(boss == null, "destroyed 1.5 s after death");
        Play.Frames(1);
        Assert.False(Level.BossBar.activeSelf);
        Play.Frames(40);
        Assert.Null(Object.FindFirstObjectByType<BossDeathVFX>());
    }

    [Fact]
    public void BossAttacksOnlyWhenStoppedAndItsCooldownIsOverAlternatingSides()
    {
        BossAI boss = StartFight();
        AIDestinationSetter setter = boss.GetComponent<AIDestinationSetter>();
        // After 330 frames the destination is BossTargetRight, and 20 frames later it is
        // WorldBossTargetLeft. It holds for 200 more frames, then switches to
        // WorldBossTargetRight, so sides alternate between attacks.
        Play.Frames(330);
        Assert.Equal("BossTargetRight", setter.target.name);
        Play.Frames(20);
        Assert.Equal("WorldBossTargetLeft", setter.target.name);
        Play.Frames(200);
        Assert.Equal("WorldBossTargetLeft", setter.target.name);
        Play.Frames(30);
        Assert.Equal("WorldBossTargetRight", setter.target.name);
    }

    [Fact]
    public void BossContactHurtsTheHeroAtMostOnceASecond()
    {
        BossAI boss = StartFight();
        boss.transform.position = new Vector3(66.8f, 0.6f);
        // With pathing off, the boss stays at 66.8 against the hero.
        boss.GetComponent<AIPath>().enabled = false;
        Play.Frames(5);
        // Each contact costs 0.5: 9.5 within 5 frames, still 9.5 at frame 45, 9 by frame 60.
        Assert.Equal(9.5f, HeroStats.GetCurrentHealth());
        Play.Frames(40);
        Assert.Equal(9.5f, HeroStats.GetCurrentHealth());
        Play.Frames(15);
        Assert.Equal(9f, HeroStats.GetCurrentHealth());
    }

    /// <summary>
    /// E out of range, after the hero has left it, leaves the object where it is; E in range slides
    /// it to targetY.
    /// </summary>
    private static void SlidesWithTheHeroInRange(System.Func<GameObject> moved, float outsideX, float insideX, float targetY)
    {
        // Starting inside range lets the level settle first. The object is fetched through moved
        // after each Play.From, because Level.Load replaces it.
        Play.From(insideX);
        float startY = moved().transform.position.y;
        Level.Hero.transform.position = new Vector3(outsideX, 0.4f);
        // Two frames pass after each move so the new position is seen before E is pressed.
        Play.Frames(2);
        Play.Frames(10, KeyCode.E);
        Assert.Equal(startY, moved().transform.position.y);
        Level.Hero.transform.position = new Vector3(insideX, 0.4f);
        Play.Frames(2);
        Play.Frames(60, KeyCode.E);
        // Within three decimals of targetY after 60 frames.
        Assert.Equal(targetY, moved().transform.position.y, 3);
    }

    [Fact]
    public void DoorOpensOnceWithTheHeroInRangeAndSpawnsItsEnemy()
    {
        // Door range runs so that x 52 is in and 50 is out; it opens to y 6.5.
        SlidesWithTheHeroInRange(() => Level.Door, 50, 52, 6.5f);
        GameObject spawned = GameObject.Find("DoorSlime(Clone)");
        // The spawned slime appears near x 60.
        Assert.Equal(60f, spawned.transform.position.x, 0);
        Play.Frames(30);
        // Pressing E again 30 frames later spawns no second slime.
        Play.Frames(1, KeyCode.E);
        Assert.Single(Object.FindObjectsByType<SlimeActions>(FindObjectsSortMode.None), s => s.name == "DoorSlime(Clone)");
    }

    [Fact]
    public void TerrainMovesToItsTargetWithTheHeroInRange()
    {
        // Terrain is in range at x 41.5 and out at 39, and slides to y 3.
        SlidesWithTheHeroInRange(() => Level.Terrain, 39, 41.5f, 3f);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Play.From(-3);
        Play.Frames(1, KeyCode.Escape);
        Assert.True(PauseMenu.GameIsPaused);
        Assert.True(Level.PauseMenuUI.activeSelf);
        // Time scale 0 stops the world, so 30 frames holding right leave the hero where it was.
        Assert.Equal(0f, Time.timeScale);
        Vector3 before = Level.Hero.transform.position;
        Play.Hold("Horizontal", 1f, 30);
        Assert.Equal(before, Level.Hero.transform.position);

        Play.Frames(1, KeyCode.Escape);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.False(Level.PauseMenuUI.activeSelf);
        // After resuming, the same hold moves the hero more than a unit right.
        Play.Hold("Horizontal", 1f, 30);
        Assert.True(Level.Hero.transform.position.x > before.x + 1f);
    }

    [Fact]
    public void MenuButtonsLoadScenesAndQuit()
    {
        Play.From(0);
        GameObject hero = Level.Hero;
        Play.Frames(1, KeyCode.Escape);
        // Unstuck reloads the level, so the hero is a new object and time runs again at scale 1.
        Object.FindFirstObjectByType<PauseMenu>().Unstuck();
        Play.Frames(1);
        Assert.NotSame(hero, Level.Hero);
        Assert.Equal(1f, Time.timeScale);

        bool quit = false;
        // The handler is removed right after Quit, because Application.quitting is static and
        // would otherwise stay attached for later tests.
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Object.FindFirstObjectByType<PauseMenu>().Quit();
        Application.quitting -= onQuit;
        Assert.True(quit);

        Play.Frames(1, KeyCode.Escape);
        Object.FindFirstObjectByType<PauseMenu>().Menu();
        Play.Frames(1);
        // Menu loads the scene at build index 0, clears the pause and leaves no PlayerController.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PauseMenu.GameIsPaused);
        Assert.Null(Object.FindFirstObjectByType<PlayerController>());
    }

    [Fact]
    public void GameLogicAppliesItsSettingsAndReloadsOnlyOnceTheHeroIsGone()
    {
        Play.From(0);
        // Settings are applied by the time Play.From has settled: vsync off, 60 frames a second as
        // the target, and the cursor confined.
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

        GameObject hero = Level.Hero;
        HeroStats.SetCurrentHealth(0);
        // With the hero dead, the level has not reloaded after 1400 frames but has within 1510,
        // bringing a new hero with full 10 health.
        Play.Frames(1400);
        Assert.Same(hero, Level.Hero);
        Play.Frames(110);
        Assert.NotSame(hero, Level.Hero);
        Assert.Equal(10f, HeroStats.GetCurrentHealth());
    }

    [Fact]
    public void HealthLabelFollowsItsTargetAndHidesWhenItGoes()
    {
        Play.From(0);
        TextMeshProUGUI text = Level.Label.Get<TextMeshProUGUI>();
        HeroStats.SetCurrentHealth(7);
        Play.Frames(1);
        Assert.Equal("7", text.text);
        // The label shows the health as a whole number and sits 0.3 right of and 1.5 above the
        // hero.
        Assert.Equal(Level.Hero.transform.position + new Vector3(0.3f, 1.5f, 0), Level.Label.transform.position);

        Level.Hero.SetActive(false);
        Play.Frames(1);
        Assert.False(text.enabled);

        Level.Load();
        // After a fresh load the label is aimed at the slime, and the text component is fetched
        // again because the reload replaced it.
        Level.Label.Get<HealthDebug>().Set("target", Level.Slime);
        text = Level.Label.Get<TextMeshProUGUI>();
        Play.Frames(2);
        Object.Destroy(Level.Slime);
        // Once the slime is destroyed the label hides within 2 frames.
        Play.Frames(2);
        Assert.False(text.enabled);
    }

    [Fact]
    public void CameraFollowsTheNewTarget()
    {
        Play.From(0);
        Assert.Equal(0f, Level.MainCamera.transform.position.x, 2);
        Level.MainCamera.Get<CameraController>().ChangeCameraTarget(Level.Slime.transform);
        Play.Frames(1);
        Assert.Same(Level.Slime.transform, Level.MainCamera.Get<CinemachineCamera>().Follow);
        Assert.Same(Level.Slime.transform, Level.MainCamera.Get<CinemachineCamera>().LookAt);
        // After one frame the camera follows and looks at the slime, and its x matches the slime's
        // to two decimals.
        Assert.Equal(Level.Slime.transform.position.x, Level.MainCamera.transform.position.x, 2);
    }
}
