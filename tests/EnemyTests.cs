/*
 * Plays the level frame by frame through Play to check the enemies: how often the slime leaps and
 * when it stays still, the ghost's chase and shots, the ghost projectile fired from a taken-over
 * ghost, contact damage, and when a dead body is removed. Every test begins with Play.From, which
 * reloads the level and places the hero. The only state carried between calls is leapX, which
 * Leaps writes for the assertion that follows it. Frame counts stand in for time: the waits and
 * windows below bracket the seconds named in each test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Slime, ghost, projectile, contact damage and death.</summary>
public class EnemyTests
{
    private static CharacterStats Stats(GameObject go) => go.Get<CharacterStats>();

    /// <summary>
    /// Horizontal speed of the last leap Leaps counted; a call with no leap leaves the old value,
    /// so it is read only right after a counted leap.
    /// </summary>
    private static float leapX;

    /// <summary>Leaps the slime makes over the given frames, held at its place between them.</summary>
    private static int Leaps(int frames)
    {
        int leaps = 0;
        Rigidbody2D rb = Level.Slime.Get<Rigidbody2D>();
        for (int i = 0; i < frames; i++)
        {
            Play.Frames(1);
            // An upward speed above 5 marks the frame of a leap; zeroing the velocity afterwards
            // keeps the same jump from being counted again on the next frame.
            if (rb.linearVelocity.y > 5f) { leaps++; leapX = rb.linearVelocity.x; }
            // Pinning the slime at x 8 every frame keeps its distance to the hero fixed, so only
            // the slime's own timing decides when it leaps.
            Level.Slime.transform.position = new Vector3(8, 0.4f);
            rb.linearVelocity = Vector2.zero;
        }
        return leaps;
    }

    /// <summary>The hero stands its ground, too heavy to be knocked back.</summary>
    private static void Anchor() => Level.Hero.Get<Rigidbody2D>().mass = 1000f;

    [Fact]
    public void SlimeLeapsAtTheHeroInRangeEvery1Point3Seconds()
    {
        Play.From(4);
        Anchor();
        // No leap in the first 60 frames, one within the next 10, none for 55, then one in the 10
        // after: leaps fall about 65 frames apart, the 1.3 s of the name.
        Assert.Equal(0, Leaps(60));
        Assert.Equal(1, Leaps(10));
        // The hero at x 4 is left of the slime at 8, so a leap toward it has negative x speed.
        Assert.True(leapX < 0, "toward the hero");
        Assert.Equal(0, Leaps(55));
        Assert.Equal(1, Leaps(10));
    }

    [Fact]
    public void SlimeIsSilentOutOfRangeDeadOrControlled()
    {
        // At x -5 the hero is 13 units from the slime, which is taken as out of range.
        Play.From(-5);
        Assert.Equal(0, Leaps(100));

        Play.From(4);
        Stats(Level.Slime).SetCurrentHealth(0);
        Assert.Equal(0, Leaps(100));

        Play.From(7);
        // TakeOver kills the slime before pressing Tab, so the point here is that a body under the
        // hero's control does not leap by itself.
        Play.TakeOver(Level.Slime);
        Assert.Equal(0, Leaps(100));
    }

    [Fact]
    public void GhostChasesTheHeroAndShootsItEvery1Point6Seconds()
    {
        Play.From(15);
        Anchor();
        Play.Frames(60);
        Assert.True(Level.Ghost.transform.position.x < 19.5f, "moves toward the hero");
        int shots = 0;
        GhostProjectile last = null;
        for (int i = 0; i < 200; i++)
        {
            Play.Frames(1);
            GhostProjectile shot = Object.FindObjectsByType<GhostProjectile>(FindObjectsSortMode.None).LastOrDefault();
            // A shot is counted once, when the last projectile found differs from the one recorded
            // on the frame before.
            if (shot != null && shot != last) { shots++; last = shot; }
        }
        // 200 frames hold two or three shots at one per 1.6 s, depending on where in its cycle the
        // ghost starts.
        Assert.InRange(shots, 2, 3);
        Assert.True(Stats(Level.Hero).GetCurrentHealth() < 10f, "a shot hurt the hero");
    }

    [Fact]
    public void GhostIsSilentDeadOrControlled()
    {
        Play.From(15);
        Stats(Level.Ghost).SetCurrentHealth(0);
        Play.Frames(200);
        Assert.Null(Object.FindFirstObjectByType<GhostProjectile>());

        Play.From(19);
        Play.TakeOver(Level.Ghost);
        Play.Frames(200);
        Assert.Null(Object.FindFirstObjectByType<GhostProjectile>());
    }

    /// <summary>The hero takes over the ghost beside the walking enemy and fires at mouse (x, y).</summary>
    private static GhostProjectile Fire(float x, float y)
    {
        Play.From(33);
        // The ghost is placed beside the hero at x 33, and 80 frames pass under control before
        // aiming.
        Level.Ghost.transform.position = new Vector3(33, 0.6f);
        Play.TakeOver(Level.Ghost, 80);
        Input.SetMousePosition(new Vector3(x, y));
        Play.Frames(2, KeyCode.F);
        return Object.FindFirstObjectByType<GhostProjectile>();
    }

    [Fact]
    public void ProjectileWaitsHalfASecondThenHurtsAndKnocksBackAHitBox()
    {
        // (1920, 540) aims right at mid height, toward the walking enemy.
        GhostProjectile shot = Fire(1920, 540);
        Vector3 start = shot.transform.position;
        // Unmoved after 24 frames: the half-second wait before it flies.
        Play.Frames(24);
        Assert.Equal(start, shot.transform.position);
        Play.Frames(20);
        // The walker has 1 health, so one hit leaves 0, and its positive x speed is the knockback
        // away from the shot.
        Assert.Equal(0f, Stats(Level.Walker).GetCurrentHealth());
        Assert.True(Level.Walker.Get<Rigidbody2D>().linearVelocity.x > 0, "knocked back");
        Play.Frames(15);
        Assert.True(shot == null, "gone after the hit");
    }

    [Fact]
    public void ProjectileStopsOnGroundAndPassesOtherColliders()
    {
        // (960, 0) aims straight down, so the shot meets the ground and is gone within 45 frames.
        GhostProjectile shot = Fire(960, 0);
        Play.Frames(45);
        Assert.True(shot == null, "stopped by the ground");

        shot = Fire(1920, 540);
        // With its HitBox child untagged the walker is no longer hit: it keeps 1 health and the
        // shot carries on past x 37.
        Level.Walker.transform.Find("HitBox").tag = "Untagged";
        Play.Frames(45);
        Assert.Equal(1f, Stats(Level.Walker).GetCurrentHealth());
        Assert.True(shot.transform.position.x > 37f, "flew on past the walker");
    }

    [Fact]
    public void ContactDamageHitsTheHeroAtMostOnceASecond()
    {
        Play.From(33);
        Anchor();
        Level.Hero.transform.position = new Vector3(35.5f, 0.4f);
        Play.Frames(5);
        // One point lost within 5 frames, no more by frame 45, the second by frame 60, so hits
        // come no closer than about a second apart.
        Assert.Equal(9f, Stats(Level.Hero).GetCurrentHealth());
        Play.Frames(40);
        Assert.Equal(9f, Stats(Level.Hero).GetCurrentHealth());
        Play.Frames(15);
        Assert.Equal(8f, Stats(Level.Hero).GetCurrentHealth());
    }

    [Fact]
    public void ControlledEnemyHurtsOtherEnemiesNotTheHero()
    {
        Play.From(7);
        Play.TakeOver(Level.Slime);
        // At x 35.6 the slime touches the walker, whose 1 health drops to 0 while the hero keeps
        // all 10.
        Level.Slime.transform.position = new Vector3(35.6f, 0.4f);
        Play.Frames(10);
        Assert.Equal(0f, Stats(Level.Walker).GetCurrentHealth());
        Assert.Equal(10f, Stats(Level.Hero).GetCurrentHealth());
    }

    [Fact]
    public void DeadBodyGoesWhenItsTimerRunsOutButNotWhileControlled()
    {
        Play.From(-5);
        Stats(Level.Walker).SetCurrentHealth(0);
        Play.Frames(1);
        Assert.True(Stats(Level.Walker).GetIsDead());
        // Still active after 1491 frames and gone by 1511, so the body's timer runs out in
        // between; its tag stays Enemy.
        Play.Frames(1490);
        Assert.True(Level.Walker.activeSelf);
        Play.Frames(20);
        Assert.False(Level.Walker.activeSelf);
        Assert.Equal("Enemy", Level.Walker.tag);

        Play.From(35);
        // 1600 frames under control outlast that timer, yet the body stays active.
        Play.TakeOver(Level.Walker, 1600);
        Assert.True(Level.Walker.activeSelf, "the timer waits while controlled");
    }
}
