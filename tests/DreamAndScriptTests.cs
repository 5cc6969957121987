/*
 * Tests the dream schedule across cycles, the room chat in the RMC_D01 dream and the opening
 * cutscene in OE_RUIN13. Win ends a cycle and the next game is read from
 * TestGame.RainWorld.currentGame; a dream is played out by calling Update until that game is
 * replaced. Chat timing is measured as with the oracles, by the frame on which each message first
 * shows.
 */
using System.Collections.Generic;
using System.Linq;
using CustomDreamTx;
using PorcupineCat;
using UnityEngine;
using Xunit;

public class DreamAndScriptTests
{
    /// <summary>
    /// Here the speedrun timer marks a story game; the dream game has none.
    /// </summary>
    private static bool HasTimer(RainWorldGame game) => game.cameras[0].hud.parts.OfType<MoreSlugcats.SpeedRunTimer>().Any();

    /// <summary>Plays the current game until the game changes, as the host's frames would.</summary>
    private static RainWorldGame PlayOut(RainWorldGame game, int frames = 8000)
    {
        // Returns the new game as soon as currentGame changes; if it never changes within the
        // frames allowed, it returns the same game.
        for (int i = 0; i < frames && TestGame.RainWorld.currentGame == game; i++) game.Update();
        return TestGame.RainWorld.currentGame;
    }

    private static RainWorldGame EndCycle(RainWorldGame game, bool malnourished = false)
    {
        game.Win(malnourished);
        return TestGame.RainWorld.currentGame;
    }

    [Fact]
    public void Dreams_PorcupineDreamAfterCyclesOneToThree_RmcMessageAfterFourToSix_ThenNone()
    {
        RainWorldGame story = TestGame.Story("SU_A01", 1);
        Assert.True(HasTimer(story));
        // Ending cycle 1 malnourished leads to cycle 2 with no dream.
        RainWorldGame next = EndCycle(story, malnourished: true);
        Assert.Equal(2, next.GetStorySession.saveState.cycleNumber);
        Assert.Null(CustomDreamRx.currentActivateNormalDream);

        // Ending cycle 2 opens the porcupine dream: room RMC_AI at (290, 70), porcupine stats,
        // cycle 0 and no timer. The dreams object comes from the first game's save state and is
        // read again after later cycles.
        RainWorldGame dream = EndCycle(next);
        DreamsState dreams = story.GetStorySession.saveState.dreamsState;
        Assert.Equal(1, dreams.familyThread);
        Assert.Equal(PorcupineDreamRegistry.PorcupineDream, CustomDreamRx.currentActivateNormalDream.activateDreamID);
        Assert.Equal("RMC_AI", dream.Player().room.abstractRoom.name);
        Assert.Equal(new Vector2(290f, 70f), dream.Player().mainBodyChunk.pos);
        Assert.Equal(PorcupineDreamRegistry.PorcupineStats, dream.Player().slugcatStats.name);
        Assert.Equal(0, dream.GetStorySession.saveState.cycleNumber);
        Assert.False(HasTimer(dream));

        // Playing the dream out returns to a story game at cycle 3 with the timer back.
        story = PlayOut(dream);
        Assert.NotSame(dream, story);
        Assert.Null(CustomDreamRx.currentActivateNormalDream);
        Assert.Equal(3, story.GetStorySession.saveState.cycleNumber);
        Assert.True(HasTimer(story));

        // Ending cycle 3 gives cycle 4 directly; ending cycle 4 opens the RMC_D01 dream at (490,
        // 370) and raises familyThread to 2.
        story = EndCycle(story);
        Assert.Equal(4, story.GetStorySession.saveState.cycleNumber);
        dream = EndCycle(story);
        Assert.Equal(2, dreams.familyThread);
        Assert.Equal("RMC_D01", dream.Player().room.abstractRoom.name);
        Assert.Equal(new Vector2(490f, 370f), dream.Player().mainBodyChunk.pos);

        // The chat event is read before the dream runs. After 400 frames the player is nearly
        // curled up; once the dream ends, the chat is slated for deletion with 18 lines shown.
        RoomChatTx chat = PorcupineSpecificRoomDescrip.chatEvent;
        dream.Run(400);
        Assert.True(dream.Player().sleepCurlUp > 0.9f);
        story = PlayOut(dream);
        Assert.True(chat.slatedForDeletetion);
        Assert.Equal(5, story.GetStorySession.saveState.cycleNumber);
        Assert.Equal(18, dream.cameras[0].hud.dialogBox.shownMessages.Count);

        // Ending cycles 5 and 6 reaches 7 with no dream, and the thread stays 2.
        story = EndCycle(story);
        story = EndCycle(story);
        Assert.Equal(7, story.GetStorySession.saveState.cycleNumber);
        Assert.Null(CustomDreamRx.currentActivateNormalDream);
        Assert.Equal(2, dreams.familyThread);
    }

    private static List<int> ChatLineFrames()
    {
        // Each call starts a fresh RMC_D01 game. The dialog box may not exist until a message
        // shows, so the list is looked up each frame until found, and ??= then keeps it.
        RainWorldGame game = TestGame.Story("RMC_D01", 0);
        var frames = new List<int>();
        List<string> lines = game.cameras[0].hud.dialogBox?.shownMessages;
        for (int frame = 0; frame < 6000; frame++)
        {
            game.Update();
            lines ??= game.cameras[0].hud.dialogBox?.shownMessages;
            while (lines != null && frames.Count < lines.Count) frames.Add(frame);
        }
        Assert.Equal(".  .  .", lines[0]);
        Assert.Equal("That's all. Sorry for disrupting your nap.<LINE>Have a good sleep, little messenger.", lines.Last());
        return frames;
    }

    [Fact]
    public void RoomChat_ShowsItsLinesAndPauseAfterItsWait_LongerInChinese()
    {
        List<int> english = ChatLineFrames();
        Assert.Equal(18, english.Count);
        Assert.InRange(english[0], 300, 310);
        Assert.True(english[11] - english[10] > 80);

        InGameTranslator translator = TestGame.RainWorld.inGameTranslator;
        translator.currentLanguage = InGameTranslator.LanguageID.Chinese;
        try
        {
            List<int> chinese = ChatLineFrames();
            Assert.Equal(english[4], chinese[4]);
            Assert.True(chinese[17] - english[17] > 400);
        }
        finally
        {
            translator.currentLanguage = InGameTranslator.LanguageID.English;
        }
    }

    [Fact]
    public void StartCutScene_FirstCycleInTheRuinOnly()
    {
        // At cycle 0 the device is in the stomach after one frame, with the player at x 506 and y
        // about 530. The player lies fully curled at frame 300 and starts uncurling by frame 450.
        RainWorldGame game = TestGame.Story("OE_RUIN13", 0);
        Player player = game.Player();
        game.Run(1);
        Assert.IsType<AbstractPacemaker>(player.objectInStomach);
        Assert.Equal(506f, player.mainBodyChunk.pos.x);
        Assert.InRange(player.mainBodyChunk.pos.y, 529f, 531f);
        game.Run(299);
        Assert.Equal((1f, false), (player.sleepCurlUp, player.standing));
        game.Run(150);
        Assert.True(player.sleepCurlUp < 1f);

        // At cycle 1, or with White, the room holds no StartCutScene.
        foreach (RainWorldGame other in new[] { TestGame.Story("OE_RUIN13", 1), TestGame.Story("OE_RUIN13", 0, SlugcatStats.Name.White) })
            Assert.Empty(other.Player().room.updateList.OfType<PorcupineSpecificRoomDescrip.StartCutScene>());
    }
}
