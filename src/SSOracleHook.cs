/*
 * Replaces the SSOracleBehavior flow for the PorcupineDreamRegistry.PorcupineStats save slot once
 * Hook has attached three On hooks. SeePlayer picks an action from SSaiConversationsHad, and
 * NewAction switches sub-behaviours itself instead of calling the original. AddEvents supplies the
 * Pebbles_Porcupine conversation. SSOracleMeetPorcupine runs the meeting: it locks shortcuts,
 * starts the conversation, can mark a held or swallowed pacemaker with a MyRing, and afterwards
 * counts the talk and starts the throw-out. Other slots and conversation ids go to the original
 * methods.
 */
using Vector2 = UnityEngine.Vector2;
using Color = UnityEngine.Color;
using RWCustom;
using On;

namespace PorcupineCat;

public class SSOracleHook
{
    public SSOracleHook()
    {
    }

    public void Hook()
    {
        // Each handler calls orig whenever its own check fails, so behaviour outside this campaign
        // keeps its original path.
        On.SSOracleBehavior.SeePlayer += SSOracleBehavior_SeePlayer;
        On.SSOracleBehavior.NewAction += SSOracleBehavior_NewAction;
        On.SSOracleBehavior.PebblesConversation.AddEvents += PebblesConversation_AddEvents;
    }

