// Plain stand-in for the game's objects: abstract and realized objects with simple chunk physics
// against the room's tiles, creatures that keep the violence, stuns and deaths done to them, the
// player with its graphics, and the item, spear and pearl types the mod uses.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class AbstractPhysicalObject
{
    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public static readonly AbstractObjectType Creature = new AbstractObjectType("Creature", true);
        public static readonly AbstractObjectType Spear = new AbstractObjectType("Spear", true);
        public static readonly AbstractObjectType DataPearl = new AbstractObjectType("DataPearl", true);
        public static readonly AbstractObjectType Oracle = new AbstractObjectType("Oracle", true);
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
    }

    public World world;
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public WorldCoordinate pos;
    public EntityID ID;

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.world = world; this.type = type; this.realizedObject = realizedObject; this.pos = pos; this.ID = ID;
    }

    public AbstractRoom Room => world.GetAbstractRoom(pos.room);

    /// <summary>
    /// Only a spear gets a realized object here, while the game realizes creatures, pearls and its
    /// other item types too.
    /// </summary>
    public virtual void Realize() => On.AbstractPhysicalObject.Realize_Chain(self =>
    {
        if (self.realizedObject == null && self.type == AbstractObjectType.Spear) self.realizedObject = new Spear(self, self.world);
    })(this);

    public void RealizeInRoom()
    {
        Realize();
        realizedObject?.PlaceInRoom(Room.realizedRoom);
    }

    public override string ToString() => $"{ID}<oA>{type}<oA>{pos.SaveToString()}";
}

public class AbstractCreature : AbstractPhysicalObject
{
    public AbstractCreature(World world, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, null, pos, ID) { }
    public Creature realizedCreature => realizedObject as Creature;
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos, lastPos, vel;
    public float rad, mass, loudness;
    public IntVector2 contactPoint;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner; this.index = index; this.pos = lastPos = pos; this.rad = rad; this.mass = mass;
    }

    public IntVector2 ContactPoint => contactPoint;

    public void HardSetPosition(Vector2 newPos)
    {
        pos = lastPos = newPos;
        vel = Vector2.zero;
    }

    public void MoveFromOutsideMyUpdate(bool eu, Vector2 newPos)
    {
        lastPos = pos;
        pos = newPos;
    }

    /// <summary>Gravity, air friction, movement, then a push out of any solid tile it ends in.</summary>
    public void Update()
    {
        // Tiles here are only solid or not, checked at one point below or above and one beside the
        // chunk; the game's chunk collision also handles slopes and water.
        Room room = owner.room;
        IntVector2 lastContact = contactPoint;
        lastPos = pos;
        vel.y -= owner.gravity * room.gravity;
        vel *= owner.airFriction;
        pos += vel;
        contactPoint = new IntVector2(0, 0);
        int dirY = vel.y <= 0f ? -1 : 1;
        IntVector2 tileY = room.GetTilePosition(pos + new Vector2(0f, rad * dirY));
        if (room.IsSolid(tileY))
        {
            pos.y = dirY < 0 ? (tileY.y + 1) * 20f + rad : tileY.y * 20f - rad;
            Impact(new IntVector2(0, dirY), Math.Abs(vel.y), lastContact.y != dirY);
            vel.y = Math.Abs(vel.y) > 3f ? -vel.y * owner.bounce : 0f;
            vel.x *= 1f - owner.surfaceFriction * 0.2f;
        }
        int dirX = vel.x <= 0f ? -1 : 1;
        IntVector2 tileX = room.GetTilePosition(pos + new Vector2(rad * dirX, 0f));
        if (room.IsSolid(tileX))
        {
            pos.x = dirX < 0 ? (tileX.x + 1) * 20f + rad : tileX.x * 20f - rad;
            Impact(new IntVector2(dirX, 0), Math.Abs(vel.x), lastContact.x != dirX);
            vel.x = -vel.x * owner.bounce;
        }
    }

    private void Impact(IntVector2 direction, float speed, bool firstContact)
    {
        if (direction.x != 0) contactPoint.x = direction.x; else contactPoint.y = direction.y;
        owner.TerrainImpact(index, direction, speed, firstContact);
    }
}

