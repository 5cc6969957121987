/*
 * Drives Pebbles' chamber with the Porcupine character and checks the scripted meeting. Chamber
 * seeds the saved conversation count and an optional swallowed device, Pebbles fetches the
 * oracle's behaviour, and Ring steps frames until a MyRing appears. Each test counts frames from
 * game creation, so its asserted frame numbers depend on the exact number of Update calls made
 * before them.
 */
using System.Collections.Generic;
using System.Linq;
using PorcupineCat;
using Xunit;

public class PebblesMeetingTests
{
    /// <summary>
    /// The count seeds SSaiConversationsHad, and the tests show it selects the meeting: 0 gives the
    /// talk, 1 and 2 give different throw-outs.
    /// </summary>
    private static RainWorldGame Chamber(int conversationsHad, bool swallowed = true, SlugcatStats.Name character = null)
    {
        RainWorldGame game = TestGame.Story("SS_AI", 5, character);
        game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad = conversationsHad;
        if (swallowed) game.Player().objectInStomach = game.Device();
        return game;
    }

    private static SSOracleBehavior Pebbles(RainWorldGame game) => (SSOracleBehavior)game.Player().room.updateList.OfType<Oracle>().Single().oracleBehavior;

    /// <summary>
    /// Checks after every Update, so it returns the ring on the first frame it is in the update
    /// list, or null once the frame budget runs out.
    /// </summary>
    private static MyRing Ring(RainWorldGame game, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            game.Update();
            if (game.Player().room.updateList.OfType<MyRing>().FirstOrDefault() is MyRing ring) return ring;
        }
        return null;
    }

    [Fact]
    public void FirstVisit_LocksTalksInOrder_ThenCountsUnlocksAndThrowsOut()
    {
        RainWorldGame game = Chamber(0);
        SSOracleBehavior pebbles = Pebbles(game);
        game.Run(1);
        Assert.Equal(PorcupineEnum.MeetPorcupine_Init, pebbles.action);
        Assert.IsType<SSOracleHook.SSOracleMeetPorcupine>(pebbles.currSubBehavior);
        Assert.True(game.Player().room.lockedShortcuts);
        // Frames 2 to 29 stay silent, and the conversation starts on frame 30.
        game.Run(28);
        Assert.Null(pebbles.conversation);
        game.Run(1);
        Assert.Equal(PorcupineEnum.Pebbles_Porcupine, pebbles.conversation.id);
        Assert.Equal("MeetPorcupine_FirstTalk", pebbles.action?.value);

        var shownAt = new List<int>();
        List<string> lines = game.cameras[0].hud.dialogBox.shownMessages;
        // Runs until the talk is counted in the save, capped at 8000 frames; shownAt records the
        // frame each message first appeared, and the inner loop handles several messages arriving
        // in one frame.
        for (int frame = 0; frame < 8000 && game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0; frame++)
        {
            game.Update();
            while (shownAt.Count < lines.Count) shownAt.Add(frame);
        }
        Assert.Equal(12, lines.Count);
        Assert.Equal(new[] { ". . .It's you again.", "What's the reason you come here this time?", ". . .I see." }, lines.Take(3));
        Assert.Equal("I must resume my work.<LINE>Best luck of you, little creature.", lines.Last());
        // The third line must appear more than 700 frames after the second.
        Assert.True(shownAt[2] - shownAt[1] > 700);
        Assert.False(game.Player().room.lockedShortcuts);
        Assert.Equal(SSOracleBehavior.Action.ThrowOut_ThrowOut, pebbles.action);
        Assert.IsType<SSOracleBehavior.ThrowOutBehavior>(pebbles.currSubBehavior);
    }

    [Fact]
    public void LaterVisitsAreThrownOut_OtherCharactersGetTheGamesOwnMeeting()
    {
        // One saved talk gives the second throw-out and two give kill-on-sight; neither starts a
        // conversation within 40 frames.
        foreach (var (had, action) in new[] { (1, SSOracleBehavior.Action.ThrowOut_SecondThrowOut), (2, SSOracleBehavior.Action.ThrowOut_KillOnSight) })
        {
            RainWorldGame game = Chamber(had);
            game.Run(40);
            Assert.Equal(action, Pebbles(game).action);
            Assert.Null(Pebbles(game).conversation);
        }
        RainWorldGame white = Chamber(0, false, SlugcatStats.Name.White);
        white.Run(40);
        Assert.Equal(SSOracleBehavior.Action.ThrowOut_ThrowOut, Pebbles(white).action);
        Assert.Null(Pebbles(white).conversation);
    }

    [Fact]
    public void DeviceCheck_RingMarksTheHeldDeviceOrThePlayer_NoneWithout()
    {
        RainWorldGame game = Chamber(0, false);
        var device = game.Device();
        game.Player().room.abstractRoom.AddEntity(device);
        device.RealizeInRoom();
        game.Player().SlugcatGrab(device.realizedObject, 1);
        // With the device in grasp 1 and nothing swallowed, the ring marks that held object.
        MyRing ring = Ring(game, 3000);
        Assert.Same(device.realizedObject, ring.pacemaker);

        game = Chamber(0);
        ring = Ring(game, 3000);
        Assert.Null(ring.pacemaker);
        Assert.Same(game.Player(), ring.player);
        Assert.True(ring.isTherePacemaker);
        game.Run(1);
        FSprite info = game.cameras[0].spriteLeasers.Single(l => l.drawableObject == ring).sprites[13];
        Assert.Equal("illustrations/PacemakerInfo", info.element.name);
        game.Run(60);
        // Precision 1 compares to one decimal place, so the radius has settled near 10 after 61
        // more frames.
        Assert.Equal(10f, ring.setRad, 1);
        Assert.False(info.isVisible);
        game.Run(100);
        Assert.True(info.isVisible);
        var blinking = new HashSet<bool>();
        // Samples visibility every 10 frames, for at most 300 frames or until the static
        // MyRing.timer passes 480; seeing both values shows the info blinks.
        for (int i = 0; i < 30; i++)
        {
            game.Run(10);
            blinking.Add(info.isVisible);
            if (MyRing.timer > 480) break;
        }
        Assert.Equal(2, blinking.Count);
        game.Run(120);
        Assert.False(ring.isTherePacemaker);
        Assert.Equal(0f, ring.setRad, 1);

        // RainWorld is one static instance shared by all tests, so the flag is reset in finally
        // even if the assertion throws.
        TestGame.RainWorld.ExpeditionMode = true;
        try
        {
            Assert.Null(Ring(Chamber(0, false), 3000));
        }
        finally
        {
            TestGame.RainWorld.ExpeditionMode = false;
        }
    }

    [Fact]
    public void DyingBeforeTheTalkIsCounted_DropsTheTalkAndShowsTheRemark()
    {
        RainWorldGame game = Chamber(0, false);
        SSOracleBehavior pebbles = Pebbles(game);
        while (!game.Player().dead) game.Update();
        // The conversation still exists on the frame of death and is dropped on the next Update.
        Assert.NotNull(pebbles.conversation);
        game.Update();
        Assert.Null(pebbles.conversation);
        game.Run(300);
        List<string> lines = game.cameras[0].hud.dialogBox.shownMessages;
        Assert.Single(lines, line => line == ". . .");
        Assert.Contains("What on earth was it thinking about...?", lines);
    }
}
