// Plain stand-in for a game room and what lives in it: tiles (solid outside the room, air inside
// unless set), the update list, sounds kept as they are played, room effects, and the camera that
// initiates and draws the sprites of the room's drawables each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class SoundID : ExtEnum<SoundID>
{
    public static readonly SoundID None = new SoundID("None", true);
    public static readonly SoundID Rock_Hit_Creature = new SoundID("Rock_Hit_Creature", true);
    public static readonly SoundID Spear_Bounce_Off_Creauture_Shell = new SoundID("Spear_Bounce_Off_Creauture_Shell", true);
    public static readonly SoundID Spear_Stick_In_Creature = new SoundID("Spear_Stick_In_Creature", true);
    public static readonly SoundID SS_AI_Marble_Hit_Floor = new SoundID("SS_AI_Marble_Hit_Floor", true);
    public static readonly SoundID Rock_Through_Air_LOOP = new SoundID("Rock_Through_Air_LOOP", true);
    public static readonly SoundID Slugcat_Pick_Up_Rock = new SoundID("Slugcat_Pick_Up_Rock", true);
    public static readonly SoundID Slugcat_Throw_Rock = new SoundID("Slugcat_Throw_Rock", true);
    public SoundID(string value, bool register = false) : base(value, register) { }
}

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public struct RoomPalette
{
    public Color blackColor;
}

public class AItile
{
    public class Accessibility : ExtEnum<Accessibility>
    {
        public static readonly Accessibility Air = new Accessibility("Air", true);
        public static readonly Accessibility Solid = new Accessibility("Solid", true);
        public Accessibility(string value, bool register = false) : base(value, register) { }
    }

    public Accessibility acc;
    public AItile(Accessibility acc) { this.acc = acc; }
}

public class AImap
{
    private readonly Room room;
    public AImap(Room room) { this.room = room; }
    public AItile getAItile(Vector2 pos) => getAItile(room.GetTilePosition(pos));
    /// <summary>
    /// Only Solid or Air comes back here, judged from the tile's solidity alone, whereas the game's
    /// map also tells floors, corridors, climbable and other kinds of tile apart.
    /// </summary>
    public AItile getAItile(IntVector2 tile) => new AItile(room.IsSolid(tile) ? AItile.Accessibility.Solid : AItile.Accessibility.Air);
}

