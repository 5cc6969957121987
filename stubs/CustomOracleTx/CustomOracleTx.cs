// Small working replacement for the CustomOracleTx library, written from the mod's calls: a
// treated oracle appears when its room loads (its ID, gravity, graphics, then its behaviour and
// surroundings); its marbles are its pearl registry's pearls, which keep their colour index; its
// behaviour finds the player, counts its action, moves, and runs the sub-behaviour and the talk.
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

namespace CustomOracleTx
{
    public abstract class CustomOracleTx
    {
        public abstract string LoadRoom { get; }
        public abstract Oracle.OracleID OracleID { get; }
        public abstract Oracle.OracleID InheritOracleID { get; }
        public float gravity = 0.9f;
        public CustomOraclePearlTx pearlRegistry;

        public virtual OracleGraphics InitCustomOracleGraphic(PhysicalObject ow) => new OracleGraphics(ow);
        public virtual void LoadBehaviourAndSurroundings(ref Oracle oracle, Room room) { }
    }

    public static class CustomOracleRx
    {
        private static readonly List<CustomOracleTx> treatments = new List<CustomOracleTx>();

        public static void ApplyTreatment(CustomOracleTx tx)
        {
            if (treatments.Count == 0)
            {
                On.Room.Loaded += Room_Loaded;
                On.Oracle.SetUpMarbles += Oracle_SetUpMarbles;
            }
            treatments.Add(tx);
        }

        private static void Room_Loaded(On.Room.orig_Loaded orig, Room self)
        {
            orig(self);
            foreach (CustomOracleTx tx in treatments.Where(t => t.LoadRoom == self.abstractRoom.name))
            {
                var abstractOracle = new AbstractPhysicalObject(self.world, AbstractPhysicalObject.AbstractObjectType.Oracle, null, new WorldCoordinate(self.abstractRoom.index, self.Width / 2, self.Height / 2, -1), self.game.GetNewID());
                var oracle = new Oracle(abstractOracle, self) { ID = tx.OracleID, gravity = tx.gravity };
                oracle.graphicsModule = tx.InitCustomOracleGraphic(oracle);
                tx.LoadBehaviourAndSurroundings(ref oracle, self);
                self.AddObject(oracle);
            }
        }

        private static void Oracle_SetUpMarbles(On.Oracle.orig_SetUpMarbles orig, Oracle self)
        {
            CustomOraclePearlTx registry = treatments.FirstOrDefault(t => t.OracleID == self.ID)?.pearlRegistry;
            if (registry == null)
            {
                orig(self);
                return;
            }
            for (int i = 0; i < 8; i++)
            {
                IntVector2 tile = self.room.GetTilePosition(self.firstChunk.pos + Custom.DegToVec(i * 45f) * 60f);
                var pearl = new CustomOrbitableOraclePearl.AbstractCustomOraclePearl(self.room.world, registry.pearlObjectType, null, new WorldCoordinate(self.room.abstractRoom.index, tile.x, tile.y, -1), self.room.game.GetNewID(), registry.dataPearlType, i % 4);
                self.room.abstractRoom.AddEntity(pearl);
                pearl.RealizeInRoom();
                if (pearl.realizedObject is CustomOrbitableOraclePearl realized)
                {
                    realized.oracle = self;
                    self.marbles.Add(realized);
                }
            }
        }
    }

    public abstract class CustomOraclePearlTx
    {
        public AbstractPhysicalObject.AbstractObjectType pearlObjectType;
        public DataPearl.AbstractDataPearl.DataPearlType dataPearlType;
        public Conversation.ID pearlConvID;

        public CustomOraclePearlTx(AbstractPhysicalObject.AbstractObjectType pearlObjectType, DataPearl.AbstractDataPearl.DataPearlType dataPearlType, Conversation.ID pearlConvID)
        {
            this.pearlObjectType = pearlObjectType;
            this.dataPearlType = dataPearlType;
            this.pearlConvID = pearlConvID;
        }

