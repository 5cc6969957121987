/*
 * Drives a custom oracle that starts seated and crawls toward a fixed target x until the player
 * first enters its room past x 10. That sighting starts the MeetPorcupine_Init action. The
 * constructor zeroes the first SuperStructureFuses in the room. Update moves the oracle only
 * through velocity changes and pushes. NewAction maps each action to a sub-behaviour, builds
 * CAMOracleMeetPorcupine on first use and switches to it. The sub-behaviour counts 400 frames,
 * then requests MeetPorcupine_TestTalk0. Its own NewAction starts that conversation, and
 * AddConversationEvents fills in the lines for it.
 */
using System.Collections.Generic;
using MoreSlugcats;
using RWCustom;
using UnityEngine;
using CustomOracleTx;
using static CustomOracleTx.CustomOracleBehaviour;
using static PorcupineCat.TranslationUtils;
using static Conversation;
namespace PorcupineCat
{
	/// <summary>
	/// Behaviour of the CAM oracle in HR_AI: it sits at tile column 79, crawls toward
	/// OracleGetToPos otherwise, and hands the meeting conversation to CAMOracleMeetPorcupine.
	/// </summary>
	public class CAMOracleBehaviour : CustomOracleBehaviour
	{
		/// <summary>
		/// NewAction maps Init and both TestTalk actions to the MeetPorcupine sub-behaviour, and
		/// Idle to CAMIdle.
		/// </summary>
		public static CustomAction MeetPorcupine_Init = new CustomAction("MeetPorcupine_Init", true);
		public static CustomAction MeetPorcupine_Idle = new CustomAction("MeetPorcupine_Idle", true);
		public static CustomAction MeetPorcupine_TestTalk0 = new CustomAction("MeetPorcupine_TestTalk0", register: true);
		public static CustomAction MeetPorcupine_TestTalk1 = new CustomAction("MeetPorcupine_TestTalk1", register: true);
		/// <summary>
		/// Conversation IDs whose lines AddConversationEvents supplies; TestTalk0 is also passed to
		/// the CAMOracleMeetPorcupine base constructor.
		/// </summary>
		public static ID Porcupine_TestTalk0 = new ID("Porcupine_TestTalk0", register: true);
		public static ID Porcupine_TestTalk1 = new ID("Porcupine_TestTalk1", register: true);
		public static CustomSubBehaviour.CustomSubBehaviourID MeetPorcupine = new CustomSubBehaviour.CustomSubBehaviourID("MeetPorcupine", register: true);
		public static CustomSubBehaviour.CustomSubBehaviourID CAMIdle = new CustomSubBehaviour.CustomSubBehaviourID("CAMIdle", register: true);
		/// <summary>
		/// Advanced by 0.04 per crawling update in Update, so Crawl and CrawlSpeed complete one
		/// cycle every 25 such updates.
		/// </summary>
		private float crawlCounter;
		public PhysicalObject holdingObject;
		public float Crawl
		{
			get
			{
				// Cosine of the counter, running between -1 and 1 with a period of 1 counter unit.
				return Mathf.Cos(crawlCounter * Mathf.PI * 2f);
			}
		}

		public float CrawlSpeed
		{
			get
			{
				// Ranges from 0 to 1: a counter of 0.25 gives 1 and 0.75 gives 0. Update scales
				// the horizontal crawl push by it.
				return 0.5f + 0.5f * Mathf.Sin(crawlCounter * Mathf.PI * 2f);
			}
		}

		public bool InSitPosition
		{
			get
			{
				// True only when the first chunk's tile column is exactly 79.
				return oracle.room.GetTilePosition(oracle.firstChunk.pos).x == 79;
			}
		}

		public bool WantsToSit
		{
			get
			{
				// True if the player was in the sit zone within the last 40 updates, if the oracle
				// holds something or is unconscious, or while dehabilitateTime is positive.
				return (timeOutOfSitZone < 40 || holdingObject != null || !oracle.Consious) || dehabilitateTime > 0;
			}
		}


		public override bool EyesClosed
		{
			get
			{
				// Closed when health is exactly 0, or while seated, empty-handed and the player is
				// not yet noticed.
				return oracle.health == 0f || (!hasNoticedPlayer && InSitPosition && holdingObject == null);
			}
		}