public class PhysicalObject : UpdatableAndDeletable
{
    /// <summary>
    /// Empty here, so the chunks of a many-chunk object never hold their distances, while the game
    /// keeps connected chunks apart by a set distance.
    /// </summary>
    public class BodyChunkConnection { }

    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections;
    public GraphicsModule graphicsModule;
    public List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();
    public float airFriction = 0.999f, gravity = 0.9f, bounce = 0.1f, surfaceFriction = 0.5f, waterFriction = 0.9f, buoyancy = 0.5f;
    public int collisionLayer = 1;

    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
        abstractPhysicalObject.realizedObject = this;
    }

    public BodyChunk firstChunk => bodyChunks[0];

    /// <summary>Held objects are moved by their holder instead of falling.</summary>
    public override void Update(bool eu)
    {
        if (grabbedBy.Count == 0)
            foreach (BodyChunk chunk in bodyChunks) chunk.Update();
    }

    public virtual void PlaceInRoom(Room placeRoom)
    {
        placeRoom.AddObject(this);
        foreach (BodyChunk chunk in bodyChunks) chunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos.Tile));
    }

    public virtual void InitiateGraphicsModule() { }
    public virtual void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact) { }
    public virtual void HitByWeapon(Weapon weapon) { }
    public virtual void PickedUp(Creature upPicker) { }
}

public class Creature : PhysicalObject
{
    public class DamageType : ExtEnum<DamageType>
    {
        public static readonly DamageType Stab = new DamageType("Stab", true);
        public DamageType(string value, bool register = false) : base(value, register) { }
    }

    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed;
        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; }
    }

    public bool dead;
    public int stun;
    public Grasp[] grasps = new Grasp[0];
    /// <summary>Every Violence call, kept for whoever looks.</summary>
    public List<(DamageType type, float damage, float stunBonus, BodyChunk hitChunk)> violence = new List<(DamageType, float, float, BodyChunk)>();

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 8f, 0.3f) };
    }

    public AbstractCreature abstractCreature => abstractPhysicalObject as AbstractCreature;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public Vector2 DangerPos => mainBodyChunk.pos;
    public bool Consious => !dead && stun <= 0;

    public virtual void Die() => dead = true;
    public virtual void Stun(int st) => stun = Math.Max(stun, st);

    /// <summary>
    /// Damage is only recorded here and never wounds or kills, the stun comes from stunBonus alone,
    /// and only the push on the hit chunk moves anything; in the game, damage can hurt and kill.
    /// </summary>
    public virtual void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, object hitAppendage, DamageType type, float damage, float stunBonus)
    {
        violence.Add((type, damage, stunBonus, hitChunk));
        Stun((int)stunBonus);
        if (directionAndMomentum.HasValue && hitChunk != null) hitChunk.vel += directionAndMomentum.Value / Math.Max(hitChunk.mass, 0.1f) * 0.1f;
    }

    public void Grab(PhysicalObject obj, int graspUsed)
    {
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
    }

    public void ReleaseGrasp(int grasp)
    {
        if (grasps[grasp] == null) return;
        grasps[grasp].grabbed.grabbedBy.Remove(grasps[grasp]);
        grasps[grasp] = null;
    }

    public override void Update(bool eu)
    {
        if (stun > 0) stun--;
        base.Update(eu);
        foreach (Grasp grasp in grasps.Where(g => g != null))
            grasp.grabbed.firstChunk.MoveFromOutsideMyUpdate(eu, mainBodyChunk.pos + new Vector2(grasp.graspUsed == 0 ? -10f : 10f, 0f));
    }
}