        public abstract CustomOrbitableOraclePearl RealizeDataPearl(AbstractPhysicalObject abstractPhysicalObject, World world);
    }

    public static class CustomOraclePearlRx
    {
        private static readonly List<CustomOraclePearlTx> treatments = new List<CustomOraclePearlTx>();

        public static void ApplyTreatment(CustomOraclePearlTx tx)
        {
            if (treatments.Count == 0)
            {
                On.AbstractPhysicalObject.Realize += (orig, self) =>
                {
                    orig(self);
                    CustomOraclePearlTx registry = treatments.FirstOrDefault(t => t.pearlObjectType == self.type);
                    if (self.realizedObject == null && registry != null) self.realizedObject = registry.RealizeDataPearl(self, self.world);
                };
            }
            treatments.Add(tx);
        }
    }

    /// <summary>A pearl that circles its oracle, coloured by DataPearlApplyPalette.</summary>
    public class CustomOrbitableOraclePearl : DataPearl
    {
        public class AbstractCustomOraclePearl : AbstractDataPearl
        {
            public int color;

            public AbstractCustomOraclePearl(World world, AbstractObjectType objType, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, DataPearlType dataPearlType, int color)
                : base(world, objType, realizedObject, pos, ID, dataPearlType)
            {
                this.color = color;
            }
        }

        public Oracle oracle;
        public float orbitAngle;

        public CustomOrbitableOraclePearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
        {
            gravity = 0f;
            orbitAngle = abstractPhysicalObject.ID.number * 45f;
        }

        public override void Update(bool eu)
        {
            if (oracle != null)
            {
                orbitAngle += 1f;
                firstChunk.vel = (oracle.firstChunk.pos + Custom.DegToVec(orbitAngle) * 60f - firstChunk.pos) * 0.1f;
            }
            base.Update(eu);
        }

        public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            DataPearlApplyPalette(sLeaser, rCam, palette);
            base.ApplyPalette(sLeaser, rCam, palette);
        }

