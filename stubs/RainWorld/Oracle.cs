// Plain stand-in for the game's oracles: the oracle body with its arm, the SS oracle's behaviour
// with its sub-behaviours and actions, and conversations whose events show in the HUD dialog box
// one after another.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class Oracle : PhysicalObject
{
    public class OracleID : ExtEnum<OracleID>
    {
        public static readonly OracleID SS = new OracleID("SS", true);
        public static readonly OracleID SL = new OracleID("SL", true);
        public OracleID(string value, bool register = false) : base(value, register) { }
    }

    public class OracleArm
    {
        public class Joint
        {
            public Vector2 pos, lastPos, vel;
        }

        public Oracle oracle;
        public Joint[] joints;
        public bool isActive = true;

        public OracleArm(Oracle oracle)
        {
            this.oracle = oracle;
            joints = Enumerable.Range(0, 4).Select(i => new Joint { pos = oracle.firstChunk.pos + new Vector2(0f, -20f * i) }).ToArray();
        }

        public void Update()
        {
            foreach (Joint joint in joints)
            {
                joint.lastPos = joint.pos;
                joint.pos += joint.vel;
                joint.vel *= 0.9f;
            }
        }
    }

    public OracleID ID;
    public OracleBehavior oracleBehavior;
    public OracleArm arm;
    public float health = 1f;
    public List<PhysicalObject> marbles = new List<PhysicalObject>();

    /// <summary>The game's oracles are known by their chamber; any other room gets a bare oracle.</summary>
    public Oracle(AbstractPhysicalObject abstractPhysicalObject, Room room) : base(abstractPhysicalObject)
    {
        this.room = room;
        Vector2 pos = room.MiddleOfTile(abstractPhysicalObject.pos.Tile);
        bodyChunks = new[] { new BodyChunk(this, 0, pos, 6f, 0.5f), new BodyChunk(this, 1, pos + new Vector2(0f, -10f), 6f, 0.5f) };
        ID = room.abstractRoom.name == "SS_AI" ? OracleID.SS : room.abstractRoom.name == "SL_AI" ? OracleID.SL : null;
        // Only the SS oracle gets a behaviour, marbles and an arm here, so an SL oracle keeps a
        // null oracleBehavior and arm. In the game, an SL oracle also gets a behaviour of its own.
        if (ID == OracleID.SS)
        {
            oracleBehavior = new SSOracleBehavior(this);
            SetUpMarbles();
            arm = new OracleArm(this);
        }
    }

    public bool Consious => health > 0f;
    public void SetLocalGravity(float g) => gravity = g;

    public void WeightedPush(int a, int b, Vector2 dir, float frc)
    {
        float mass = bodyChunks[a].mass + bodyChunks[b].mass;
        bodyChunks[a].vel += dir * frc * bodyChunks[b].mass / mass;
        bodyChunks[b].vel -= dir * frc * bodyChunks[a].mass / mass;
    }

    /// <summary>The game's own marbles belong to oracles this stand-in does not hold.</summary>
    public void SetUpMarbles() => On.Oracle.SetUpMarbles_Chain(self => { })(this);

    public override void InitiateGraphicsModule() => graphicsModule ??= new OracleGraphics(this);

    public override void Update(bool eu)
    {
        base.Update(eu);
        oracleBehavior?.Update(eu);
        arm?.Update();
    }
}

public class OracleGraphics : GraphicsModule
{
    public OracleGraphics(PhysicalObject ow) : base(ow) { }
    public Oracle oracle => owner as Oracle;

    /// <summary>
    /// This stub draws one plain white sprite per body chunk. The game's oracle graphics build a
    /// full body with arms, halo and gown.
    /// </summary>
    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new[] { new FSprite("Futile_White"), new FSprite("Futile_White") };
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        for (int i = 0; i < sLeaser.sprites.Length; i++)
        {
            sLeaser.sprites[i].x = oracle.bodyChunks[i].pos.x - camPos.x;
            sLeaser.sprites[i].y = oracle.bodyChunks[i].pos.y - camPos.y;
        }
        if (oracle.slatedForDeletetion || oracle.room != rCam.room) sLeaser.CleanSpritesAndRemove();
    }
}

