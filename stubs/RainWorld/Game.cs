// Plain stand-in for the game's process: the mods list, the RainWorld object with its mod events,
// a story game with its session, save and world, and the small loop that runs its frames.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using RWCustom;

public static class ModManager
{
    /// <summary>
    /// Fixed on in this stub, whereas in the game it is true only while the MoreSlugcats mod is
    /// active.
    /// </summary>
    public static bool MSC = true;
    public static List<Mod> ActiveMods = new List<Mod>();

    public class Mod
    {
        public string id, name, version, path;
    }

    /// <summary>Reads a mod folder's modinfo.json and makes the mod active.</summary>
    public static Mod LoadMod(string folder)
    {
        using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "modinfo.json")));
        var root = json.RootElement;
        var mod = new Mod { id = root.GetProperty("id").GetString(), name = root.GetProperty("name").GetString(), version = root.GetProperty("version").GetString(), path = Path.GetFullPath(folder) };
        ActiveMods.RemoveAll(m => m.id == mod.id);
        ActiveMods.Add(mod);
        return mod;
    }
}

public static class AssetManager
{
    /// <summary>The newest active mod holding the file wins; a path no mod holds is returned as it is.</summary>
    public static string ResolveFilePath(string path)
    {
        for (int i = ModManager.ActiveMods.Count - 1; i >= 0; i--)
        {
            string full = Path.Combine(ModManager.ActiveMods[i].path, path);
            if (File.Exists(full)) return full;
        }
        return path;
    }
}

public class InGameTranslator
{
    public class LanguageID : ExtEnum<LanguageID>
    {
        public static readonly LanguageID English = new LanguageID("English", true);
        public static readonly LanguageID Chinese = new LanguageID("Chinese", true);
        public LanguageID(string value, bool register = false) : base(value, register) { }
    }

    public LanguageID currentLanguage = LanguageID.English;

    /// <summary>The English text is the key; this stand-in holds no other language's strings.</summary>
    public string Translate(string s) => s;
}

public class RainWorld
{
    public InGameTranslator inGameTranslator = new InGameTranslator();
    public Dictionary<string, FShader> Shaders = new Dictionary<string, FShader>();
    public bool ExpeditionMode;
    /// <summary>The game whose frames run now; ending a cycle or a dream replaces it.</summary>
    public RainWorldGame currentGame;

    public RainWorld()
    {
        Custom.rainWorld = this;
        foreach (string name in new[] { "Basic", "Hologram", "VectorCircle", "Projection" })
            Shaders[name] = new FShader(name);
        foreach (string name in new[] { "Futile_White", "pixel", "LizardBubble0", "LizardBubble6", "BodyA", "HipsA", "HeadA0", "LegsA0", "PlayerArm0", "OnTopOfTerrainHand", "FaceA0" })
            Futile.atlasManager.AddElement(name);
    }

    public void OnModsInit() => On.RainWorld.OnModsInit_Chain(self => { })(this);

    public void OnModsDisabled(ModManager.Mod[] newlyDisabledMods) => On.RainWorld.OnModsDisabled_Chain((self, mods) => { })(this, newlyDisabledMods);

    public RainWorldGame StartStoryGame(SlugcatStats.Name character, string room, int cycle)
    {
        var save = new SaveState(character) { cycleNumber = cycle, denPosition = room };
        return currentGame = new RainWorldGame(this, save, room, null);
    }
}

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public static readonly Name White = new Name("White", true);
        public static readonly Name Yellow = new Name("Yellow", true);
        public static readonly Name Red = new Name("Red", true);
        public Name(string value, bool register = false) : base(value, register) { }
    }

    public Name name;
    public bool malnourished;
    public int throwingSkill;

    /// <summary>
    /// Sets only the name, malnourishment and throwing skill; the game's constructor also fills the
    /// body weight, run speed, lung and food values.
    /// </summary>
    public SlugcatStats(Name slugcat, bool malnourished) => On.SlugcatStats.ctor_Chain((self, s, m) =>
    {
        self.name = s;
        self.malnourished = m;
        self.throwingSkill = s == Name.Red ? 2 : s == Name.Yellow ? 0 : 1;
    })(this, slugcat, malnourished);
}

