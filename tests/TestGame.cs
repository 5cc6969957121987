using Xunit;
using PorcupineCat;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host loads the mod once for all tests, as the game does once per run.</summary>
public static class TestGame
{
    public static readonly RainWorld RainWorld = Host.Start();

    public static RainWorldGame Story(string room, int cycle, SlugcatStats.Name character = null) =>
        RainWorld.StartStoryGame(character ?? Host.Porcupine, room, cycle);

    public static Player Player(this RainWorldGame game) => game.Players[0].realizedCreature as Player;

    /// <summary>A new pacemaker where the player stands, not yet in any room.</summary>
    public static AbstractPacemaker Device(this RainWorldGame game) =>
        new AbstractPacemaker(game.world, game.Player().abstractPhysicalObject.pos, game.GetNewID());

    public static void Run(this RainWorldGame game, int frames)
    {
        for (int i = 0; i < frames; i++) game.Update();
    }
}
