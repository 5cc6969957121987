/*
 * Tests heart failure for the porcupine: progress rises without the device and leads to stun,
 * slowing and death; it falls when the device is held, swallowed or the player is in some rooms.
 * Also covered are the faint threshold by cycle, exertion effects, hints and the cases left alone.
 * Heart reads the player's PacemakerUpdate from the PluginAndHooks table, and Held realizes an
 * item and grabs it in the first hand.
 */
using System.Linq;
using PorcupineCat;
using PorcupineFeatures;
using UnityEngine;
using Xunit;

public class HeartFailureTests
{
    /// <summary>
    /// Gives null for a player with no table entry.
    /// </summary>
    private static PacemakerUpdate Heart(Player player) => PluginAndHooks.pacemakerUpdate.TryGetValue(player, out var heart) ? heart : null;

    private static T Held<T>(RainWorldGame game, AbstractPhysicalObject item) where T : PhysicalObject
    {
        Player player = game.Player();
        player.room.abstractRoom.AddEntity(item);
        item.RealizeInRoom();
        // The grab is asserted so that a failed grab cannot quietly leave the hand empty.
        Assert.True(player.SlugcatGrab(item.realizedObject, 0));
        return (T)item.realizedObject;
    }

    [Fact]
    public void WithoutTheDevice_FailureRises_SlowsStunsAndKills_HoldingSomethingElseCountsAsWithout()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Player player = game.Player();
        Held<Spear>(game, new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.Spear, null, player.abstractPhysicalObject.pos, game.GetNewID()));
        // Holding a spear counts as having no device: progress reaches 150 after 150 frames and
        // the player is stunned for 10. Slowing is 10 by frame 160; the player is alive after 399
        // frames and dead on frame 400.
        game.Run(150);
        Assert.Equal(150f, Heart(player).HeartFailureProgress);
        Assert.Equal(10, player.stun);
        game.Run(10);
        Assert.Equal(10, player.slowMovementStun);
        game.Run(239);
        Assert.False(player.dead);
        game.Run(1);
        Assert.True(player.dead);
    }

    [Fact]
    public void WithTheDeviceHeldSwallowedOrInTheListedRooms_FailureFallsBack()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Player player = game.Player();
        game.Run(100);
        // After 100 frames without the device, one frame holding it sets withPacemaker and lowers
        // progress into 80–99.9. 150 frames swallowed bring progress to 0 and clear the slowing.
        Held<Pacemaker>(game, game.Device());
        game.Run(1);
        Assert.True(Heart(player).withPacemaker);
        Assert.InRange(Heart(player).HeartFailureProgress, 80f, 99.9f);
        player.SwallowObject(0);
        game.Run(150);
        Assert.IsType<AbstractPacemaker>(player.objectInStomach);
        Assert.Equal(0f, Heart(player).HeartFailureProgress);
        Assert.Equal(0, player.slowMovementStun);

        // In SB_L01 progress stays at 0 across 50 frames.
        game = TestGame.Story("SB_L01", 1);
        game.Run(50);
        Assert.Equal(0f, Heart(game.Player()).HeartFailureProgress);
    }

    [Fact]
    public void SicknessLevelFollowsTheCycle()
    {
        // FaintEdge by cycle: 4 gives 2000, 5 gives 1000, 10 gives 500, 15 gives 333 and 25 gives
        // 250.
        foreach (var (cycle, faint) in new[] { (4, 2000), (5, 1000), (10, 500), (15, 333), (25, 250) })
        {
            RainWorldGame game = TestGame.Story("SB_L01", cycle);
            game.Run(1);
            Assert.Equal(faint, Heart(game.Player()).FaintEdge);
        }
    }

    [Fact]
    public void Exertion_DizzyOverlayExhaustionHeartbeat_ThenTheFaint()
    {
        // At cycle 30 with the device swallowed, moving right raises SicknessCount by one a frame
        // to 100. Two frames later come the dizzy effect, exhaustion, one ghost ping, and an
        // overlay on Bloom at alpha 0.02.
        RainWorldGame game = TestGame.Story("SU_A01", 30);
        Player player = game.Player();
        player.objectInStomach = game.Device();
        PacemakerUpdate heart = Heart(player);
        player.input[0].x = 1;
        game.Run(100);
        Assert.Equal(100, heart.SicknessCount);
        Assert.Null(heart.dizzyEffect);
        game.Run(2);
        Assert.Contains(heart.dizzyEffect, player.room.updateList);
        Assert.True(player.exhausted);
        Assert.Single(player.room.soundsPlayed, s => s == MoreSlugcats.MoreSlugcatsEnums.MSCSoundID.Ghost_Ping_Base);
        FSprite overlay = game.cameras[0].spriteLeasers.Single(l => l.drawableObject == heart.dizzyEffect).sprites[0];
        Assert.Same(game.cameras[0].ReturnFContainer("Bloom"), overlay.container);
        Assert.Equal(0.02f, overlay.alpha, 4);

        // Crawling while moving holds the count at 102. Crawling still takes it to 98 in one
        // frame, then standing still takes it to 96 and ends exhaustion.
        player.bodyMode = Player.BodyModeIndex.Crawl;
        game.Run(5);
        Assert.Equal(102, heart.SicknessCount);
        player.input[0].x = 0;
        game.Run(1);
        Assert.Equal(98, heart.SicknessCount);
        player.bodyMode = Player.BodyModeIndex.Default;
        game.Run(1);
        Assert.Equal(96, heart.SicknessCount);
        Assert.False(player.exhausted);

        // From 249, two frames of moving bring the faint: deaf 160 and stun 400.
        heart.SicknessCount = 249;
        player.input[0].x = 1;
        game.Run(2);
        Assert.Equal((160, 400), (player.deaf, player.stun));
    }

    [Fact]
    public void DizzyOverlayGoesWhenTheRoomChangesOrThePlayerCurlsUp()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 30);
        Player player = game.Player();
        player.objectInStomach = game.Device();
        PacemakerUpdate heart = Heart(player);
        // A count of 120 starts the overlay. Changing rooms slates the old overlay for deletion,
        // and one frame later a new one sits in the new room.
        heart.SicknessCount = 120;
        game.Run(1);
        PacemakerUpdate.DizzyEffect first = heart.dizzyEffect;
        player.PlaceInRoom(game.world.ActivateRoom("SU_A02"));
        game.Run(1);
        Assert.True(first.slatedForDeletetion);
        game.Run(1);
        Assert.Same(game.Player().room, heart.dizzyEffect.room);

        // Curling up to sleep clears the overlay to null.
        player.sleepCurlUp = 1f;
        player.sleepCounter = 10;
        game.Run(1);
        Assert.Null(heart.dizzyEffect);
    }

    [Fact]
    public void HintsShowOnceAtCycleTwoOnly()
    {
        // At cycle 2 both hints show within 5 frames; at cycle 3 none do.
        RainWorldGame game = TestGame.Story("SU_A01", 2);
        game.Run(5);
        Assert.Equal(new[] { "When you feel any vision blur or raoring in ears, stop moving and rest as soon as possible.", "Crawling down makes you recover faster." }, game.cameras[0].hud.textPrompt.messages);
        game = TestGame.Story("SU_A01", 3);
        game.Run(5);
        Assert.Empty(game.cameras[0].hud.textPrompt.messages);
    }

    [Fact]
    public void OtherCharactersAndExpeditionAreLeftAlone()
    {
        // White survives 400 frames with no slowing. In expedition the porcupine still gets a
        // table entry, but progress stays at 0.
        RainWorldGame game = TestGame.Story("SU_A01", 1, SlugcatStats.Name.White);
        game.Run(400);
        Assert.False(game.Player().dead);
        Assert.Equal(0, game.Player().slowMovementStun);

        TestGame.RainWorld.ExpeditionMode = true;
        try
        {
            game = TestGame.Story("SU_A01", 1);
            game.Run(50);
            Assert.Equal(0f, Heart(game.Player()).HeartFailureProgress);
        }
        finally
        {
            TestGame.RainWorld.ExpeditionMode = false;
        }
    }
}