public class Room
{
    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    /// <summary>
    /// Every room here is 100 by 50 tiles of 20 pixels (2000 by 1000 pixels) and starts with no
    /// solid tile inside; the game instead takes each room's size and tiles from its level file.
    /// </summary>
    public int Width = 100, Height = 50;
    public bool[,] solid;
    public float gravity = 1f;
    public bool lockedShortcuts;
    public AImap aimap;
    public List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    public List<IDrawable> drawableObjects = new List<IDrawable>();
    public List<PhysicalObject>[] physicalObjects = { new List<PhysicalObject>(), new List<PhysicalObject>(), new List<PhysicalObject>() };
    public List<SoundID> soundsPlayed = new List<SoundID>();

    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
        solid = new bool[Width, Height];
        aimap = new AImap(this);
    }

    public float PixelWidth => Width * 20f;
    public float PixelHeight => Height * 20f;
    public FloatRect RoomRect => new FloatRect(0f, 0f, PixelWidth, PixelHeight);
    public IntVector2 GetTilePosition(Vector2 pos) => new IntVector2((int)Math.Floor(pos.x / 20f), (int)Math.Floor(pos.y / 20f));
    public Vector2 MiddleOfTile(IntVector2 tile) => new Vector2(tile.x * 20f + 10f, tile.y * 20f + 10f);
    public bool IsSolid(IntVector2 t) => t.x < 0 || t.y < 0 || t.x >= Width || t.y >= Height || solid[t.x, t.y];

    /// <summary>The game's own set-up of a freshly realized room: the chambers' effects and the SS oracle.</summary>
    public void Loaded() => On.Room.Loaded_Chain(self =>
    {
        if (self.abstractRoom.name.EndsWith("_AI"))
        {
            self.AddObject(new AntiGravity(self));
            self.AddObject(new SuperStructureFuses(self));
        }
        if (self.abstractRoom.name == "SS_AI")
        {
            var abstractOracle = new AbstractPhysicalObject(self.world, AbstractPhysicalObject.AbstractObjectType.Oracle, null, new WorldCoordinate(self.abstractRoom.index, 50, 20, -1), self.game.GetNewID());
            self.AddObject(new Oracle(abstractOracle, self));
        }
    })(this);

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
        if (obj is PhysicalObject physicalObject)
        {
            physicalObjects[physicalObject.collisionLayer].Add(physicalObject);
            if (physicalObject.graphicsModule == null) physicalObject.InitiateGraphicsModule();
            if (physicalObject.graphicsModule != null) drawableObjects.Add(physicalObject.graphicsModule);
        }
        if (obj is IDrawable drawable) drawableObjects.Add(drawable);
    }

    public void RemoveObject(UpdatableAndDeletable obj)
    {
        updateList.Remove(obj);
        if (obj is PhysicalObject physicalObject)
        {
            physicalObjects[physicalObject.collisionLayer].Remove(physicalObject);
            drawableObjects.Remove(physicalObject.graphicsModule);
        }
        if (obj is IDrawable drawable) drawableObjects.Remove(drawable);
    }

    public void Update()
    {
        foreach (var obj in updateList.ToList())
        {
            if (obj.slatedForDeletetion || obj.room != this)
            {
                RemoveObject(obj);
                continue;
            }
            obj.Update(game.clock % 2 == 0);
            if (obj is PhysicalObject physicalObject) physicalObject.graphicsModule?.Update();
        }
    }

    /// <summary>
    /// None of the three overloads makes a sound: position, chunk, pan, volume and pitch are
    /// dropped and only the ID is appended, where the game plays the sound through its sound
    /// engine.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => soundsPlayed.Add(soundId);
    public void PlaySound(SoundID soundId, BodyChunk chunk) => soundsPlayed.Add(soundId);
    public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => soundsPlayed.Add(soundId);
}

public static class RoomSpecificScript
{
    /// <summary>The game's own room scripts; none of its rooms are in this stand-in.</summary>
    public static void AddRoomSpecificScript(Room room) => On.RoomSpecificScript.AddRoomSpecificScript_Chain(r => { })(room);
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
}

public class CosmeticSprite : UpdatableAndDeletable, IDrawable
{
    public Vector2 pos, lastPos, vel;

    public override void Update(bool eu)
    {
        lastPos = pos;
        pos += vel;
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        newContatiner ??= rCam.ReturnFContainer("Foreground");
        foreach (FSprite sprite in sLeaser.sprites) newContatiner.AddChild(sprite);
    }
}

/// <summary>A short-lived effect with one sprite that deletes itself when its life runs out.</summary>
public class TimedEffect : CosmeticSprite
{
    public int life;
    public Color color;

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (--life <= 0) Destroy();
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[] { new FSprite("pixel") { color = color } };
        AddToContainer(sLeaser, rCam, null);
    }
}

public class Spark : TimedEffect
{
    public Spark(Vector2 pos, Vector2 vel, Color color, GraphicsModule lizard, int standardLifeTime, int exceptionalLifeTime)
    {
        this.pos = lastPos = pos;
        this.vel = vel;
        this.color = color;
        life = UnityEngine.Random.value < 0.1f ? exceptionalLifeTime : standardLifeTime;
    }
}

public class StationaryEffect : TimedEffect
{
    public class EffectType : ExtEnum<EffectType>
    {
        public static readonly EffectType FlashingOrb = new EffectType("FlashingOrb", true);
        public EffectType(string value, bool register = false) : base(value, register) { }
    }