public class OracleBehavior
{
    public Oracle oracle;
    public Player player;
    public int timeSinceSeenPlayer = -1;
    public OracleBehavior(Oracle oracle) { this.oracle = oracle; }
    public virtual void Update(bool eu) { }

    /// <summary>Takes the first player while they are in the oracle's room; true on the first sight.</summary>
    protected bool FindPlayer()
    {
        var first = oracle.room.game.Players[0].realizedCreature as Player;
        player = first != null && first.room == oracle.room ? first : null;
        bool firstSight = player != null && timeSinceSeenPlayer < 0;
        if (player != null) timeSinceSeenPlayer = 0;
        else if (timeSinceSeenPlayer >= 0) timeSinceSeenPlayer++;
        return firstSight;
    }
}

public class SSOracleBehavior : OracleBehavior
{
    public class Action : ExtEnum<Action>
    {
        public static readonly Action General_Idle = new Action("General_Idle", true);
        public static readonly Action ThrowOut_ThrowOut = new Action("ThrowOut_ThrowOut", true);
        public static readonly Action ThrowOut_SecondThrowOut = new Action("ThrowOut_SecondThrowOut", true);
        public static readonly Action ThrowOut_KillOnSight = new Action("ThrowOut_KillOnSight", true);
        public Action(string value, bool register = false) : base(value, register) { }
    }

    public class MovementBehavior : ExtEnum<MovementBehavior>
    {
        public static readonly MovementBehavior Idle = new MovementBehavior("Idle", true);
        public static readonly MovementBehavior KeepDistance = new MovementBehavior("KeepDistance", true);
        public static readonly MovementBehavior Talk = new MovementBehavior("Talk", true);
        public MovementBehavior(string value, bool register = false) : base(value, register) { }
    }

    public class SubBehavior
    {
        public class SubBehavID : ExtEnum<SubBehavID>
        {
            public static readonly SubBehavID General = new SubBehavID("General", true);
            public static readonly SubBehavID ThrowOut = new SubBehavID("ThrowOut", true);
            public SubBehavID(string value, bool register = false) : base(value, register) { }
        }

        public SSOracleBehavior owner;
        public SubBehavID ID;
        public SubBehavior(SSOracleBehavior owner, SubBehavID ID) { this.owner = owner; this.ID = ID; }
        public Oracle oracle => owner.oracle;
        public Player player => owner.player;
        public int inActionCounter => owner.inActionCounter;
        public Action action => owner.action;
        public virtual void Update() { }
        public virtual void NewAction(Action oldAction, Action newAction) { }
        public virtual void Deactivate() { }
    }

    public class ConversationBehavior : SubBehavior
    {
        public Conversation.ID convoID;
        public ConversationBehavior(SSOracleBehavior owner, SubBehavID ID, Conversation.ID convoID) : base(owner, ID) { this.convoID = convoID; }
    }

    /// <summary>Sends the player off: they are pushed up toward the chamber's exit.</summary>
    public class ThrowOutBehavior : SubBehavior
    {
        public ThrowOutBehavior(SSOracleBehavior owner) : base(owner, SubBehavID.ThrowOut) { }

        public override void Update()
        {
            if (player != null) player.mainBodyChunk.vel.y += 0.5f;
        }
    }

    public class PebblesConversation : Conversation
    {
        public SSOracleBehavior owner;
        public ConversationBehavior convBehav;

        public PebblesConversation(SSOracleBehavior owner, ConversationBehavior convBehav, ID id, HUD.DialogBox dialogBox) : base(id, dialogBox)
        {
            this.owner = owner;
            this.convBehav = convBehav;
            AddEvents();
        }

        /// <summary>The game's own lines for its own conversations are not in this stand-in.</summary>
        public void AddEvents() => On.SSOracleBehavior.PebblesConversation.AddEvents_Chain(self => { })(this);
    }

    public Action action = Action.General_Idle;
    public SubBehavior currSubBehavior;
    public List<SubBehavior> allSubBehaviors = new List<SubBehavior>();
    public MovementBehavior movementBehavior = MovementBehavior.Idle;
    public PebblesConversation conversation;
    public int inActionCounter;
    public float working, getToWorking = 1f;

    public SSOracleBehavior(Oracle oracle) : base(oracle)
    {
        currSubBehavior = new SubBehavior(this, SubBehavior.SubBehavID.General);
        allSubBehaviors.Add(currSubBehavior);
    }

