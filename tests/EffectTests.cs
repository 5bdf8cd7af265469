/*
 * Checks timed self-removal of the explosion and decal effects, and that a particle collision puts
 * out only fires that overlap the emitter. Each test opens scene "001", adds objects with the
 * effect components, steps frames with Game.Frames and reads the results. Assert.True and
 * Assert.False on a GameObject use Unity's bool conversion, which turns false once the object is
 * destroyed.
 */
using UnityEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void ExplosionsAndDecalsRemoveThemselvesAfterTheirTimeAndNotBefore()
    {
        Game.Open("001");
        var small = new GameObject("small", typeof(SrcBoomSmall));
        var big = new GameObject("big", typeof(SrcBoomBig_1));
        var decal = new GameObject("decal", typeof(DecalDestroyer));
        // The decal's life is set to 2 here. The test then shows it alive 98 frames after the open
        // frame and gone by 102.
        decal.GetComponent<DecalDestroyer>().lifeTime = 2;
        // The asserts below bracket each removal between two frame counts. The small explosion is
        // alive after 64 frames and gone by 66. The big one is alive after 160 and gone by 164.
        Game.Frames(64);
        Assert.True(small);
        Game.Frames(2);
        Assert.False(small);
        Game.Frames(32);
        Assert.True(decal);
        Game.Frames(4);
        Assert.False(decal);
        Game.Frames(58);
        Assert.True(big);
        Game.Frames(4);
        Assert.False(big);
    }

    /// <summary>
    /// Builds a named object with the given components and puts it at x on the x-axis. Placing by x
    /// sets which colliders overlap the hose.
    /// </summary>
    static GameObject Thing(string name, float x, params System.Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.position = new Vector3(x, 0, 0);
        return go;
    }

    [Fact]
    public void ParticlesPutOutTheFiresTheyHitAndLeaveOtherCollidersAlone()
    {
        Game.Open("001");
        // A 4-unit box around x=0 spans -2 to 2. It covers the fire at x=1 and the smoke at x=-1,
        // but not the fire at x=10.
        Thing("hose", 0, typeof(ParticleSystem), typeof(Collider), typeof(ParticleCollision)).GetComponent<Collider>().size = new Vector3(4, 4, 4);
        var fire = Thing("fire", 1, typeof(ParticleSystem), typeof(Collider), typeof(ExtinguishableFire));
        var smoke = Thing("smoke", -1, typeof(ParticleSystem), typeof(Collider));
        var farFire = Thing("far fire", 10, typeof(ParticleSystem), typeof(Collider), typeof(ExtinguishableFire));
        Game.Frames(2);
        Assert.False(fire.GetComponent<ParticleSystem>().isPlaying);
        // Smoke overlaps the hose too, but it has no ExtinguishableFire, so it keeps playing.
        Assert.True(smoke.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(farFire.GetComponent<ParticleSystem>().isPlaying);
    }
}