        public virtual void DataPearlApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
    }

    public class CustomOracleBehaviour : OracleBehavior
    {
        public class CustomAction : ExtEnum<CustomAction>
        {
            public static readonly CustomAction General_Idle = new CustomAction("General_Idle", true);
            public CustomAction(string value, bool register = false) : base(value, register) { }
        }

        public class CustomMovementBehavior : ExtEnum<CustomMovementBehavior>
        {
            public static readonly CustomMovementBehavior Idle = new CustomMovementBehavior("Idle", true);
            public static readonly CustomMovementBehavior Investigate = new CustomMovementBehavior("Investigate", true);
            public static readonly CustomMovementBehavior KeepDistance = new CustomMovementBehavior("KeepDistance", true);
            public static readonly CustomMovementBehavior Talk = new CustomMovementBehavior("Talk", true);
            public CustomMovementBehavior(string value, bool register = false) : base(value, register) { }
        }

        public class CustomSubBehaviour
        {
            public class CustomSubBehaviourID : ExtEnum<CustomSubBehaviourID>
            {
                public static readonly CustomSubBehaviourID General = new CustomSubBehaviourID("General", true);
                public CustomSubBehaviourID(string value, bool register = false) : base(value, register) { }
            }

            public CustomOracleBehaviour owner;
            public CustomSubBehaviourID ID;

            public CustomSubBehaviour(CustomOracleBehaviour owner, CustomSubBehaviourID ID) { this.owner = owner; this.ID = ID; }

            public Oracle oracle => owner.oracle;
            public Player player => owner.player;
            public int inActionCounter => owner.inActionCounter;
            public CustomAction action => owner.action;
            public CustomMovementBehavior movementBehavior { get => owner.movementBehavior; set => owner.movementBehavior = value; }

            public virtual void Update() { }
            public virtual void NewAction(CustomAction oldAction, CustomAction newAction) { }
            public virtual void Activate(CustomAction oldAction, CustomAction newAction) { }
            public virtual void Deactivate() { }
        }

        public class NoSubBehavior : CustomSubBehaviour
        {
            public NoSubBehavior(CustomOracleBehaviour owner) : base(owner, CustomSubBehaviourID.General) { }
        }

        public class CustomConversationBehaviour : CustomSubBehaviour
        {
            public Conversation.ID convoID;
            public CustomConversationBehaviour(CustomOracleBehaviour owner, CustomSubBehaviourID ID, Conversation.ID convoID) : base(owner, ID) { this.convoID = convoID; }
        }

        public class CustomOracleConversation : Conversation
        {
            /// <summary>Waits its frames, and then until the oracle has stopped moving.</summary>
            public class PauseAndWaitForStillEvent : DialogueEvent
            {
                public CustomConversationBehaviour convBehav;
                public int pauseFrames;

                public PauseAndWaitForStillEvent(Conversation owner, CustomConversationBehaviour convBehav, int pauseFrames) : base(owner, 0)
                {
                    this.convBehav = convBehav;
                    this.pauseFrames = pauseFrames;
                }

                public override bool IsOver => isActivated && age >= pauseFrames && convBehav.oracle.firstChunk.vel.magnitude < 1f;
            }

            public CustomOracleBehaviour owner;
            public CustomConversationBehaviour convBehav;

            public CustomOracleConversation(CustomOracleBehaviour owner, CustomConversationBehaviour convBehav, ID id, HUD.DialogBox dialogBox) : base(id, dialogBox)
            {
                this.owner = owner;
                this.convBehav = convBehav;
                owner.AddConversationEvents(this, id);
            }
        }

        public CustomAction action = CustomAction.General_Idle;
        public CustomSubBehaviour currSubBehavior;
        public List<CustomSubBehaviour> allSubBehaviors = new List<CustomSubBehaviour>();
        public CustomMovementBehavior movementBehavior = CustomMovementBehavior.Idle;
        public CustomOracleConversation conversation;
        public int inActionCounter;
        public float working, getToWorking, pathProgression, investigateAngle, invstAngSpeed;
        public Vector2 currentGetTo, lastPos, nextPos, lookPoint;
        public bool playerEnteredWithMark;

        public CustomOracleBehaviour(Oracle oracle) : base(oracle)
        {
            currSubBehavior = new NoSubBehavior(this);
            allSubBehaviors.Add(currSubBehavior);
            currentGetTo = oracle.firstChunk.pos;
        }

        public virtual int GetWorkingPalette => 25;
        public virtual Vector2 GetToDir => Vector2.up;
        public virtual Vector2 OracleGetToPos => currentGetTo;
        public virtual bool EyesClosed => false;

        public override void Update(bool eu)
        {
            if (FindPlayer()) SeePlayer();
            if (player != null) lookPoint = player.DangerPos;
            inActionCounter++;
            working = Mathf.Lerp(working, getToWorking, 0.05f);
            Move();
            currSubBehavior.Update();
            if (conversation != null && !conversation.slatedForDeletion) conversation.Update();
        }

        public virtual void SeePlayer() { }

        public virtual void NewAction(CustomAction nextAction)
        {
            if (nextAction == action) return;
            currSubBehavior.NewAction(action, nextAction);
            inActionCounter = 0;
            action = nextAction;
        }

        /// <summary>Keeps the player from leaving through a shortcut while the oracle has them.</summary>
        public void PlayerStayInRoomUpdate()
        {
            if (player != null) player.enteringShortCut = null;
        }

        public virtual void Move()
        {
            if (!Custom.DistLess(oracle.firstChunk.pos, OracleGetToPos, 10f))
                oracle.firstChunk.vel += Custom.DirVec(oracle.firstChunk.pos, OracleGetToPos) * 0.2f;
        }

        public virtual void AddConversationEvents(CustomOracleConversation conv, Conversation.ID id) { }

        public void InitateConversation(Conversation.ID convoId, CustomConversationBehaviour convBehav) =>
            conversation = new CustomOracleConversation(this, convBehav, convoId, oracle.room.game.cameras[0].hud.InitDialogBox());
    }
}