/// <summary>
/// These creatures keep the single default chunk and have no behaviour or AI of their own here.
/// </summary>
public class Fly : Creature { public Fly(AbstractCreature ac, World world) : base(ac, world) { } }
public class LanternMouse : Creature { public LanternMouse(AbstractCreature ac, World world) : base(ac, world) { } }
public class Spider : Creature { public Spider(AbstractCreature ac, World world) : base(ac, world) { } }
public class VultureGrub : Creature { public VultureGrub(AbstractCreature ac, World world) : base(ac, world) { } }
public class TubeWorm : Creature { public TubeWorm(AbstractCreature ac, World world) : base(ac, world) { } }
public class Leech : Creature { public Leech(AbstractCreature ac, World world) : base(ac, world) { } }
public class Hazer : Creature { public Hazer(AbstractCreature ac, World world) : base(ac, world) { } }
public class NeedleWorm : Creature { public NeedleWorm(AbstractCreature ac, World world) : base(ac, world) { } }
public class Cicada : Creature { public Cicada(AbstractCreature ac, World world) : base(ac, world) { } }
public class JetFish : Creature { public JetFish(AbstractCreature ac, World world) : base(ac, world) { } }
public class BigSpider : Creature { public BigSpider(AbstractCreature ac, World world) : base(ac, world) { } }
public class DropBug : Creature { public DropBug(AbstractCreature ac, World world) : base(ac, world) { } }
public class Lizard : Creature { public Lizard(AbstractCreature ac, World world) : base(ac, world) { } }
public class Centipede : Creature
{
    public bool Small;
    public Centipede(AbstractCreature ac, World world) : base(ac, world) { }
}

public class Scavenger : Creature
{
    public ScavengerAI AI;
    public Scavenger(AbstractCreature ac, World world) : base(ac, world) { AI = new ScavengerAI(this); }
}

public class ScavengerAI
{
    public Scavenger scavenger;
    public ScavengerAI(Scavenger scavenger) { this.scavenger = scavenger; }

    /// <summary>
    /// These are fixed scores by kind of object only; the game's scoring covers many more kinds of
    /// object and cases.
    /// </summary>
    public int CollectScore(PhysicalObject obj, bool weaponFiltered) => On.ScavengerAI.CollectScore_Chain((self, o, w) => o is Weapon ? 2 : 0)(this, obj, weaponFiltered);

    public int WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => On.ScavengerAI.WeaponScore_Chain((self, o, p) => o is Spear ? 3 : o is Weapon ? 1 : 0)(this, obj, pickupDropInsteadOfWeaponSelection);
}

public class Player : Creature, HUD.IOwnAHUD
{
    public class AnimationIndex : ExtEnum<AnimationIndex>
    {
        public static readonly AnimationIndex None = new AnimationIndex("None", true);
        public static readonly AnimationIndex BellySlide = new AnimationIndex("BellySlide", true);
        public static readonly AnimationIndex RocketJump = new AnimationIndex("RocketJump", true);
        public static readonly AnimationIndex Roll = new AnimationIndex("Roll", true);
        public static readonly AnimationIndex Flip = new AnimationIndex("Flip", true);
        public AnimationIndex(string value, bool register = false) : base(value, register) { }
    }

    public class BodyModeIndex : ExtEnum<BodyModeIndex>
    {
        public static readonly BodyModeIndex Default = new BodyModeIndex("Default", true);
        public static readonly BodyModeIndex Crawl = new BodyModeIndex("Crawl", true);
        public static readonly BodyModeIndex Stand = new BodyModeIndex("Stand", true);
        public static readonly BodyModeIndex CorridorClimb = new BodyModeIndex("CorridorClimb", true);
        public static readonly BodyModeIndex ClimbIntoShortCut = new BodyModeIndex("ClimbIntoShortCut", true);
        public static readonly BodyModeIndex WallClimb = new BodyModeIndex("WallClimb", true);
        public static readonly BodyModeIndex ClimbingOnBeam = new BodyModeIndex("ClimbingOnBeam", true);
        public static readonly BodyModeIndex Swimming = new BodyModeIndex("Swimming", true);
        public static readonly BodyModeIndex ZeroG = new BodyModeIndex("ZeroG", true);
        public static readonly BodyModeIndex Stunned = new BodyModeIndex("Stunned", true);
        public static readonly BodyModeIndex Dead = new BodyModeIndex("Dead", true);
        public BodyModeIndex(string value, bool register = false) : base(value, register) { }
    }

