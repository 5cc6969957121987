/*
 * Checks the porcupine character's abilities in a running story game: strikes on nearby creatures,
 * speed gains and body hits while sliding or jumping, the mid-air flip, and jump, spear and bite
 * values that change with the cycle. Each test builds a game through TestGame.Story, lets the
 * player settle, then spawns creatures with Spawn or sets player state and input before stepping
 * frames with Run. Results are read from each creature's violence list, the room's played sounds,
 * chunk velocities and the PluginAndHooks tables keyed by player.
 */
using System;
using PorcupineFeatures;
using RWCustom;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    /// <summary>A hovering creature beside the player, who has settled on the floor.</summary>
    private static T Spawn<T>(RainWorldGame game, float dx, float dy, Func<AbstractCreature, World, T> make) where T : Creature
    {
        Player player = game.Player();
        var abstractCreature = new AbstractCreature(game.world, player.abstractPhysicalObject.pos, game.GetNewID());
        player.room.abstractRoom.AddEntity(abstractCreature);
        T creature = make(abstractCreature, game.world);
        creature.PlaceInRoom(player.room);
        creature.gravity = 0f;
        creature.firstChunk.HardSetPosition(player.mainBodyChunk.pos + new Vector2(dx, dy));
        return creature;
    }

    /// <summary>
    /// Ten frames let the player come to rest before a test sets input or body mode; called with no
    /// character, the tests treat the result as the porcupine.
    /// </summary>
    private static RainWorldGame Settled(int cycle = 1, SlugcatStats.Name character = null)
    {
        RainWorldGame game = TestGame.Story("SU_A01", cycle, character);
        game.Run(10);
        return game;
    }

    [Fact]
    public void SetUp_PorcupineGetsItsUpdates_OtherCharacterGetsNoneAndKeepsTheGameValues()
    {
        Player porcupine = Settled().Player();
        Assert.True(PluginAndHooks.spikeDefence.TryGetValue(porcupine, out _));
        Assert.True(PluginAndHooks.spikeCollide.TryGetValue(porcupine, out _));
        Assert.True(PluginAndHooks.pacemakerUpdate.TryGetValue(porcupine, out _));
        Assert.True(PluginAndHooks.flippingUpdate.TryGetValue(porcupine, out _));

        // With White at cycle 3 no table gets an entry, and the bite multiplier 1, spear bonus 1
        // and jump boost 6 stay as the game sets them.
        RainWorldGame game = Settled(3, SlugcatStats.Name.White);
        Player white = game.Player();
        Assert.False(PluginAndHooks.spikeDefence.TryGetValue(white, out _));
        Assert.False(PluginAndHooks.pacemakerUpdate.TryGetValue(white, out _));
        Assert.Equal(1f, white.DeathByBiteMultiplier());
        var spear = new Spear(new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.Spear, null, white.abstractPhysicalObject.pos, game.GetNewID()), game.world);
        white.ThrownSpear(spear);
        Assert.Equal(1f, spear.spearDamageBonus);
        white.input[0].jmp = true;
        game.Run(1);
        Assert.Equal(6f, white.jumpBoost);
    }

    [Fact]
    public void SpikeDefence_StandingStrikesBySize_NeverPlayersOrScavengers()
    {
        RainWorldGame game = Settled();
        // The fly at zero offset dies, while the scavenger 5 away is as close yet takes no
        // violence; 80 frames leave room for strikes to land.
        Fly fly = Spawn(game, 0f, 0f, (a, w) => new Fly(a, w));
        var scavenger = Spawn(game, 5f, 0f, (a, w) => new Scavenger(a, w));
        game.Run(80);
        Assert.True(fly.dead);
        Assert.Empty(scavenger.violence);

        game = Settled();
        Cicada cicada = Spawn(game, 10f, 0f, (a, w) => new Cicada(a, w));
        game.Run(80);
        // A cicada at 10 takes a stab of 0.8, while a lizard at -10 takes only 0.05 with a stun
        // bonus between 10 and 40, so the strike differs by creature; the strike plays the
        // rock-hits-creature sound.
        Assert.Equal((Creature.DamageType.Stab, 0.8f), (cicada.violence[0].type, cicada.violence[0].damage));

        game = Settled();
        Lizard lizard = Spawn(game, -10f, 0f, (a, w) => new Lizard(a, w));
        game.Run(80);
        Assert.Equal(0.05f, lizard.violence[0].damage);
        Assert.InRange(lizard.violence[0].stunBonus, 10f, 40f);
        Assert.Contains(SoundID.Rock_Hit_Creature, game.Player().room.soundsPlayed);
    }

    [Fact]
    public void SpikeDefence_CrawlingStrikesOnlyFromAbove_AfterAChunkOutOfReach()
    {
        RainWorldGame game = Settled();
        // While crawling, a lizard 300 away is never struck, and one at (-20, 10), above and
        // touching, is struck exactly once.
        game.Player().bodyMode = Player.BodyModeIndex.Crawl;
        Lizard far = Spawn(game, 300f, 0f, (a, w) => new Lizard(a, w));
        Lizard touching = Spawn(game, -20f, 10f, (a, w) => new Lizard(a, w));
        game.Run(80);
        Assert.Empty(far.violence);
        Assert.Single(touching.violence);

        // Moved level with the player at +20, the same lizard gets no second strike in 100 frames,
        // since crawling strikes come only from above.
        touching.firstChunk.HardSetPosition(game.Player().mainBodyChunk.pos + new Vector2(20f, 0f));
        game.Run(100);
        Assert.Single(touching.violence);
    }

    [Fact]
    public void SpikeDefence_WalkingStrikesOnlyBehindTheFacing()
    {
        RainWorldGame game = Settled();
        Player player = game.Player();
        // With no body mode and input pointing right, a lizard 10 ahead is spared for 80 frames,
        // but once moved 10 behind it is struck within a single frame.
        player.bodyMode = null;
        player.input[0].x = 1;
        Lizard ahead = Spawn(game, 10f, 0f, (a, w) => new Lizard(a, w));
        game.Run(80);
        Assert.Empty(ahead.violence);
        ahead.firstChunk.HardSetPosition(player.mainBodyChunk.pos - new Vector2(10f, 0f));
        game.Run(1);
        Assert.Single(ahead.violence);
    }

    [Fact]
    public void SpikeCollide_BoostsSlidesAndHitsOnSpeed()
    {
        RainWorldGame game = Settled();
        Player player = game.Player();
        // Lifted 200, with no gravity and air friction 1, so velocity changes come only from the
        // ability: two frames of belly slide take 10 to 12, and one frame of rocket jump takes 10
        // to 10.5.
        player.SuperHardSetPosition(player.mainBodyChunk.pos + new Vector2(0f, 200f));
        player.gravity = 0f;
        player.airFriction = 1f;
        player.animation = Player.AnimationIndex.BellySlide;
        player.mainBodyChunk.vel.x = 10f;
        game.Run(2);
        Assert.Equal(12f, player.mainBodyChunk.vel.x, 3);
        player.animation = Player.AnimationIndex.RocketJump;
        player.mainBodyChunk.vel.x = 10f;
        game.Run(1);
        Assert.Equal(10.5f, player.mainBodyChunk.vel.x, 3);

        player.animation = Player.AnimationIndex.None;
        // At speed 25, a lizard 25 ahead is hit twice in one frame: first with the bounce sound,
        // damage 1 and stun 55 on its first chunk, then with the stick sound, damage 1 and stun
        // 50.
        player.mainBodyChunk.vel.x = 25f;
        Lizard lizard = Spawn(game, 25f, 0f, (a, w) => new Lizard(a, w));
        game.Run(1);
        Assert.Equal(new[] { SoundID.Spear_Bounce_Off_Creauture_Shell, SoundID.Spear_Stick_In_Creature }, player.room.soundsPlayed);
        Assert.Equal((1f, 55f, lizard.firstChunk), (lizard.violence[0].damage, lizard.violence[0].stunBonus, lizard.violence[0].hitChunk));
        Assert.Equal((1f, 50f), (lizard.violence[1].damage, lizard.violence[1].stunBonus));

        // Facing and moving left, the hit pushes the lizard on the left leftward too.
        player.flipDirection = -1;
        player.mainBodyChunk.vel.x = -25f;
        Lizard left = Spawn(game, -25f, 0f, (a, w) => new Lizard(a, w));
        game.Run(1);
        Assert.True(left.firstChunk.vel.x < 0f);
    }

    [Fact]
    public void Flip_PickUpInTheAirWithRoomToTheSides()
    {
        RainWorldGame game = Settled();
        Player player = game.Player();
        player.SuperHardSetPosition(player.mainBodyChunk.pos + new Vector2(0f, 200f));
        // Airborne with canJump 0 and rising at 2, pick-up input starts no flip while a solid tile
        // sits 20 to the right just below the main chunk. Once that tile is cleared, the flip sets
        // the Flip animation, clears bodyMode and sets the two chunks' y speeds to 6 and 5.
        player.canJump = 0;
        player.bodyChunks[0].vel.y = 2f;
        player.input[0].pckp = true;
        IntVector2 side = player.room.GetTilePosition(player.mainBodyChunk.pos + new Vector2(20f, -1f));
        player.room.solid[side.x, side.y] = true;
        game.Run(1);
        Assert.Equal(Player.AnimationIndex.None, player.animation);

        player.room.solid[side.x, side.y] = false;
        game.Run(1);
        Assert.Equal(Player.AnimationIndex.Flip, player.animation);
        Assert.Null(player.bodyMode);
        Assert.Equal((6f, 5f), (player.bodyChunks[0].vel.y, player.bodyChunks[1].vel.y));
    }

    [Fact]
    public void JumpSpearAndBite_FollowTheCycleInTheOwnStory()
    {
        // At cycle 10 the jump boost is 6.6 and the bite multiplier is 0.5 × 1.1^10, about 1.297.
        RainWorldGame game = Settled(10);
        Player player = game.Player();
        player.input[0].jmp = true;
        game.Run(1);
        Assert.Equal(6.6f, player.jumpBoost, 3);
        Assert.Equal(0.5f * Mathf.Pow(1.1f, 10f), player.DeathByBiteMultiplier(), 3);

        var abstractSpear = new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.Spear, null, player.abstractPhysicalObject.pos, game.GetNewID());
        player.room.abstractRoom.AddEntity(abstractSpear);
        abstractSpear.RealizeInRoom();
        var spear = (Spear)abstractSpear.realizedObject;
        // A real grab and throw gives 1.5. Calling ThrownSpear during a belly slide at cycle 30
        // gives 1.8.
        player.SlugcatGrab(spear, 0);
        player.ThrowObject(0, false);
        Assert.Equal(1.5f, spear.spearDamageBonus, 3);

        player.animation = Player.AnimationIndex.BellySlide;
        game.GetStorySession.saveState.cycleNumber = 30;
        player.ThrownSpear(spear);
        Assert.Equal(1.8f, spear.spearDamageBonus, 3);

        // ExpeditionMode is shared through TestGame.RainWorld, so the finally resets it before
        // other tests run. In expedition, the bonus from the same call is 2.7, and the bite
        // multiplier falls to its 0.5 base with no cycle factor.
        TestGame.RainWorld.ExpeditionMode = true;
        try
        {
            player.ThrownSpear(spear);
            Assert.Equal(2.7f, spear.spearDamageBonus, 3);
            Assert.Equal(0.5f, player.DeathByBiteMultiplier());
        }
        finally
        {
            TestGame.RainWorld.ExpeditionMode = false;
        }
    }
}