    private void PebblesConversation_AddEvents(On.SSOracleBehavior.PebblesConversation.orig_AddEvents orig, SSOracleBehavior.PebblesConversation self)
    {
        // For this id orig is never called; events are added only while SSaiConversationsHad is 0,
        // so on any later count this conversation gets no events.
        if(self.id == PorcupineEnum.Pebbles_Porcupine)
        {
            if (self.owner.oracle.room != null && self.owner.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
            {
                // There are fourteen events in all, twelve text and two waits.
                // SSOracleMeetPorcupine.Update compares the list's count with twelve before
                // calling CheckPacemaker, so adding or removing events here moves that check.
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate(". . .It's you again."), 80));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("What's the reason you come here this time?"), 40));
                self.events.Add(new Conversation.WaitEvent(self, 700));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate(". . .I see."), 40));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("It appears that you get lost here again. But before I give you the guidance once more..."), 40));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I need to warn you that you don't have much time left. Your body<LINE>is at the edge of its limit after the long deterioration."), 200));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Your creator recorded a sincere request in your device,<LINE>hoping us to offer you some instructions if possible."), 100));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Although I symphathize with you for your situation,<LINE>reversing your condition is far beyond my capabilities."), 100));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Even though you still have the life-sustaining device maintenancing your bodily motility,<LINE>your will soon reach the point where even taking a few steps would be extravagant for you."), 400));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("The only solution for you is to pick up the pace."), 60));
                self.events.Add(new Conversation.WaitEvent(self, 60));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("To reach your destination, there's a long-forgotten detour<LINE>near the bridge connecting Shaded Citadel and Waterfront Facility.<LINE>Passing this path and you will reach at the cross-sea bridge, which directly leads to the receiver's territory."), 500));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("This would be a fairly long journey for you.<LINE>You'd better hurry up before it's too late."), 60));
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I must resume my work.<LINE>Best luck of you, little creature."), 40));
            }
        }
        else
        {
            orig(self);
        }
    }

    private void SSOracleBehavior_NewAction(On.SSOracleBehavior.orig_NewAction orig, SSOracleBehavior self, SSOracleBehavior.Action nextAction)
    {
        // For this slot the original NewAction never runs. A request for the current action is
        // ignored; otherwise the sub-behaviour is chosen here and inActionCounter restarts at 0. A
        // null oracle room falls back to orig.
        if(self.oracle.room != null && self.oracle.room.game.GetStorySession.saveStateNumber == PorcupineDreamRegistry.PorcupineStats)
        {
            if(nextAction == self.action)
            {
                return;
            }
            // General means keep the current sub-behaviour; only the two MeetPorcupine actions and
            // the three throw-out actions ask for a different one.
            SSOracleBehavior.SubBehavior.SubBehavID subBehavID = SSOracleBehavior.SubBehavior.SubBehavID.General;
            if (nextAction == PorcupineEnum.MeetPorcupine_Init || nextAction == PorcupineEnum.MeetPorcupine_Throwout)
            {
                subBehavID = PorcupineEnum.MeetPorcupine;
            }
            if(nextAction == SSOracleBehavior.Action.ThrowOut_ThrowOut || nextAction == SSOracleBehavior.Action.ThrowOut_SecondThrowOut || nextAction == SSOracleBehavior.Action.ThrowOut_KillOnSight)
            {
                subBehavID = SSOracleBehavior.SubBehavior.SubBehavID.ThrowOut;
            }
            // The running sub-behaviour is told of the change before any switch, while self.action
            // still holds the old action.
            self.currSubBehavior.NewAction(self.action, nextAction);
            // A switch happens only when a specific sub-behaviour is wanted and it differs from
            // the one running.
            if(subBehavID != SSOracleBehavior.SubBehavior.SubBehavID.General && subBehavID != self.currSubBehavior.ID)
            {
                SSOracleBehavior.SubBehavior subBehavior = null;
                // A match found here is kept only when neither branch below applies. The
                // MeetPorcupine case under ModManager.MSC and the ThrowOut case each build a new
                // instance, and the result is appended to allSubBehaviors either way.
                for(int i = 0; i < self.allSubBehaviors.Count; i++)
                {
                    if(self.allSubBehaviors[i].ID == subBehavID)
                    {
                        subBehavior = self.allSubBehaviors[i];
                        break;
                    }
                }
                if(ModManager.MSC)
                {
                    if(subBehavID == PorcupineEnum.MeetPorcupine)
                    {
                        subBehavior = new SSOracleMeetPorcupine(self);
                    }
                }
                if(subBehavID == SSOracleBehavior.SubBehavior.SubBehavID.ThrowOut)
                {
                    subBehavior = new SSOracleBehavior.ThrowOutBehavior(self);
                }
                self.allSubBehaviors.Add(subBehavior);
                // The old sub-behaviour is deactivated before currSubBehavior is replaced, which
                // is why the log line can still name both IDs.
                self.currSubBehavior.Deactivate();
                UnityEngine.Debug.Log("Switching subbehavior to: " + subBehavior.ID.ToString() + " from: " + self.currSubBehavior.ID.ToString());
                self.currSubBehavior = subBehavior;
            }
            self.inActionCounter = 0;
            self.action = nextAction;
        }
        else
        {
            orig(self, nextAction);
        }
    }

    private void SSOracleBehavior_SeePlayer(On.SSOracleBehavior.orig_SeePlayer orig, SSOracleBehavior self)
    {
        // SSaiConversationsHad picks the visit: 0 starts the meeting, 1 the second throw-out, and
        // any other value kill-on-sight.
        if(self.oracle.room.game.GetStorySession.saveStateNumber == PorcupineDreamRegistry.PorcupineStats)
        {
            if(self.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
            {
                self.NewAction(PorcupineEnum.MeetPorcupine_Init);
            } 
            else if(self.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 1)
            {
                self.NewAction(SSOracleBehavior.Action.ThrowOut_SecondThrowOut);
            }
            else
            {
                self.NewAction(SSOracleBehavior.Action.ThrowOut_KillOnSight);
            }
        }
        else
        {
            orig(self);
        }
    }

    /// <summary>
    /// Sub-behaviour for the first meeting. It runs the talk through Update and tracks a pacemaker
    /// with a MyRing object added to the oracle's room.
    /// </summary>
    public class SSOracleMeetPorcupine : SSOracleBehavior.ConversationBehavior
    {
        private Player player;
        private bool startFlag;
        private bool finishedFlag;
        private bool startedConversation;
        private SSOracleBehavior self;
        /// <summary>
        /// This field is static, so it is shared by every instance, and each constructor resets it
        /// to 0. CheckPacemaker sets 1 for a pacemaker in a grasp, 2 for one swallowed and 3 when
        /// none is seen.
        /// </summary>
        private static int pacemakerState;
        private MyRing myRing;
        private Vector2 ringPos;

        public SSOracleMeetPorcupine(SSOracleBehavior owner) : base(owner, PorcupineEnum.MeetPorcupine, PorcupineEnum.Pebbles_Porcupine)
        {
            owner.TurnOffSSMusic(true);
            this.self = owner;
            SSOracleMeetPorcupine.pacemakerState = 0;
            this.startedConversation = false;
            ringPos = Vector2.zero;
        }
        public override void Deactivate()
        {
            // Deactivate unlocks the shortcuts that Update locks. Setting finishedFlag also stops
            // the death remark at the end of Update from showing.
            this.self.getToWorking = 1f;
            base.owner.UnlockShortcuts();
            this.finishedFlag = true;
        }
        public void CheckPacemaker()
        {
            // SetRing runs before the state is updated, so it acts on the previous check's result;
            // a new state reaches the ring only on the next call.
            SetRing();
            if (base.player.grasps != null)
            {
                // A swallowed pacemaker is checked before the grasps. When grasps exist but hold
                // none, pacemakerState keeps its previous value.
                if(base.player.objectInStomach != null && base.player.objectInStomach.type == PacemakerFisob.Pacemaker)
                {
                    pacemakerState = 2;
                    return;
                }
                for (int i = 0; i < base.player.grasps.Length; i++)
                {
                    if(base.player.grasps[i] != null && base.player.grasps[i].grabbed.abstractPhysicalObject.type == PacemakerFisob.Pacemaker)
                    {
                        pacemakerState = 1;
                        return;
                    }
                }
            } else
            {
                if (base.player.objectInStomach != null && base.player.objectInStomach.type == PacemakerFisob.Pacemaker)
                {
                    pacemakerState = 2;
                }
                else
                {
                    UnityEngine.Debug.Log("NO PACEMAKER IS SEEN");
                    pacemakerState = 3;
                }
            }
        }
        public void SetRing()
        {
            // Nothing happens when the oracle's room is missing or has no object layers.
            if (this.self.oracle.room != null && this.self.oracle.room.physicalObjects != null && this.self.oracle.room.physicalObjects.Length > 0)
            {
                if (pacemakerState == 1)
                {
                    // This finds a Pacemaker anywhere in the room, not only the held one. The
                    // break leaves just the inner loop, so one in a later layer can replace the
                    // ring's target.
                    for (int i = 0; i < this.self.oracle.room.physicalObjects.Length; i++)
                    {
                        if (this.self.oracle.room.physicalObjects[i].Count > 0)
                        {
                            for (int j = 0; j < this.self.oracle.room.physicalObjects[i].Count; j++)
                            {
                                if (this.self.oracle.room.physicalObjects[i][j].abstractPhysicalObject.type == PacemakerFisob.Pacemaker)
                                {
                                    PhysicalObject pm = this.self.oracle.room.physicalObjects[i][j];
                                    ringPos = pm.firstChunk.pos;
                                    if (myRing == null)
                                    {
                                        // The ring is created only once, with the position at that
                                        // moment. Later calls change its pacemaker reference but
                                        // do not pass ringPos to it again.
                                        myRing = new MyRing(this.self.oracle.room, ringPos, owner.player);
                                        this.self.oracle.room.AddObject(myRing);
                                    }
                                    myRing.pacemaker = pm as Pacemaker;
                                    myRing.isTherePacemaker = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (pacemakerState == 2)
                {
                    // With the pacemaker swallowed, the ring starts at the player's main body
                    // chunk and has no Pacemaker object to follow.
                    ringPos = player.mainBodyChunk.pos;
                    if (myRing == null)
                    {
                        myRing = new MyRing(this.self.oracle.room, ringPos, owner.player);
                        this.self.oracle.room.AddObject(myRing);
                    }
                    myRing.isTherePacemaker = true;
                    myRing.pacemaker = null;
                }
                if (pacemakerState == 3 || pacemakerState == 0)
                {
                    // State 0 or 3 removes the ring and clears the field, so a later state 1 or 2
                    // builds a fresh one.
                    if (myRing != null)
                    {
                        myRing.Destroy();
                        myRing.isTherePacemaker = false;
                        myRing.pacemaker = null;
                        myRing = null;
                    }
                }
            }

        }
        public override void Update()
        {
            base.Update();
            // This private player field hides base.player: the base value must exist before
            // anything runs, and the private one is filled separately just below.
            if(base.player == null)
            {
                return;
            }
            if(this.player == null)
            {
                // The field is filled from the session's first player. If that creature is not a
                // realized Player, the cast gives null and Update returns below.
                this.player = this.oracle.room.game.session.Players[0].realizedCreature as Player;
            }
            if (this.player != null && this.player.room == base.oracle.room)
            {
                // Clearing enteringShortCut every tick cancels any shortcut entry while the player
                // is in the oracle's room.
                this.player.enteringShortCut = null;
                if (base.inActionCounter == 0)
                {
                    // This is set only on the first tick of each action, since the hooked
                    // NewAction resets inActionCounter to 0.
                    this.self.movementBehavior = SSOracleBehavior.MovementBehavior.KeepDistance;
                }
                if (oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                {
                    base.owner.LockShortcuts();
                    if (!this.startFlag)
                    {
                        base.owner.SlugcatEnterRoomReaction();
                        this.startFlag = true;
                    }
                    // This re-issues MeetPorcupine_Init at tick 20. When Init is already current,
                    // the hooked NewAction returns at once, so the counter is not reset.
                    if (base.inActionCounter == 20)
                    {
                        this.self.NewAction(PorcupineEnum.MeetPorcupine_Init);
                    }
                    if (this.self.action == PorcupineEnum.MeetPorcupine_Init)
                    {
                        // At tick 30 of Init the action becomes FirstTalk and the conversation
                        // starts; startedConversation keeps it from starting twice.
                        if (base.inActionCounter == 30)
                        {
                            this.self.NewAction(PorcupineEnum.MeetPorcupine_FirstTalk);
                            if (!this.startedConversation)
                            {
                                base.owner.movementBehavior = SSOracleBehavior.MovementBehavior.Talk;
                                base.owner.InitateConversation(PorcupineEnum.Pebbles_Porcupine, this);
                                this.startedConversation = true;
                            }
                        }
                        // CheckPacemaker is reached only inside the Init branch, and only while
                        // the conversation holds exactly twelve events.
                        if (this.self.conversation != null && this.self.conversation.events.Count == 12)
                        {
                            CheckPacemaker();
                        }
                    }
                }
                // Once the started conversation is slated for deletion, the talk is counted and
                // the throw-out begins. The higher count skips the meeting block on later ticks
                // and makes SeePlayer choose the second throw-out next time.
                if (this.startedConversation && base.owner.conversation != null && base.owner.conversation.slatedForDeletion)
                {
                    this.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad++;
                    this.Deactivate();
                    this.self.NewAction(SSOracleBehavior.Action.ThrowOut_ThrowOut);
                }
            }
            else
            {
                return;
            }
            // If the player dies in the room before the talk is counted, the conversation is
            // dropped and a short remark is shown once; the meeting is then finished.
            if (!this.finishedFlag && this.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0 && this.owner.player != null && this.owner.player.room == this.owner.oracle.room && this.owner.player.dead)
            {
                this.finishedFlag = true;
                this.self.conversation = null;
                // The remark goes through the first camera's HUD dialog box rather than the
                // conversation, which was cleared just above.
                HUD.DialogBox dialogBox = base.oracle.room.game.cameras[0].hud.InitDialogBox();
                dialogBox.NewMessage(". . .", 60);
                dialogBox.NewMessage(this.owner.Translate("What on earth was it thinking about...?"), 60);
            }
            
        }
    }
}
