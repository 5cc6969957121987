/*
 * Covers two custom oracles: RMC in RMC_AI and CAM in HR_AI. Each is found in its room's update
 * list and checked for its graphics, pearls and room settings, then stepped frame by frame through
 * its meeting with the player until the conversation ends. Line timing is recorded as the frame on
 * which each dialog message first appears, so gaps between lines can be compared. A third test
 * changes one stored pearl colour index and checks the colours the pearls take.
 */
using System.Collections.Generic;
using System.Linq;
using CustomOracleTx;
using PorcupineCat;
using UnityEngine;
using Xunit;

public class CustomOracleTests
{
    /// <summary>
    /// Single throws unless exactly one oracle with that ID is in the room's update list.
    /// </summary>
    private static Oracle OracleIn(Room room, Oracle.OracleID id) => room.updateList.OfType<Oracle>().Single(o => o.ID == id);

    [Fact]
    public void RmcOracle_AppearsInItsRoom_GreetsOnce_SlowsThenStunsThePlayer_AndEndsTheTalk()
    {
        RainWorldGame game = TestGame.Story("RMC_AI", 0);
        Room room = game.Player().room;
        Oracle rmc = OracleIn(room, RMCOracleRegister.RMCOracle);
        Assert.IsType<RMCOracleGraphics>(rmc.graphicsModule);
        // The RMC room runs at gravity 0.7, with its AntiGravity effect inactive.
        Assert.Equal(0.7f, room.gravity);
        Assert.False(room.updateList.OfType<AntiGravity>().First().active);
        Assert.NotNull(rmc.arm);
        Assert.Equal(8, rmc.marbles.Count);
        Assert.All(rmc.marbles, m => Assert.IsType<RMCPearl>(m));

        var behaviour = (RMCOracleBehaviour)rmc.oracleBehavior;
        game.Run(2);
        // Two frames in, the oracle is in MeetPorcupine_Init and keeps its distance. The talk
        // begins only at frame 202: there is still no conversation after 201 frames, and TestTalk0
        // follows one frame later.
        Assert.Equal(RMCOracleBehaviour.MeetPorcupine_Init, behaviour.action);
        Assert.Equal(CustomOracleBehaviour.CustomMovementBehavior.KeepDistance, behaviour.movementBehavior);
        game.Run(199);
        Assert.Null(behaviour.conversation);
        game.Run(1);
        Assert.Equal(RMCOracleBehaviour.MeetPorcupine_TestTalk0, behaviour.action);

        int slowest = 0;
        // The hook records the largest slowMovementStun seen on any frame; it is removed in the
        // finally so no other test runs it.
        On.Player.hook_Update watch = (orig, self, eu) => { slowest = System.Math.Max(slowest, self.slowMovementStun); orig(self, eu); };
        On.Player.Update += watch;
        var shownAt = new List<int>();
        List<string> lines = game.cameras[0].hud.dialogBox.shownMessages;
        try
        {
            // Runs at most 5000 frames and stops once the conversation is cleared. The while adds
            // the current frame once for each newly shown line, so shownAt[i] is the frame on
            // which line i appeared.
            for (int frame = 0; frame < 5000 && behaviour.conversation != null; frame++)
            {
                game.Update();
                while (shownAt.Count < lines.Count) shownAt.Add(frame);
            }
        }
        finally
        {
            On.Player.Update -= watch;
        }
        Assert.Null(behaviour.conversation);
        Assert.Equal(11, lines.Count);
        Assert.Equal("You are back, little messenger! ", lines[0]);
        Assert.Equal("I can't believe...this would arise so early.", lines[10]);
        Assert.True(shownAt[6] - shownAt[5] > 100);
        Assert.Equal(25, slowest);
        Assert.True(game.Player().stun > 0);
        game.Run(300);
        Assert.Equal(11, lines.Count);
    }

    [Fact]
    public void CamOracle_AppearsInItsRoom_CrawlsTowardItsTarget_NoticesThePlayer_AndTalksOnce()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Room room = game.world.ActivateRoom("HR_AI");
        Oracle cam = OracleIn(room, CAMOracleRegister.CAMOracle);
        var behaviour = Assert.IsType<CAMOracleBehaviour>(cam.oracleBehavior);
        Assert.IsType<CAMOracleGraphics>(cam.graphicsModule);
        // In the CAM room the fuses have power 0 and gravity is 0.9.
        Assert.Equal(0f, room.updateList.OfType<SuperStructureFuses>().Single().power);
        Assert.Equal(0.9f, room.gravity);
        Assert.All(cam.marbles, m => Assert.IsType<CAMPearl>(m));
        Assert.Equal(8, cam.marbles.Count);