		public override Vector2 GetToDir
		{
			get
			{
				if (InSitPosition)
				{
					return new Vector2(0f, 1f);
				}
				// Unit vector from the first chunk toward OracleGetToPos; when seated, the
				// direction is straight up instead.
				return Custom.DirVec(oracle.firstChunk.pos, OracleGetToPos);
			}
		}

		public override Vector2 OracleGetToPos
		{
			get
			{
				// Fixed room-pixel target. Update's crawl uses only its x (450) for push direction
				// and for the upward push weight.
				return new Vector2(450, 200f);
			}
		}

		public int ConversationHad =0;
		public bool talking = false;
		/// <summary>
		/// Update lowers this by one every frame with no floor, so it only keeps WantsToSit true
		/// after being set above zero.
		/// </summary>
		public int dehabilitateTime;

		/// <summary>
		/// GrabObject records each grabbed object's abstract ID here once, with no duplicates.
		/// </summary>
		public List<EntityID> pickedUpItemsThisRealization;

		public List<SoundID> painLines;

		/// <summary>
		/// The first SuperStructureFuses in the room, or null if there is none.
		/// </summary>
		public SuperStructureFuses fuses;


		public CAMOracleBehaviour(Oracle oracle) : base(oracle)
		{
			pickedUpItemsThisRealization = new List<EntityID>();
			working = 0f;
			getToWorking = 0f;
			// A health of 5 keeps EyesClosed false, since that checks for 0, and passes the
			// knee-hold check of at least 1.
			oracle.health = 5;
			// Only the first fuses object found is zeroed, then the constructor returns.
			for (int i = 0; i < oracle.room.updateList.Count; i++)
			{
				if (oracle.room.updateList[i] is SuperStructureFuses)
				{
					fuses = oracle.room.updateList[i] as SuperStructureFuses;
					fuses.power = 0f;
					fuses.powerFlicker = 0f;
					return;
				}
			}
		}

		public void setMovementBehavior(CustomMovementBehavior behavior) {

			if (behavior != movementBehavior)
            {
				movementBehavior = behavior;
			}
        }


		public virtual void GrabObject(PhysicalObject obj)
		{
			// Linear search by abstract ID, so an object grabbed again is not recorded twice.
			bool isNewItem = true;
			int j = 0;
			while (isNewItem && j < pickedUpItemsThisRealization.Count)
			{
				if (obj.abstractPhysicalObject.ID == pickedUpItemsThisRealization[j])
				{
					isNewItem = false;
				}
				j++;
			}
			if (isNewItem)
			{
				pickedUpItemsThisRealization.Add(obj.abstractPhysicalObject.ID);
			}
			if (obj.graphicsModule != null)
			{
				obj.graphicsModule.BringSpritesToFront();
			}
			// Drawable objects are moved, on every camera, with a null container.
			if (obj is IDrawable)
			{
				for (int i = 0; i < oracle.abstractPhysicalObject.world.game.cameras.Length; i++)
				{
					oracle.abstractPhysicalObject.world.game.cameras[i].MoveObjectToContainer(obj as IDrawable, null);
				}
			}
			// Holding an object makes WantsToSit true and keeps EyesClosed false. Before the
			// player is noticed, Update pins the object beside the body.
			holdingObject = obj;
		}

		public int dontHoldKnees;

		public int timeOutOfSitZone;

		public bool hasNoticedPlayer;

		public bool holdKnees = true;

		public bool protest;