    public class ObjectGrabability : ExtEnum<ObjectGrabability>
    {
        public static readonly ObjectGrabability CantGrab = new ObjectGrabability("CantGrab", true);
        public static readonly ObjectGrabability OneHand = new ObjectGrabability("OneHand", true);
        public static readonly ObjectGrabability Drag = new ObjectGrabability("Drag", true);
        public ObjectGrabability(string value, bool register = false) : base(value, register) { }
    }

    public struct InputPackage
    {
        public int x, y;
        public bool jmp, pckp;
    }

    public SlugcatStats slugcatStats;
    public InputPackage[] input = new InputPackage[10];
    public AnimationIndex animation = AnimationIndex.None;
    public BodyModeIndex bodyMode = BodyModeIndex.Default;
    public int canJump, flipDirection = 1, sleepCounter, deaf, slowMovementStun;
    public float jumpBoost, aerobicLevel, sleepCurlUp;
    public bool standing = true, exhausted, glowing, DreamState;
    public AbstractPhysicalObject objectInStomach;
    public IntVector2? enteringShortCut;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) =>
        On.Player.ctor_Chain((self, ac, w) => self.Setup(w))(this, abstractCreature, world);

    private void Setup(World world)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 9f, 0.35f), new BodyChunk(this, 1, Vector2.zero, 8f, 0.35f) };
        grasps = new Grasp[2];
        slugcatStats = world.game.session.characterStats;
    }

    public override void Update(bool eu) => On.Player.Update_Chain((self, e) => self.GameUpdate(e))(this, eu);

    /// <summary>The game's own update: timers, physics, standing on the floor, facing and the jump.</summary>
    private void GameUpdate(bool eu)
    {
        if (slowMovementStun > 0) slowMovementStun--;
        if (deaf > 0) deaf--;
        if (sleepCounter > 0) sleepCounter--;
        else sleepCurlUp = Mathf.Max(0f, sleepCurlUp - 0.05f);
        if (jumpBoost > 0f)
        {
            foreach (BodyChunk chunk in bodyChunks) chunk.vel.y += jumpBoost * 0.2f;
            jumpBoost = Mathf.Max(0f, jumpBoost - 1.5f);
        }
        base.Update(eu);
        if (dead) bodyMode = BodyModeIndex.Dead;
        if (bodyChunks[1].contactPoint.y < 0) canJump = 5;
        else if (canJump > 0) canJump--;
        // The horizontal input only turns the player here, while the game's update also walks,
        // crawls, climbs and swims by it.
        if (input[0].x != 0) flipDirection = input[0].x;
        if (Consious && input[0].jmp && !input[1].jmp && canJump > 0) Jump();
    }

    public void Jump() => On.Player.Jump_Chain(self =>
    {
        self.canJump = 0;
        self.jumpBoost = 6f;
        foreach (BodyChunk chunk in self.bodyChunks) chunk.vel.y = 4f;
    })(this);

    /// <summary>
    /// This always sets a bonus of 1 whatever throwingSkill is, while the game sets it from the
    /// slugcat's throwing skill.
    /// </summary>
    public void ThrownSpear(Spear spear) => On.Player.ThrownSpear_Chain((self, s) => s.spearDamageBonus = 1f)(this, spear);

    public bool CanBeSwallowed(PhysicalObject testObj) => On.Player.CanBeSwallowed_Chain((self, o) => !(o is Weapon) && !(o is Creature))(this, testObj);

    public float DeathByBiteMultiplier() => On.Player.DeathByBiteMultiplier_Chain(self => 1f)(this);

    public ObjectGrabability Grabability(PhysicalObject obj) => On.Player.Grabability_Chain((self, o) => o is Creature ? ObjectGrabability.Drag : ObjectGrabability.OneHand)(this, obj);

    public bool IsObjectThrowable(PhysicalObject obj) => On.Player.IsObjectThrowable_Chain((self, o) => o is Weapon)(this, obj);

    public bool SlugcatGrab(PhysicalObject obj, int graspUsed)
    {
        if (grasps[graspUsed] != null || Grabability(obj) == ObjectGrabability.CantGrab) return false;
        Grab(obj, graspUsed);
        obj.PickedUp(this);
        return true;
    }

    public void ThrowObject(int grasp, bool eu)
    {
        if (grasps[grasp]?.grabbed is not Weapon weapon || !IsObjectThrowable(weapon)) return;
        ReleaseGrasp(grasp);
        if (weapon is Spear spear) ThrownSpear(spear);
        weapon.Thrown(this, mainBodyChunk.pos, null, new IntVector2(flipDirection, 0), 1f, eu);
    }

    public void SwallowObject(int grasp)
    {
        PhysicalObject obj = grasps[grasp]?.grabbed;
        if (obj == null || !CanBeSwallowed(obj)) return;
        ReleaseGrasp(grasp);
        objectInStomach = obj.abstractPhysicalObject;
        obj.Destroy();
        objectInStomach.realizedObject = null;
    }

    public void SuperHardSetPosition(Vector2 pos)
    {
        foreach (BodyChunk chunk in bodyChunks) chunk.HardSetPosition(pos);
    }

    public override void InitiateGraphicsModule() => graphicsModule ??= new PlayerGraphics(this);
}