public class DreamsState
{
    public class DreamID : ExtEnum<DreamID>
    {
        public DreamID(string value, bool register = false) : base(value, register) { }
    }

    public int cyclesSinceLastDream, cyclesSinceLastFamilyDream, cyclesSinceLastGuideDream, inGWOrSHCounter, guideThread, familyThread;
    public DreamID upcomingDream, eventDream;
    public bool everSleptInSB, everSleptInSB_S01, guideHasShownHimselfToPlayer, guideHasShownMoonThisRound;

    /// <summary>
    /// No dream is ever picked here: upcomingDream is cleared and only three counters grow, while
    /// the game's method can schedule a dream.
    /// </summary>
    public void EndOfCycleProgress(SaveState saveState, string currentRegion, string denPosition) => On.DreamsState.EndOfCycleProgress_Chain((self, s, r, d) =>
    {
        self.upcomingDream = null;
        self.cyclesSinceLastDream++;
        self.cyclesSinceLastFamilyDream++;
        self.cyclesSinceLastGuideDream++;
    })(this, saveState, currentRegion, denPosition);
}

public class MiscWorldSaveData
{
    public int SSaiConversationsHad;
}

public class DeathPersistentSaveData
{
    public bool theMark;
}

public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public int cycleNumber;
    public bool malnourished;
    public string denPosition;
    public MiscWorldSaveData miscWorldSaveData = new MiscWorldSaveData();
    public DeathPersistentSaveData deathPersistentSaveData = new DeathPersistentSaveData();
    public DreamsState dreamsState = new DreamsState();

    public SaveState(SlugcatStats.Name saveStateNumber) { this.saveStateNumber = saveStateNumber; }

    /// <summary>Reads back a saved object string "ID&lt;oA&gt;type&lt;oA&gt;pos" into a plain abstract object.</summary>
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) => On.SaveState.AbstractPhysicalObjectFromString_Chain((w, s) =>
    {
        // Every saved object comes back as a plain AbstractPhysicalObject, while the game's reader
        // builds creatures, pearls and other subtypes and reads their extra fields.
        string[] p = s.Split("<oA>");
        return new AbstractPhysicalObject(w, new AbstractPhysicalObject.AbstractObjectType(p[1]), null, WorldCoordinate.FromString(p[2]), EntityID.FromString(p[0]));
    })(world, objString);
}

public class GameSession
{
    public RainWorldGame game;
    public SlugcatStats characterStats;
    public List<AbstractCreature> Players = new List<AbstractCreature>();
}

public class StoryGameSession : GameSession
{
    public SaveState saveState;
    public SlugcatStats.Name saveStateNumber => saveState.saveStateNumber;

    public StoryGameSession(SaveState saveState, RainWorldGame game)
    {
        this.saveState = saveState;
        this.game = game;
        characterStats = new SlugcatStats(saveState.saveStateNumber, saveState.malnourished);
    }
}

public class World
{
    public RainWorldGame game;
    public string name;
    public List<AbstractRoom> abstractRooms = new List<AbstractRoom>();
    public List<Room> activeRooms = new List<Room>();

    public World(RainWorldGame game, string name) { this.game = game; this.name = name; }

    public AbstractRoom GetAbstractRoom(int index) => index >= 0 && index < abstractRooms.Count ? abstractRooms[index] : null;

    /// <summary>
    /// An unknown name adds a new room with the next index here, instead of giving null as the
    /// game's world does.
    /// </summary>
    public AbstractRoom GetAbstractRoom(string name)
    {
        var room = abstractRooms.FirstOrDefault(r => r.name == name);
        if (room == null) abstractRooms.Add(room = new AbstractRoom(name, abstractRooms.Count, this));
        return room;
    }