		public override void Update(bool eu)
		{
			base.Update(eu);
			if (dontHoldKnees > 0)
			{
				dontHoldKnees--;
			}
			// While seated, only arm joints moving faster than 0.05 lose 2% of their speed per
			// update.
			if (InSitPosition && oracle.arm != null)
			{
				for (int j = 0; j < oracle.arm.joints.Length; j++)
				{
					if (oracle.arm.joints[j].vel.magnitude > 0.05f)
					{
						oracle.arm.joints[j].vel *= 0.98f;
					}
				}
			}
			if (ModManager.MSC)
			{
				// The sit-zone counter resets only while the player is between x 10 and 660 and to
				// the left of the oracle. Otherwise it grows every update, and WantsToSit uses
				// it.
				if (player != null && player.mainBodyChunk.pos.x >= 10f && player.mainBodyChunk.pos.x <= 660f && oracle.firstChunk.pos.x > player.mainBodyChunk.pos.x)
				{
					timeOutOfSitZone = 0;
				}
				else
				{
					timeOutOfSitZone++;
				}
				if (WantsToSit && player != null)
				{
					invstAngSpeed = 0.2f;
					// Looks 100 px to the side of the player and 150 px above. It looks left only
					// when the player is past 85% of room width, e.g. width 1000 and player x 900
					// gives x 800.
					lookPoint = (!(player.mainBodyChunk.pos.x > oracle.room.PixelWidth * 0.85f)) ? (new Vector2(player.mainBodyChunk.pos.x + 100f, player.mainBodyChunk.pos.y + 150f)) : (new Vector2(player.mainBodyChunk.pos.x - 100f, player.mainBodyChunk.pos.y + 150f));
					// Gravity eases 4% of the way toward 0.9 on each update.
					oracle.SetLocalGravity(Mathf.Lerp(oracle.gravity, 0.9f, 0.04f));
				}
			}

			dehabilitateTime--;
			// Runs every update until the first sighting sets hasNoticedPlayer, which is never
			// cleared here.
			if (!hasNoticedPlayer)
			{
				lookPoint = oracle.firstChunk.pos + new Vector2(-145f, -45f);
				// The flag makes this trigger once. The kicks to both chunks and the look at the
				// player come with the switch to MeetPorcupine_Init.
				if (player != null && player.room == oracle.room && player.mainBodyChunk.pos.x > 10f)
				{
					hasNoticedPlayer = true;
					NewAction(MeetPorcupine_Init);
					oracle.firstChunk.vel += Custom.DegToVec(45f) * 3f;
					oracle.bodyChunks[1].vel += Custom.DegToVec(-90f) * 2f;
					lookPoint = player.mainBodyChunk.pos;
				}
				if (holdingObject != null)
				{
					// The held object is pinned at (-18, -7) from the first chunk, with its
					// velocity zeroed.
					holdingObject.firstChunk.MoveFromOutsideMyUpdate(eu, oracle.firstChunk.pos + new Vector2(-18f, -7f));
					holdingObject.firstChunk.vel *= 0f;
				}
				if (InSitPosition)
				{
					// A 2.5% chance per update to resume holding knees. It needs empty hands, the
					// dontHoldKnees cooldown over, no player within 50 px, no protest, and health
					// at least 1.
					if (holdingObject == null && dontHoldKnees < 1 && UnityEngine.Random.value < 0.025f && (player == null || !Custom.DistLess(oracle.firstChunk.pos, player.DangerPos, 50f)) && !protest && oracle.health >= 1f)
					{
						holdKnees = true;
					}
				}
				else
				{
					// Pushes toward the target x by 0.6 × CrawlSpeed, so between 0 and 0.6 per
					// update.
					oracle.firstChunk.vel.x += ((oracle.firstChunk.pos.x < OracleGetToPos.x) ? 1f : (-1f)) * 0.6f * CrawlSpeed;
					if (player != null && player.DangerPos.x < oracle.firstChunk.pos.x)
					{
						if (oracle.firstChunk.ContactPoint.x != 0)
						{
							// Touching a wall while the player is to the left gives a hop. For
							// example, a y velocity of 0 becomes 0.6 + 1.2 = 1.8.
							oracle.firstChunk.vel.y = Mathf.Lerp(oracle.firstChunk.vel.y, 1.2f, 0.5f) + 1.2f;
						}
						if (oracle.bodyChunks[1].ContactPoint.x != 0)
						{
							oracle.firstChunk.vel.y = Mathf.Lerp(oracle.firstChunk.vel.y, 1.2f, 0.5f) + 1.2f;
						}
					}
					// The counter advances only with a player more than 50 px away who is either
					// left of the oracle or below a raised body (chunk 1 above y 140). It also
					// advances if the oracle moved over 2 px horizontally since the last frame. A
					// null player stops it.
					if (player != null && !Custom.DistLess(oracle.firstChunk.pos, player.DangerPos, 50f) && (!(!(oracle.bodyChunks[1].pos.y > 140f) && !(player.DangerPos.x < oracle.firstChunk.pos.x)) || Mathf.Abs(oracle.firstChunk.pos.x - oracle.firstChunk.lastPos.x) > 2f))
					{
						crawlCounter += 0.04f;
					}
					holdKnees = false;
				}
				// Joint 2 is kept at y 140 or above; on a clamp its vertical speed becomes 20% of
				// joint 1's.
				if (oracle.arm.joints[2].pos.y < 140f)
				{
					oracle.arm.joints[2].pos.y = 140f;
					oracle.arm.joints[2].vel.y = Mathf.Abs(oracle.arm.joints[1].vel.y) * 0.2f;
				}
				// Upward push weight is 0 at 60 px or more from the target x and 4 at 20 px or
				// less. For example, 40 px gives 2.
				oracle.WeightedPush(0, 1, new Vector2(0f, 1f), 4f * Mathf.InverseLerp(60f, 20f, Mathf.Abs(OracleGetToPos.x - oracle.firstChunk.pos.x)));
				oracle.arm.isActive = false;
			}
		}