public class GraphicsModule : IDrawable
{
    public PhysicalObject owner;
    public LightSource lightSource;

    public GraphicsModule(PhysicalObject owner) { this.owner = owner; }

    public virtual void Update() { }
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        newContatiner ??= rCam.ReturnFContainer("Midground");
        foreach (FSprite sprite in sLeaser.sprites) newContatiner.AddChild(sprite);
    }

    public void BringSpritesToFront()
    {
        foreach (RoomCamera.SpriteLeaser sLeaser in owner.room.game.cameras.SelectMany(c => c.spriteLeasers).Where(l => l.drawableObject == this))
            foreach (FSprite sprite in sLeaser.sprites) sprite.container?.AddChild(sprite);
    }
}

public class PlayerGraphics : GraphicsModule
{
    /// <summary>The element each of the first ten sprites starts with; sprite 2 is the tail mesh.</summary>
    public static readonly string[] SpriteElements = { "BodyA", "HipsA", "Futile_White", "HeadA0", "LegsA0", "PlayerArm0", "PlayerArm0", "OnTopOfTerrainHand", "OnTopOfTerrainHand", "FaceA0" };

    public PlayerGraphics(PhysicalObject ow) : base(ow) => On.PlayerGraphics.ctor_Chain((self, o) => { })(this, ow);

    public Player player => owner as Player;

    public override void Update() => On.PlayerGraphics.Update_Chain(self =>
    {
        if (self.player.room == null) return;
        // A light follows the body here whether or not player.glowing is set, while in the game
        // only a glowing slugcat carries one.
        if (self.lightSource == null || self.lightSource.room != self.player.room)
        {
            self.lightSource = new LightSource(self.player.mainBodyChunk.pos, 300f, 1f);
            self.player.room.AddObject(self.lightSource);
        }
        self.lightSource.pos = self.player.mainBodyChunk.pos;
    })(this);

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => On.PlayerGraphics.InitiateSprites_Chain((self, l, c) =>
    {
        // Only ten sprites are made, fewer than the game's player graphics, so code reaching for a
        // higher sprite index gets an index error here.
        l.sprites = SpriteElements.Select(name => new FSprite(name)).ToArray();
        l.sprites[2] = new TriangleMesh("Futile_White", new[] { new TriangleMesh.Triangle(0, 1, 2), new TriangleMesh.Triangle(1, 2, 3) }, false);
        self.AddToContainer(l, c, null);
    })(this, sLeaser, rCam);

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => On.PlayerGraphics.ApplyPalette_Chain((self, l, c, p) =>
    {
        // Every sprite is plain white here, while the game colours the player from the slugcat's
        // body and eye colours.
        foreach (FSprite sprite in l.sprites) sprite.color = Color.white;
    })(this, sLeaser, rCam, palette);

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => On.PlayerGraphics.DrawSprites_Chain((self, l, c, t, cp) =>
    {
        // All sprites sit on the main chunk's point, while the game places and rotates each body
        // part on its own.
        Vector2 pos = Vector2.Lerp(self.player.mainBodyChunk.lastPos, self.player.mainBodyChunk.pos, t) - cp;
        foreach (FSprite sprite in l.sprites)
        {
            sprite.x = pos.x;
            sprite.y = pos.y;
        }
        if (self.player.room != c.room || self.player.slatedForDeletetion) l.CleanSpritesAndRemove();
    })(this, sLeaser, rCam, timeStacker, camPos);
}

