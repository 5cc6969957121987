// The start: a short host that does only the host's part. It reads mod/, loads the plug-in as
// BepInEx would, runs OnModsInit, starts a PorcupineCat story session in the room and at the cycle
// given (defaults OE_RUIN13, cycle 0), runs the frames given and prints what the player sees and,
// last, the player's state.
//   dotnet run --project example [room] [cycle] [frames]
using System;
using System.IO;
using System.Linq;
using PorcupineFeatures;

public static class Host
{
    public static readonly SlugcatStats.Name Porcupine = new SlugcatStats.Name("PorcupineCat");

    /// <summary>The mod folder, found from the working folder or the program's upward.</summary>
    public static string ModFolder()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "mod", "modinfo.json"))) return Path.Combine(dir.FullName, "mod");
        throw new DirectoryNotFoundException("mod/modinfo.json not found");
    }

    /// <summary>Activates the mod, loads its plug-ins and runs OnModsInit.</summary>
    public static RainWorld Start()
    {
        ModManager.LoadMod(ModFolder());
        var rainWorld = new RainWorld();
        BepInEx.Bootstrap.Chainloader.LoadPlugins(typeof(PluginAndHooks).Assembly);
        rainWorld.OnModsInit();
        return rainWorld;
    }

    public static string State(RainWorldGame game)
    {
        var player = game.Players[0].realizedCreature as Player;
        string heart = PluginAndHooks.pacemakerUpdate.TryGetValue(player, out var pu) ? $" heart failure {pu.HeartFailureProgress} regulator {pu.withPacemaker} sickness {pu.SicknessCount}/{pu.FaintEdge}" : "";
        return $"player {player.slugcatStats.name} in {player.room?.abstractRoom.name} cycle {game.GetStorySession.saveState.cycleNumber} at {player.mainBodyChunk.pos}"
            + $" dead {player.dead} stun {player.stun} slowed {player.slowMovementStun} asleep {player.sleepCurlUp:0.##} stomach {player.objectInStomach?.type}{heart}";
    }

    public static void Main(string[] args)
    {
        string room = args.Length > 0 ? args[0] : "OE_RUIN13";
        int cycle = args.Length > 1 ? int.Parse(args[1]) : 0;
        int frames = args.Length > 2 ? int.Parse(args[2]) : 400;
        RainWorld rainWorld = Start();
        rainWorld.StartStoryGame(Porcupine, room, cycle);
        for (int i = 0; i < frames; i++) rainWorld.currentGame.Update();
        Console.WriteLine(State(rainWorld.currentGame));
    }
}