        public override void Move()
        {
        }

        public override void NewAction(CustomAction nextAction)
		{
			// Logged before the equality check, so repeated requests are logged but change
			// nothing.
			Debug.Log("new action: " + nextAction.ToString() + " (from " + action.ToString() + ")");
			if (nextAction == action) return;

			CustomSubBehaviour.CustomSubBehaviourID subBehaviorID = null;
			if (nextAction == MeetPorcupine_Init || nextAction == MeetPorcupine_TestTalk0 || nextAction == MeetPorcupine_TestTalk1)
			{
				subBehaviorID = CAMOracleBehaviour.MeetPorcupine;
			}
			else if (nextAction == MeetPorcupine_Idle || timeSinceSeenPlayer > 0)
			{
				subBehaviorID = CAMOracleBehaviour.CAMIdle;
			}
			// The current sub-behaviour hears of every action change, even one that causes no
			// switch.
			currSubBehavior.NewAction(action, nextAction);
            try
            {
				// When no ID was picked, subBehaviorID is null and the sub-behaviour stays. Any
				// exception from the switch is logged, and the action below is set anyway.
				if (subBehaviorID != null && subBehaviorID != CustomSubBehaviour.CustomSubBehaviourID.General && subBehaviorID != currSubBehavior.ID)
				{
					CustomSubBehaviour subBehavior = null;
					// An existing sub-behaviour with the chosen ID is reused rather than rebuilt.
					for (int i = 0; i < allSubBehaviors.Count; i++)
					{
						if (allSubBehaviors[i].ID == subBehaviorID)
						{
							subBehavior = allSubBehaviors[i];
							break;
						}
					}
					if (subBehavior == null)
					{
						if (subBehaviorID == CAMOracleBehaviour.MeetPorcupine)
						{
							// Both IDs build CAMOracleMeetPorcupine, each under its own ID.
							subBehavior = new CAMOracleMeetPorcupine(this);
						}
						if (subBehaviorID == CAMOracleBehaviour.CAMIdle)
						{
							// CAMIdle uses the same class as MeetPorcupine, with only its ID
							// replaced.
							subBehavior = new CAMOracleMeetPorcupine(this) { ID = CAMOracleBehaviour.CAMIdle };
						}
						// Stored so later switches to this ID find it in the loop above.
						allSubBehaviors.Add(subBehavior);
					}
					// The new sub-behaviour is activated before the old one is deactivated. The
					// log still reads the old one as currSubBehavior.
					subBehavior.Activate(action, nextAction);
					currSubBehavior.Deactivate();
					Debug.Log("Switching subbehavior to: " + subBehavior.ID.ToString() + " from: " + currSubBehavior.ID.ToString());
					currSubBehavior = subBehavior;
				}
			}
            catch (System.Exception e)
            {
				Debug.LogException(e);
            }
			// The counter reset ends the 400-frame wait in CAMOracleMeetPorcupine.Update, so that
			// request fires once.
			inActionCounter = 0;
			action = nextAction;
		}

