/*
 * Drives a custom oracle through one scripted meeting with the player. Each Update with a player
 * present first requests the idle action, then, on the first such update only, the init action.
 * NewAction maps each action to a sub-behaviour ID, then creates, caches and switches
 * RMCOracleDreamBehavior instances as needed. The MeetPorcupine sub-behaviour keeps its distance
 * until inActionCounter passes 200, then requests TestTalk0, whose NewAction starts the
 * conversation scripted in AddConversationEvents. Near the end of that script the player is slowed
 * and then stunned, and once the event list empties the conversation is dropped and any active
 * dream is ended.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Runtime.CompilerServices;
using static PorcupineCat.RMCOracleBehaviour;

#pragma warning disable CS0618

namespace PorcupineCat 
{
    public class RMCOracleBehaviour : CustomOracleTx.CustomOracleBehaviour
	{
        public override int GetWorkingPalette//When working it will use this palette
        {
            get
            {
                return 51;
            }
        }

        public override Vector2 GetToDir//Direction it looks(?)
        {
            get
            {
                return Vector2.up;
            }
        }

        /// <summary>
        /// Incremented once when the meeting starts; because Update only begins the meeting while
        /// this is 0, the init action fires once per behaviour instance.
        /// </summary>
        public int ConversationHad = 0;

        /// <summary>
        /// Cleared whenever no player is present; while false, Update requests the idle action
        /// every tick, and NewAction ignores the request if idle is already the action.
        /// </summary>
        public bool talking = false;

        /// <summary>
        /// Actions and IDs are static so NewAction and the sub-behaviour compare against the same
        /// shared instances.
        /// </summary>
        public static CustomAction MeetPorcupine_Init = new("MeetPorcupine_Init", true);

        public static CustomAction MeetPorcupine_Idle = new("MeetPorcupine_Idle", true);

        public static CustomAction MeetPorcupine_TestTalk0 = new("MeetPorcupine_TestTalk0", true);

        public static CustomAction MeetPorcupine_TestTalk1 = new("MeetPorcupine_TestTalk1", true);

        public static Conversation.ID Porcupine_TestTalk0 = new("Porcupine_TestTalk0", true);

        public static Conversation.ID Porcupine_TestTalk1 = new("Porcupine_TestTalk1", true);


        /// <summary>
        /// Sub-behaviour IDs that NewAction maps actions to; both are served by
        /// RMCOracleDreamBehavior instances.
        /// </summary>
        public static CustomSubBehaviour.CustomSubBehaviourID MeetPorcupine = new("MeetPorcupine", true);
        public static CustomSubBehaviour.CustomSubBehaviourID RMCIdle = new("RMCIdle", true);

        public RMCOracleBehaviour(Oracle oracle) : base(oracle)//Initiates Oracle Behaviour
        {
            // Current, previous and next path points all start at the oracle's first chunk, so
            // movement begins from where it stands.
            this.currentGetTo = base.oracle.firstChunk.pos;
			this.lastPos = base.oracle.firstChunk.pos;
			this.nextPos = base.oracle.firstChunk.pos;
			this.pathProgression = 1f;
			this.investigateAngle = UnityEngine.Random.value * 360f;
			// The starting NoSubBehavior is added to allSubBehaviors so NewAction's lookup can
			// find every sub-behaviour that has been current.
			this.currSubBehavior = new NoSubBehavior(this);
			this.allSubBehaviors.Add(this.currSubBehavior);
			this.working = 0f;
			this.getToWorking = 0f;
			this.movementBehavior = CustomMovementBehavior.Investigate;
			// Read from the story session's death-persistent save data, so this constructor needs
			// a story game.
			this.playerEnteredWithMark = base.oracle.room.game.GetStorySession.saveState.deathPersistentSaveData.theMark;
        }

        public override void Update(bool eu)//Update Call, starts conversation only once
		{
            base.Update(eu);

			// With no player the talking flag drops, so the idle action is requested again once a
			// player returns; ConversationHad is not reset, so the meeting does not restart.
			if (player == null)
			{
				talking = false;
				return;
			}

			// On the first update with a player both branches run: idle is requested first, then
			// init replaces it in the same tick.
			if (!talking)
			{
				NewAction(MeetPorcupine_Idle);
			}

			if (ConversationHad == 0)
			{
				talking = true;
				ConversationHad++;
				this.PlayerStayInRoomUpdate();
				NewAction(MeetPorcupine_Init);
			}
		}

		public override void SeePlayer()//Updates Player
		{
			base.SeePlayer();
		}

        //Action Thing
        public override void NewAction(CustomAction nextAction)
        {
            Debug.Log("new action: " + nextAction.ToString() + " (from " + action.ToString() + ")");
            // Returning on a repeated action keeps the per-tick idle request from resetting
            // inActionCounter or reactivating sub-behaviours.
            if (nextAction == this.action)
            {
                return;
            }
            CustomSubBehaviour.CustomSubBehaviourID customSubBehaviourID = null;


            // The three meeting actions share one sub-behaviour, so moving from init to TestTalk0
            // needs no switch.
            if (nextAction == MeetPorcupine_Init || nextAction == MeetPorcupine_TestTalk0 ||
                nextAction == MeetPorcupine_TestTalk1)
            {
                customSubBehaviourID = MeetPorcupine;
            }
            else if (nextAction == MeetPorcupine_Idle || this.timeSinceSeenPlayer > 0)
            {
                customSubBehaviourID = RMCIdle;
            }

            // The current sub-behaviour hears of the action before any switch; when init gives way
            // to TestTalk0 no switch happens, and this call is what starts the conversation.
            this.currSubBehavior.NewAction(this.action, nextAction);

            #region new Meadow-sb ended version (completly unmodified but arranged a little)


            // switch to new subbehavior if a change is requested and this behavior exists
            try
            {
                if (customSubBehaviourID != null && customSubBehaviourID != CustomSubBehaviour.CustomSubBehaviourID.General && customSubBehaviourID != this.currSubBehavior.ID)
                {
                    // Modified Behavior
                    CustomSubBehaviour customSubBehaviour = null;
                    // An existing instance with the wanted ID is reused so its state, such as its
                    // counter, persists across switches.
                    for (int i = 0; i < this.allSubBehaviors.Count; i++)
                    {
                        if (this.allSubBehaviors[i].ID == customSubBehaviourID)
                        {
                            customSubBehaviour = this.allSubBehaviors[i];
                            break;
                        }
                    }
                    if (customSubBehaviour == null)
                    {
                        if (customSubBehaviourID == MeetPorcupine)
                        {
                            customSubBehaviour = new RMCOracleDreamBehavior(this);
                        }
                        if (customSubBehaviourID == RMCIdle)
                        {
                            // The constructor binds MeetPorcupine, so the initializer overwrites
                            // ID to RMCIdle; without it the lookup above could never match
                            // RMCIdle.
                            customSubBehaviour = new RMCOracleDreamBehavior(this) { ID = RMCIdle };
                        }

                        this.allSubBehaviors.Add(customSubBehaviour);
                    }
                    // The new sub-behaviour is activated before the old one is deactivated, and
                    // currSubBehavior is reassigned only after the log line that names both.
                    customSubBehaviour.Activate(this.action, nextAction);
                    this.currSubBehavior.Deactivate();
                    Debug.Log("Switching subbehavior to: " + customSubBehaviour.ID.ToString() + " from: " + this.currSubBehavior.ID.ToString());
                    this.currSubBehavior = customSubBehaviour;
                }
            }
            catch (Exception e) { Debug.LogException(e); }

            // general
            this.inActionCounter = 0;
            // The counter was zeroed just above so tick counts such as the 200-tick init wait
            // start fresh for every accepted action.
            this.action = nextAction;
            #endregion
        }

        // Converation handling from moon
        public override void AddConversationEvents(CustomOracleConversation conv, Conversation.ID id)
        {
            // Both branches of the ternary give 1, so each duration is used as written, for
            // example 40 * 1 = 40.
            int factor = this.oracle.room.game.rainWorld.inGameTranslator.currentLanguage == InGameTranslator.LanguageID.Chinese ? 1 : 1;
            // TestTalk0 queues twelve events; the sub-behaviour starts its stun ramp once eight or
            // fewer remain in this list.
            if (id == Porcupine_TestTalk0)
            {
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("You are back, little messenger! "), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Thank you for delivering the messages for me!<LINE>I couldn't be more relieved to see you coming back safely."), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("This was really a tough mission, but you still managed to complete it excellently.<LINE>I've been anxious about you ever since my overseer lost contact with you. . .<LINE>It can't better to see you standing here again."), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Ah! Speaking of the message, I've promised you to read<LINE>the encrypted pearl you brought back last cycle."), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Since I don't have any urgent works now, let me..."), 20 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate(". . . "), 60 * factor));
                // A 100-frame pause that waits for stillness, tied to the conversation's
                // convBehav.
                conv.events.Add(new CustomOracleConversation.PauseAndWaitForStillEvent(conv, conv.convBehav, 100));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Little messenger, are you all right?"), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Wake up, little messenger! Can you hear me? "), 40 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Wake up, messenger!... Please answer! ..."), 60 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate(". . ."), 60 * factor));
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("I can't believe...this would arise so early."), 60 * factor));
            }
            else if (id == Porcupine_TestTalk1)
            {
                // TestTalk1 has a single line, started when the TestTalk1 action reaches the
                // sub-behaviour's NewAction.
                conv.events.Add(new Conversation.TextEvent(conv, 0, this.Translate("Talk1 successfully initted!"), 80 * factor));
            }
        }
    }

    /// <summary>
    /// Runs both the meeting and the idle sub-behaviour: Update picks a movement mode from the
    /// current action, advances the meeting from init to TestTalk0 after 200 ticks, and ends the
    /// conversation and any active dream when its events run out, while NewAction starts the
    /// matching conversation on the owner.
    /// </summary>
    public class RMCOracleDreamBehavior : CustomOracleTx.CustomOracleBehaviour.CustomConversationBehaviour
    {
        /// <summary>
        /// Ticks counted while the conversation has eight or fewer events left; it drives the
        /// slow-then-stun ramp and is only set to 0 in the constructor.
        /// </summary>
        public int counter;
        /// <summary>
        /// Bound to the MeetPorcupine ID (NewAction gives the idle one RMCIdle), with TestTalk0 as its
        /// conversation.
        /// </summary>
        public RMCOracleDreamBehavior(RMCOracleBehaviour owner) : base(owner, MeetPorcupine, Porcupine_TestTalk0)
        {
            this.counter = 0;
        }
        public override void Update()
        {
            base.Update();
            if (player == null) return;
            if (this.player != null)
            {
                // the default idle action (as opposed to TalkIdle1/2/3 etc.) is also followed by this subbehavior, just some minor changes are in place
                if (this.action == MeetPorcupine_Idle)
                {
                    // Stats in RM_CORE chamber that it player meets PC
                    base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.Investigate;
                }

                if (this.action == MeetPorcupine_Init)
                {
                    // at the start of this behavior Porcupine keeps his distance for 200 ticks, during which his behavior does nothing special.

                    // Movement behavior: Keeping Distance
                    base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.KeepDistance;
                    // While inActionCounter is at most 200 the sub-behaviour only keeps its
                    // distance; after that it requests TestTalk0. The return skips the TestTalk0
                    // checks below for this tick.
                    if (this.inActionCounter >= 0)
                    {
                        // Movement behavior: Keeping Distance
                        base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.KeepDistance;
                        if (this.inActionCounter > 200)
                        {
                            this.owner.NewAction(MeetPorcupine_TestTalk0);
                        }
                        return;
                    }
                }

                if (this.action == MeetPorcupine_TestTalk0)
                {
                    // Before the conversation exists the oracle holds still.
                    if (this.owner.conversation == null)
                    {
                        // Movement behavior: Stop
                        base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.Idle;
                    }

                    if (this.owner.conversation != null)
                    {
                        // Talking movement while events remain; an empty list marks the
                        // conversation for deletion, which is handled below in the same tick.
                        if (this.owner.conversation.events.Count > 0)
                        {
                            // Movement behavior: Talk
                            base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.Talk;
                        }
                        else
                        {
                            this.owner.conversation.slatedForDeletion = true;
                            // Movement behavior: Investigate
                            base.movementBehavior = CustomOracleTx.CustomOracleBehaviour.CustomMovementBehavior.Investigate;
                        }


                        // Ramp: slowMovementStun rises to counter * 0.25 without lowering a larger
                        // value, e.g. counter 40 gives 10 and counter 100 gives 25; from counter
                        // 101 on the player is stunned for 999.
                        if (this.owner.conversation.events.Count <= 8)
                        {
                            this.counter++;
                            if (this.counter <= 100)
                                this.player.slowMovementStun = Math.Max(this.owner.player.slowMovementStun, (int)(this.counter * 0.25f));
                            else player.Stun(999);
                        }

                        // Clearing owner.conversation means later ticks see no conversation and
                        // fall back to idle movement; the dream, if one is active, is ended with
                        // the room's game.
                        if (this.owner.conversation.slatedForDeletion)
                        {
                            Debug.Log("Ending dream...");
                            this.owner.conversation = null;
                            if (CustomDreamTx.CustomDreamRx.currentActivateNormalDream != null)
                            {
                                CustomDreamTx.CustomDreamRx.currentActivateNormalDream.EndDream(this.owner.oracle.room.game);
                            }
                        }
                    }

                }
            }
        }


        public override void NewAction(CustomOracleTx.CustomOracleBehaviour.CustomAction oldAction, CustomOracleTx.CustomOracleBehaviour.CustomAction newAction)
        {
            base.NewAction(oldAction, newAction);
            // Starts the conversation for the talk actions with this sub-behaviour as its owner;
            // General_Idle sets the owner's getToWorking to 1 instead.
            if (newAction == MeetPorcupine_TestTalk0)
            {
                this.owner.InitateConversation(Porcupine_TestTalk0, this);
            }
            else if (newAction == MeetPorcupine_TestTalk1)
            {
                this.owner.InitateConversation(Porcupine_TestTalk1, this);
            }
            else if (newAction == CustomOracleTx.CustomOracleBehaviour.CustomAction.General_Idle)
            {
                this.owner.getToWorking = 1f;
            }
        }
        /// <summary>
        /// Dialogue event holding a conversation behaviour and a pause length in frames; the base
        /// is given 0 as its initial wait.
        /// </summary>
        public class PauseAndWaitForStillEvent : Conversation.DialogueEvent
        {
            public CustomOracleTx.CustomOracleBehaviour.CustomConversationBehaviour convBehav;

            public int pauseFrames;

            public PauseAndWaitForStillEvent(Conversation owner, CustomOracleTx.CustomOracleBehaviour.CustomConversationBehaviour _convBehav, int pauseFrames) : base(owner, 0)
            {
                this.convBehav = _convBehav;
                // A null behaviour falls back to the owning CustomOracleConversation's convBehav
                // when the owner is of that type; otherwise it stays null.
                if (this.convBehav == null && owner is CustomOracleTx.CustomOracleBehaviour.CustomOracleConversation)
                {
                    this.convBehav = ((owner as CustomOracleTx.CustomOracleBehaviour.CustomOracleConversation).convBehav);
                }
                this.pauseFrames = pauseFrames;
            }
        }
    }
}