        // With no player there, CAM moves left during 100 frames by at least 20, but not past
        // OracleGetToPos.x.
        float start = cam.firstChunk.pos.x;
        game.Run(100);
        Assert.InRange(cam.firstChunk.pos.x, behaviour.OracleGetToPos.x, start - 20f);
        Assert.False(behaviour.hasNoticedPlayer);

        // The player enters carrying the device in its stomach. Two frames later CAM has noticed
        // it, and its look point is within 200 of the player.
        game.Player().objectInStomach = game.Device();
        game.Player().PlaceInRoom(room);
        game.Run(2);
        Assert.True(behaviour.hasNoticedPlayer);
        Assert.Same(game.Player(), behaviour.player);
        Assert.True(Vector2.Distance(behaviour.lookPoint, game.Player().mainBodyChunk.pos) < 200f);
        Assert.Equal(CAMOracleBehaviour.MeetPorcupine_Init, behaviour.action);
        Assert.IsType<CAMOracleMeetPorcupine>(behaviour.currSubBehavior);

        // The talk starts 400 frames after CAM notices the player.
        game.Run(399);
        Assert.Null(behaviour.conversation);
        game.Run(1);
        Assert.Equal(CAMOracleBehaviour.MeetPorcupine_TestTalk0, behaviour.action);
        var shownAt = new List<int>();
        List<string> lines = game.cameras[0].hud.dialogBox.shownMessages;
        for (int frame = 0; frame < 5000 && !behaviour.conversation.slatedForDeletion; frame++)
        {
            game.Update();
            if (shownAt.Count == 8 && lines.Count > 8) Assert.True(cam.firstChunk.vel.magnitude < 1f);
            while (shownAt.Count < lines.Count) shownAt.Add(frame);
        }
        Assert.True(behaviour.conversation.slatedForDeletion);
        Assert.Equal(11, lines.Count);
        Assert.Equal("Hey listen to me, little spiky ball! ", lines[0]);
        Assert.Equal("...You have been debilitated for long since the last mission. ", lines[8]);
        Assert.Equal("And your pain will end soon... little messenger.", lines[10]);
        Assert.True(shownAt[8] - shownAt[7] > 200 + 40 + lines[7].Length);
        Assert.False(game.Player().dead);
        game.Run(300);
        Assert.Equal(11, lines.Count);
        Assert.Equal(CAMOracleBehaviour.MeetPorcupine_TestTalk0, behaviour.action);

        // Switching to General_Idle leaves no null in allSubBehaviors, and a later
        // MeetPorcupine_Idle gets a different sub-behaviour object from the meeting one.
        CustomOracleBehaviour.CustomSubBehaviour meeting = behaviour.currSubBehavior;
        behaviour.NewAction(CustomOracleBehaviour.CustomAction.General_Idle);
        Assert.DoesNotContain(null, behaviour.allSubBehaviors);
        behaviour.NewAction(CAMOracleBehaviour.MeetPorcupine_Idle);
        Assert.NotSame(meeting, behaviour.currSubBehavior);
    }

    [Fact]
    public void Pearls_TakeTheirColourFromTheStoredIndex()
    {
        RainWorldGame game = TestGame.Story("RMC_AI", 0);
        Room room = game.Player().room;
        List<PhysicalObject> rmc = OracleIn(room, RMCOracleRegister.RMCOracle).marbles;
        Room hr = game.world.ActivateRoom("HR_AI");
        List<PhysicalObject> cam = OracleIn(hr, CAMOracleRegister.CAMOracle).marbles;
        ((CustomOrbitableOraclePearl.AbstractCustomOraclePearl)rmc[0].abstractPhysicalObject).color = 7;
        game.Run(1);
        game.Player().PlaceInRoom(hr);
        game.Run(2);

        // These are the expected colours of the first four pearls of each oracle; every checked
        // pearl has darkness 0.
        var rmcColours = new[] { Color.gray, new Color(1f, 0.42352942f, 0.011764706f), new Color(0f, 0.2627451f, 0.42745098f), new Color(1f, 1f, 1f) };
        var camColours = new[] { new Color(0.01f, 0.01f, 0.01f), new Color(1f, 0.61960787f, 0.69803923f), new Color(0.42745098f, 0f, 0.2627451f), new Color(0.59607846f, 0f, 0.1254902f) };
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(rmcColours[i], ((RMCPearl)rmc[i]).color);
            Assert.Equal(camColours[i], ((CAMPearl)cam[i]).color);
            Assert.Equal(0f, ((CAMPearl)cam[i]).darkness);
        }
        Assert.Equal(0f, ((RMCPearl)rmc[0]).darkness);
    }
}
