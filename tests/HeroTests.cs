/*
 * Plays the hero through Play and checks what each control does: the Horizontal axis and Space
 * walk and jump, E attacks, left Shift dodges, and Tab and left Control take over and release a
 * dead enemy. R, the Vertical axis and F move taken-over bodies, and there are two heal calls.
 * Each block starts from Play.From, so the positions below are level x coordinates with the hero
 * on the ground at y 0.4.
 */
using UnityEngine;
using Xunit;

/// <summary>The hero's moves, taking over enemies and healing.</summary>
public class HeroTests
{
    private static Vector3 HeroAt => Level.Hero.transform.position;
    private static CharacterStats Stats(GameObject go) => go.Get<CharacterStats>();

    [Fact]
    public void WalksBothWaysAndJumpsOnlyFromTheGround()
    {
        Play.From(-3);
        // 30 frames right from x -3 must get past -1, and 30 frames left must end more than 2
        // units short of where it stopped.
        Play.Hold("Horizontal", 1f, 30);
        Assert.True(HeroAt.x > -1f);
        float right = HeroAt.x;
        Play.Hold("Horizontal", -1f, 30);
        Assert.True(HeroAt.x < right - 2f);

        Play.Frames(10, KeyCode.Space);
        float risen = HeroAt.y;
        Assert.True(risen > 1f);
        // A second Space while still in the air; 70 frames later the hero is back at ground height
        // 0.4, so that press made no extra jump.
        Play.Frames(1, KeyCode.Space);
        Play.Frames(70);
        Assert.True(Mathf.Abs(HeroAt.y - 0.4f) < 0.01f, "landed after one jump, not a second from the air");
        Play.Frames(10, KeyCode.Space);
        Assert.True(HeroAt.y > 1f, "jumps again from the ground");
    }

    [Fact]
    public void AttackHurtsAndKnocksBackWhatIsAheadOnceACooldown()
    {
        Play.From(6);
        // From x 6 one attack takes all the slime's health and, within 5 frames, knocks it past x
        // 8.2.
        Play.Frames(1, KeyCode.E);
        Assert.Equal(0f, Stats(Level.Slime).GetCurrentHealth());
        Play.Frames(5);
        Assert.True(Level.Slime.transform.position.x > 8.2f);

        Play.From(34);
        Stats(Level.Walker).SetCurrentHealth(3);
        Play.Frames(1, KeyCode.E);
        // Two presses on consecutive frames cost the walker only one point, because the second
        // falls inside the cooldown.
        Play.Frames(1, KeyCode.E);
        Assert.Equal(2f, Stats(Level.Walker).GetCurrentHealth());
        Play.Frames(20);
        // After 20 frames the cooldown is over; the walker is put back at 36 and stopped, undoing
        // the first knockback so the third hit reaches it.
        Level.Walker.transform.position = new Vector3(36, 0.4f);
        Level.Walker.Get<Rigidbody2D>().linearVelocity = Vector2.zero;
        Play.Frames(1, KeyCode.E);
        Assert.Equal(1f, Stats(Level.Walker).GetCurrentHealth());
    }

    [Fact]
    public void AttackSkipsTriggers()
    {
        Play.From(34);
        Level.Walker.Get<CircleCollider2D>().isTrigger = true;
        Play.Frames(1, KeyCode.E);
        // With its collider a trigger, the walker is passed over and keeps its 1 health.
        Assert.Equal(1f, Stats(Level.Walker).GetCurrentHealth());
    }

    [Fact]
    public void DodgeCoversItsDistanceAndStopsShortOfAWall()
    {
        Play.From(0);
        Play.Frames(15, KeyCode.LeftShift);
        Assert.Equal(4f, HeroAt.x, 2);
        // Dodging from x 0 ends at 4 within 15 frames, and a second press straight after moves
        // nothing.
        Play.Frames(5, KeyCode.LeftShift);
        Assert.Equal(4f, HeroAt.x, 2);

        Play.From(51);
        Play.Frames(15, KeyCode.LeftShift);
        // From x 51 the dodge ends 0.2 short of 53.5, where the wall is taken to be.
        Assert.Equal(53.5f - 0.2f, HeroAt.x, 2);
    }

    [Fact]
    public void TabTakesOverADeadEnemyAndLeftControlGivesControlBack()
    {
        Play.From(7);
        CharacterHandler handler = Level.Hero.Get<CharacterHandler>();
        // The slime is still alive here, so Tab takes nothing over.
        Play.Frames(1, KeyCode.Tab);
        Assert.Same(Level.Hero, handler.GetCurCharacter());

        Play.TakeOver(Level.Slime);
        Assert.Same(Level.Slime, handler.GetCurCharacter());
        // While in control the hero is hidden and parented to the slime, which is why its position
        // equals the slime's after the leap.
        Assert.False(Level.Hero.Get<SpriteRenderer>().enabled);
        Assert.Same(Level.Slime.transform, Level.Hero.transform.parent);

        Play.Frames(5, KeyCode.R);
        Assert.True(Level.Slime.transform.position.y > 0.6f, "R leaps");
        Assert.Equal(Level.Slime.transform.position, HeroAt);

        Play.Frames(40);
        // After the leap has landed, left Control returns control and the hero is unparented and
        // shown again.
        Play.Frames(1, KeyCode.LeftControl);
        Assert.Same(Level.Hero, handler.GetCurCharacter());
        Assert.Null(Level.Hero.transform.parent);
        Assert.True(Level.Hero.Get<SpriteRenderer>().enabled);
        // The released body keeps its Enemy tag and is still active, but it is gone within 10
        // frames.
        Assert.Equal("Enemy", Level.Slime.tag);
        Assert.True(Level.Slime.activeSelf);
        Play.Frames(10);
        Assert.False(Level.Slime.activeSelf);
    }

    [Fact]
    public void TakenOverBodiesMoveByTheirOwnActions()
    {
        Play.From(29);
        Play.TakeOver(Level.Flyer);
        Play.Hold("Vertical", 1f, 25);
        Assert.True(Level.Flyer.transform.position.y > 2f, "the flying enemy rises");

        Play.From(35);
        Play.TakeOver(Level.Walker);
        Play.Hold("Horizontal", 1f, 25);
        Assert.True(Level.Walker.transform.position.x > 37f, "the walking enemy walks");

        Play.From(16);
        // The ghost is placed at x 17 beside the hero at 16, and 100 frames pass under control
        // before firing.
        Level.Ghost.transform.position = new Vector3(17, 0.4f);
        Play.TakeOver(Level.Ghost);
        Play.Frames(100);
        // (960, 1080) aims straight up; after 35 frames the shot is over half a unit above where
        // it appeared.
        Input.SetMousePosition(new Vector3(960, 1080));
        Play.Frames(2, KeyCode.F);
        GhostProjectile shot = Object.FindFirstObjectByType<GhostProjectile>();
        Vector3 start = shot.transform.position;
        Play.Frames(35);
        Assert.True(shot.transform.position.y > start.y + 0.5f, "fired up, toward the mouse");
    }

    [Fact]
    public void HealRestoresBaseHealth()
    {
        Play.From(0);
        Stats(Level.Hero).SetCurrentHealth(3);
        // Both calls bring health from 3 back to the base of 10.
        Object.FindFirstObjectByType<PauseMenu>().heal();
        Assert.Equal(10f, Stats(Level.Hero).GetCurrentHealth());
        Stats(Level.Hero).SetCurrentHealth(3);
        Level.Hero.Get<PlayerActions>().HealPlayer();
        Assert.Equal(10f, Stats(Level.Hero).GetCurrentHealth());
    }
}