/// <summary>An item with one sprite in the Items container, unless it draws itself otherwise.</summary>
public class PlayerCarryableItem : PhysicalObject, IDrawable
{
    public PlayerCarryableItem(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        bodyChunks = new[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
        collisionLayer = 2;
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new[] { new FSprite("Futile_White") };
        AddToContainer(sLeaser, rCam, null);
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        sLeaser.sprites[0].x = firstChunk.pos.x - camPos.x;
        sLeaser.sprites[0].y = firstChunk.pos.y - camPos.y;
        if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        newContatiner ??= rCam.ReturnFContainer("Items");
        foreach (FSprite sprite in sLeaser.sprites) newContatiner.AddChild(sprite);
    }
}

public class Weapon : PlayerCarryableItem
{
    public Vector2 tailPos;
    public float rotation, rotationSpeed;
    public ChunkDynamicSoundLoop soundLoop;
    public Creature thrownBy;

    public Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) { }

    public override void Update(bool eu)
    {
        base.Update(eu);
        rotation += rotationSpeed;
    }

    public virtual void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        this.thrownBy = thrownBy;
        firstChunk.HardSetPosition(thrownPos);
        firstChunk.vel = new Vector2(throwDir.x, throwDir.y) * 40f * frc;
    }
}

public class Spear : Weapon
{
    public float spearDamageBonus = 1f;
    public Spear(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world) { }
}

public class DataPearl : PlayerCarryableItem
{
    public class AbstractDataPearl : AbstractPhysicalObject
    {
        public class DataPearlType : ExtEnum<DataPearlType>
        {
            public DataPearlType(string value, bool register = false) : base(value, register) { }
        }

        public DataPearlType dataPearlType;

        public AbstractDataPearl(World world, AbstractObjectType objType, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, DataPearlType dataPearlType)
            : base(world, objType, realizedObject, pos, ID)
        {
            this.dataPearlType = dataPearlType;
        }
    }

    public Color color = Color.gray;
    public float darkness = 0.5f;

    public DataPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject) { }

    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => sLeaser.sprites[0].color = color;
}

public static class ItemSymbol
{
    /// <summary>
    /// Only the spear has a symbol name here and every other type gives null, while the game names
    /// symbols for many item types.
    /// </summary>
    public static string SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => On.ItemSymbol.SpriteNameForItem_Chain((t, d) => t == AbstractPhysicalObject.AbstractObjectType.Spear ? "Symbol_Spear" : null)(itemType, intData);

    public static Color ColorForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => On.ItemSymbol.ColorForItem_Chain((t, d) => Color.gray)(itemType, intData);

    public static int SymbolDataFromItem(AbstractPhysicalObject item) => On.ItemSymbol.SymbolDataFromItem_Chain(i => 0)(item);
}

public static class MultiplayerUnlocks
{
    public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
    {
        public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
    }
}

public static class SandboxGameSession
{
    /// <summary>Makes the item that a sandbox unlock's icon places; the game's own items are not in this stand-in.</summary>
    public static AbstractPhysicalObject SpawnItem(World world, MultiplayerUnlocks.SandboxUnlockID unlock, int data, WorldCoordinate pos, EntityID id) =>
        On.SandboxGameSession.SpawnItem_Chain((w, u, d, p, i) => null)(world, unlock, data, pos, id);
}