        public override void AddConversationEvents(CustomOracleConversation conv, Conversation.ID id)
        {
			// Factor is 1 only for Chinese and 0 otherwise, so every TextEvent's final argument
			// below is zero outside Chinese.
			int factor = ((oracle.room.game.rainWorld.inGameTranslator.currentLanguage == InGameTranslator.LanguageID.Chinese) ? 1 : 0);
			if (id == Porcupine_TestTalk0)
            {

				conv.events.Add(new TextEvent(conv, 0, this.Translate("Hey listen to me, little spiky ball! "), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("I often see you gazing at the ceiling or sky thoughtfully. But since you can't talk, <LINE>there was not way to figure out what you're thinking about."), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("But that would never baffle your random god! I just worked out a method to analyze the neural signals <LINE>in your small brain. "), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("Time to peek into your thoughts!"), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("Let me see..."), 60*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("\" I want to eat gooieduck. I want to eat gooieduck. I want to eat gooieduck. <LINE>I want to eat gooieduck. I want to eat gooieduck. ..."), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("..."), 10*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("Alright, another useless invention. <LINE>Better get back to my work now... "), 60*factor));
				// A 200-frame pause event from CustomOracleConversation, not the nested class of
				// the same name further down.
				conv.events.Add(new CustomOracleConversation.PauseAndWaitForStillEvent(conv, conv.convBehav, 200));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("...You have been debilitated for long since the last mission. "), 60*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("The pacemaker is at the edge of accomplishment. "), 40*factor));
				conv.events.Add(new TextEvent(conv, 0, this.Translate("And your pain will end soon... little messenger."), 60*factor));

			}
			else if (id == Porcupine_TestTalk1)
            {
				conv.events.Add(new TextEvent(conv, 0, this.Translate("Talk1 successfully initted!"), 80*factor));
			}

        }
    }


	/// <summary>
	/// Meeting sub-behaviour that sets movement per action and starts conversations when TestTalk
	/// actions arrive.
	/// </summary>
	public class CAMOracleMeetPorcupine : CustomConversationBehaviour
	{
		public CAMOracleMeetPorcupine(CAMOracleBehaviour owner) : base(owner, CAMOracleBehaviour.MeetPorcupine, CAMOracleBehaviour.Porcupine_TestTalk0) {

		}

		public override void Update()
		{
			base.Update();
			// With no player nothing below runs, which also halts the 400-frame countdown.
			if (player == null) return;

            if (player != null)
			{
				if (action == CAMOracleBehaviour.MeetPorcupine_Idle)
				{
					movementBehavior = CustomOracleBehaviour.CustomMovementBehavior.Investigate;
				}
				// Everything in this branch runs only while the action is MeetPorcupine_Init.
				if (action == CAMOracleBehaviour.MeetPorcupine_Init)
				{
					movementBehavior = CustomMovementBehavior.Investigate;
					if (inActionCounter >= 0)
					{
						movementBehavior = CustomOracleBehaviour.CustomMovementBehavior.Investigate;
						if (inActionCounter > 400)
						{
							owner.NewAction(CAMOracleBehaviour.MeetPorcupine_TestTalk0);
						}

						if (owner.conversation == null)
						{
							movementBehavior = CustomOracleBehaviour.CustomMovementBehavior.Investigate;
						}

						if (owner.conversation != null)
						{
							// Talk movement applies only once the conversation has no events left;
							// otherwise the oracle keeps investigating.
							if (owner.conversation.events.Count < 1)
							{
								movementBehavior = CustomOracleBehaviour.CustomMovementBehavior.Talk;
							}
							else movementBehavior = CustomOracleBehaviour.CustomMovementBehavior.Investigate;

							// Dropping a conversation slated for deletion lets the null check
							// above take over next update.
							if (owner.conversation.slatedForDeletion)
							{
								owner.conversation = null;
							}

						}
					}
				}
			}
		}

		public override void NewAction(CustomAction oldAction, CustomAction newAction)
		{
			base.NewAction(oldAction, newAction);
			if (newAction == CAMOracleBehaviour.MeetPorcupine_TestTalk0)
			{
				// TestTalk0 maps to the MeetPorcupine ID that is already current, so no switch
				// happens and this call starts the conversation.
				owner.InitateConversation(CAMOracleBehaviour.Porcupine_TestTalk0, this);
            }
            else if (newAction == CAMOracleBehaviour.MeetPorcupine_TestTalk1)
            {
                owner.InitateConversation(CAMOracleBehaviour.Porcupine_TestTalk1, this);
				
			}
            else if (newAction == CustomAction.General_Idle)
			{
				// Entering General_Idle sets the owner's getToWorking to 1.
				owner.getToWorking = 1f;
			}
		}


		public class PauseAndWaitForStillEvent : DialogueEvent
        {
			public CustomConversationBehaviour convBehav;
			public int pauseFrames;

			public PauseAndWaitForStillEvent(Conversation owner, CustomConversationBehaviour _convBehav, int pauseFrames) : base(owner, 0)
			{
				this.convBehav = _convBehav;
				// Without an explicit behaviour, it falls back to the owning
				// CustomOracleConversation's convBehav, when the owner is one.
				if (this.convBehav == null && owner is CustomOracleConversation)
				{
					this.convBehav = (owner as CustomOracleConversation).convBehav;
				}
				this.pauseFrames = pauseFrames;
			}

		}


	}
}