    /// <summary>Realizes a room by name the first time, then returns the realized one.</summary>
    public Room ActivateRoom(string name)
    {
        var abstractRoom = GetAbstractRoom(name);
        if (abstractRoom.realizedRoom == null)
        {
            abstractRoom.realizedRoom = new Room(game, this, abstractRoom);
            activeRooms.Add(abstractRoom.realizedRoom);
            abstractRoom.realizedRoom.Loaded();
            RoomSpecificScript.AddRoomSpecificScript(abstractRoom.realizedRoom);
            abstractRoom.firstTimeRealized = false;
        }
        return abstractRoom.realizedRoom;
    }
}

public class AbstractRoom
{
    public string name;
    public int index;
    public World world;
    public Room realizedRoom;
    public bool firstTimeRealized = true;
    public List<AbstractCreature> creatures = new List<AbstractCreature>();
    public List<AbstractPhysicalObject> entities = new List<AbstractPhysicalObject>();

    public AbstractRoom(string name, int index, World world) { this.name = name; this.index = index; this.world = world; }

    public void AddEntity(AbstractPhysicalObject entity)
    {
        entities.Add(entity);
        if (entity is AbstractCreature creature) creatures.Add(creature);
    }
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public GameSession session;
    public World world;
    public RoomCamera[] cameras;
    public int clock;
    private int nextID;

    public RainWorldGame(RainWorld rainWorld, SaveState saveState, string startRoom, IntVector2? playerTile) =>
        On.RainWorldGame.ctor_Chain((self, rw, save, room, tile) => self.Setup(rw, save, room, tile))(this, rainWorld, saveState, startRoom, playerTile);

    private void Setup(RainWorld rainWorld, SaveState saveState, string startRoom, IntVector2? playerTile)
    {
        this.rainWorld = rainWorld;
        session = new StoryGameSession(saveState, this);
        world = new World(this, startRoom.Split('_')[0]);
        Room room = world.ActivateRoom(startRoom);
        IntVector2 tile = playerTile ?? new IntVector2(room.Width / 2, 2);
        var abstractPlayer = new AbstractCreature(world, new WorldCoordinate(room.abstractRoom.index, tile.x, tile.y, -1), GetNewID());
        session.Players.Add(abstractPlayer);
        room.abstractRoom.AddEntity(abstractPlayer);
        new Player(abstractPlayer, world).PlaceInRoom(room);
        cameras = new[] { new RoomCamera(this, room) };
        cameras[0].FireUpSinglePlayerHUD(abstractPlayer.realizedCreature as Player);
    }

    public bool IsStorySession => session is StoryGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public List<AbstractCreature> Players => session.Players;
    public AbstractCreature FirstAlivePlayer => Players.FirstOrDefault(p => p.realizedCreature == null || !p.realizedCreature.dead);
    public EntityID GetNewID() => new EntityID(-1, ++nextID);

    /// <summary>
    /// One frame: every active room's objects update, then the cameras follow and draw. As in the
    /// engine, an exception ends the frame and is logged, and the next frame runs.
    /// </summary>
    public void Update()
    {
        clock++;
        try
        {
            foreach (Room room in world.activeRooms.ToList()) room.Update();
            foreach (RoomCamera camera in cameras) camera.Update();
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }

    /// <summary>Ends the cycle in a den: the dream decision, then the next cycle's game.</summary>
    public void Win(bool malnourished)
    {
        SaveState save = GetStorySession.saveState;
        save.malnourished = malnourished;
        save.denPosition = Players[0].realizedCreature?.room?.abstractRoom.name ?? save.denPosition;
        save.dreamsState.EndOfCycleProgress(save, world.name, save.denPosition);
        save.cycleNumber++;
        // Builds the next cycle's game at once, while the game itself saves and passes through the
        // sleep screen first.
        rainWorld.currentGame = new RainWorldGame(rainWorld, save, save.denPosition, null);
    }
}