    public EffectType type;

    public StationaryEffect(Vector2 pos, Color color, GraphicsModule lizard, EffectType type)
    {
        this.pos = lastPos = pos;
        this.color = color;
        this.type = type;
        life = 20;
    }
}

public class AntiGravity : UpdatableAndDeletable
{
    public bool active = true;
    public AntiGravity(Room room) { this.room = room; }

    public override void Update(bool eu)
    {
        if (active) room.gravity = 0f;
    }
}

public class SuperStructureFuses : UpdatableAndDeletable
{
    public float power = 1f, powerFlicker = 1f;
    public SuperStructureFuses(Room room) { this.room = room; }
}

public class LightSource : UpdatableAndDeletable
{
    public Vector2 pos;
    public float rad, alpha;
    public float? setRad, setAlpha;

    public LightSource(Vector2 pos, float rad, float alpha) { this.pos = pos; this.rad = rad; this.alpha = alpha; }

    public override void Update(bool eu)
    {
        if (setRad.HasValue) rad = setRad.Value;
        if (setAlpha.HasValue) alpha = setAlpha.Value;
    }
}

public class ChunkDynamicSoundLoop
{
    public BodyChunk chunk;
    public SoundID sound = SoundID.None;
    public float Volume = 1f;
    public bool playing;

    public ChunkDynamicSoundLoop(BodyChunk chunk) { this.chunk = chunk; }

    public void Update() => playing = sound != SoundID.None && Volume > 0f;
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            foreach (FSprite sprite in sprites) sprite?.RemoveFromContainer();
        }
    }

    public static readonly string[] ContainerNames = { "Shadows", "BackgroundShortcuts", "Background", "Midground", "Items", "Foreground", "ForegroundLights", "Shortcuts", "Water", "GrabShaders", "Bloom", "HUD", "HUD2" };

    public RainWorldGame game;
    public Room room;
    public HUD.HUD hud;
    public Vector2 pos;
    public RoomPalette currentPalette;
    public List<SpriteLeaser> spriteLeasers = new List<SpriteLeaser>();
    private readonly Dictionary<string, FContainer> containers = ContainerNames.ToDictionary(n => n, n => new FContainer());

    public RoomCamera(RainWorldGame game, Room room)
    {
        this.game = game;
        this.room = room;
    }

    public FContainer ReturnFContainer(string layerName) => containers[layerName];

    public void FireUpSinglePlayerHUD(Player player)
    {
        hud = new HUD.HUD(player, game.rainWorld);
        hud.InitSinglePlayerHud(this);
    }

    public void MoveObjectToContainer(IDrawable obj, FContainer container)
    {
        foreach (SpriteLeaser sLeaser in spriteLeasers.Where(l => l.drawableObject == obj))
            obj.AddToContainer(sLeaser, this, container);
    }

    /// <summary>Follows the first player's room, draws, then updates the HUD.</summary>
    public void Update()
    {
        Room playerRoom = game.Players.FirstOrDefault()?.realizedCreature?.room;
        if (playerRoom != null) room = playerRoom;
        // Drawing happens once per update with a timeStacker of 1, so sprites show the latest
        // positions with no interpolation; in the game drawing runs on its own frames with a
        // timeStacker between updates.
        DrawUpdate(1f);
        hud?.Update();
    }

    public void DrawUpdate(float timeStacker)
    {
        foreach (IDrawable obj in room.drawableObjects.Where(d => !spriteLeasers.Any(l => l.drawableObject == d)).ToList())
        {
            var sLeaser = new SpriteLeaser(obj, this);
            obj.ApplyPalette(sLeaser, this, currentPalette);
            spriteLeasers.Add(sLeaser);
        }
        foreach (SpriteLeaser sLeaser in spriteLeasers.ToList())
        {
            sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, pos);
            if (sLeaser.deleteMeNextFrame) spriteLeasers.Remove(sLeaser);
        }
    }
}