    /// <summary>Sees the first player when they are in the chamber, counts, runs the sub-behaviour and the talk.</summary>
    public override void Update(bool eu)
    {
        if (FindPlayer()) SeePlayer();
        inActionCounter++;
        working = Mathf.Lerp(working, getToWorking, 0.05f);
        currSubBehavior.Update();
        if (conversation != null && !conversation.slatedForDeletion) conversation.Update();
    }

    /// <summary>
    /// On first sight this stub always moves to ThrowOut_ThrowOut. The game's own SeePlayer picks
    /// the next action from the save state and earlier encounters.
    /// </summary>
    public void SeePlayer() => On.SSOracleBehavior.SeePlayer_Chain(self => self.NewAction(Action.ThrowOut_ThrowOut))(this);

    public void NewAction(Action nextAction) => On.SSOracleBehavior.NewAction_Chain((self, next) =>
    {
        if (next == self.action) return;
        self.currSubBehavior.NewAction(self.action, next);
        if (next == Action.ThrowOut_ThrowOut || next == Action.ThrowOut_SecondThrowOut || next == Action.ThrowOut_KillOnSight)
        {
            self.currSubBehavior.Deactivate();
            self.currSubBehavior = new ThrowOutBehavior(self);
            self.allSubBehaviors.Add(self.currSubBehavior);
        }
        self.inActionCounter = 0;
        self.action = next;
    })(this, nextAction);

    public void InitateConversation(Conversation.ID convoId, ConversationBehavior convBehav) =>
        conversation = new PebblesConversation(this, convBehav, convoId, oracle.room.game.cameras[0].hud.InitDialogBox());

    public void LockShortcuts() => oracle.room.lockedShortcuts = true;
    public void UnlockShortcuts() => oracle.room.lockedShortcuts = false;
    public void SlugcatEnterRoomReaction() => getToWorking = 0f;
    /// <summary>
    /// The body is empty in this stub, so no music changes. The game's method stops the chamber's
    /// music.
    /// </summary>
    public void TurnOffSSMusic(bool abruptEnd) { }
}

public class Conversation
{
    public class ID : ExtEnum<ID>
    {
        public static readonly ID None = new ID("None", true);
        public ID(string value, bool register = false) : base(value, register) { }
    }

    public class DialogueEvent
    {
        public Conversation owner;
        public int initialWait, age;
        public bool isActivated;
        public DialogueEvent(Conversation owner, int initialWait) { this.owner = owner; this.initialWait = initialWait; }
        public virtual void Activate() => isActivated = true;
        public virtual void Update() => age++;
        public virtual bool IsOver => isActivated;
    }

    public class TextEvent : DialogueEvent
    {
        public string text;
        public int textLinger;

        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) : base(owner, initialWait)
        {
            this.text = text;
            this.textLinger = textLinger;
        }

        public override void Activate()
        {
            base.Activate();
            owner.dialogBox.NewMessage(text, textLinger);
        }

        public override bool IsOver => isActivated && !owner.dialogBox.ShowingAMessage;
    }

    /// <summary>Only its initial wait; nothing shows.</summary>
    public class WaitEvent : DialogueEvent
    {
        public WaitEvent(Conversation owner, int initialWait) : base(owner, initialWait) { }
    }

    public ID id;
    public List<DialogueEvent> events = new List<DialogueEvent>();
    public HUD.DialogBox dialogBox;
    public bool slatedForDeletion;

    public Conversation(ID id, HUD.DialogBox dialogBox) { this.id = id; this.dialogBox = dialogBox; }

    /// <summary>The first event waits, activates, runs until over and is dropped; no events left ends the talk.</summary>
    public void Update()
    {
        if (events.Count == 0)
        {
            Destroy();
            return;
        }
        DialogueEvent current = events[0];
        if (!current.isActivated)
        {
            if (current.initialWait > 0) current.initialWait--;
            else current.Activate();
        }
        else current.Update();
        if (current.isActivated && current.IsOver) events.RemoveAt(0);
    }

    public void Destroy() => slatedForDeletion = true;
    public string Translate(string s) => Custom.rainWorld.inGameTranslator.Translate(s);
}
