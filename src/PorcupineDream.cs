/*
 * Defines the dream schedule and scripted rooms for the PorcupineCat campaign. The registry
 * classes choose an upcoming dream from the save's cycle number and family thread, then give the
 * first room and spawn tile for building the dream world. AddRoomSpecificScript attaches objects
 * to a room on its first realization in cycle 0. One is a wake-up sequence that gives the player a
 * pacemaker; the other is a recorded monologue plus an exit watcher. DreamExit reads the static
 * chatEvent set alongside it and ends the active dream once that chat is slated for deletion.
 */
using System;
using RWCustom;
using UnityEngine;


namespace PorcupineCat
{
	public class PorcupineDreamRegistry:CustomDreamTx.CustomNormalDreamTx
	{
		/// <summary>
		/// These IDs are shared by both registries and the room scripts; PorcupineStats also gates
		/// AddRoomSpecificScript and the graphics module.
		/// </summary>
		public static readonly DreamsState.DreamID PorcupineDream = new DreamsState.DreamID("PorcupineDream", true);
		public static readonly DreamsState.DreamID RMCMessage = new DreamsState.DreamID("RMCMessage", true);
		public static readonly SlugcatStats.Name PorcupineStats = new SlugcatStats.Name("PorcupineCat", false);
		public static bool isSlideShow = false;
		public override bool IsPerformDream
		{
			get
			{
				return true;
			}
		}

        public PorcupineDreamRegistry(SlugcatStats.Name focusSlugcat) : base(focusSlugcat)
        {
        }
        /// <summary>
        /// After the base work, this stores which dream is running, for GetBuildDreamWorldParams to
        /// read. It also publishes this registry as the current normal dream, which DreamExit later
        /// calls EndDream on.
        /// </summary>
        public override void ActivateThisDream(DreamsState.DreamID dreamID)
		{
			base.ActivateThisDream(dreamID);
			activateDreamID = dreamID;
			currentDreamActivate = true;
			CustomDreamTx.CustomDreamRx.currentActivateNormalDream = this;
		}
		/// <summary>
		/// Both cleanup and EndDream set focusSlugcat back to PorcupineCat once the dream is over.
		/// </summary>
		public override void CleanUpThisDream()
		{
			base.CleanUpThisDream();
			focusSlugcat = PorcupineDreamRegistry.PorcupineStats;
		}
		public override void EndDream(RainWorldGame game)
		{
			base.EndDream(game);
			focusSlugcat = PorcupineDreamRegistry.PorcupineStats;
		}
		public override void DecideDreamID(SaveState saveState, string currentRegion, string denPosition,
            ref int cyclesSinceLastDream, ref int cyclesSinceLastFamilyDream, ref int cyclesSinceLastGuideDream,
            ref int inGWOrSHCounter, ref DreamsState.DreamID upcomingDream, ref DreamsState.DreamID eventDream,
            ref bool everSleptInSB, ref bool everSleptInSB_S01, ref bool guideHasShownHimselfToPlayer, ref int guideThread, ref bool guideHasShownMoonThisRound, ref int familyThread)
		{
			// familyThread works as a step counter: step 0 offers PorcupineDream on cycles 1-3 and
			// step 1 offers RMCMessage on cycles 4-6, both only when not malnourished. Example:
			// cycle 2, well fed, thread 0 gives PorcupineDream and the thread becomes 1.
			if(!dreamFinished)
			{
				switch(familyThread)
				{
					case 0:
                        if (saveState.cycleNumber >= 1 && !(saveState.malnourished) && saveState.cycleNumber < 4)
                        {
                            upcomingDream = PorcupineDreamRegistry.PorcupineDream;
                        }
						break;
					case 1:
						if(saveState.cycleNumber >= 4 && !saveState.malnourished && saveState.cycleNumber < 7)
						{
							upcomingDream = PorcupineDreamRegistry.RMCMessage;
						}
						break;
				}
				// Whenever upcomingDream holds a value after the switch, the thread advances so
				// the same step is not offered again, and the cycle count since the last dream
				// restarts at zero.
				if(upcomingDream != null)
				{
					familyThread++;
					cyclesSinceLastDream = 0;
				}
			}
		}
		/// <summary>
		/// Maps the active dream to its starting room and player tile; any other ID returns null.
		/// </summary>
		public override CustomDreamTx.CustomDreamRx.BuildDreamWorldParams GetBuildDreamWorldParams()
		{
			if (activateDreamID == PorcupineDreamRegistry.PorcupineDream)
			{
				return new CustomDreamTx.CustomDreamRx.BuildDreamWorldParams
				{
					firstRoom = "RMC_AI",
					singleRoomWorld = false,
					playAs = PorcupineDreamRegistry.PorcupineStats,
					overridePlayerPos = new IntVector2(14, 3)
				};
			}
			if(activateDreamID == PorcupineDreamRegistry.RMCMessage)
			{
				return new CustomDreamTx.CustomDreamRx.BuildDreamWorldParams
				{
					firstRoom = "RMC_D01",
					singleRoomWorld = false,
					playAs = PorcupineDreamRegistry.PorcupineStats,
					overridePlayerPos = new IntVector2(24, 18)
				};
			}
			return null;
		}

	}
	public class TestDreamRegistry:CustomDreamTx.CustomNormalDreamTx
	{
		public override bool IsPerformDream
		{
			get => false;
		}
        public TestDreamRegistry(SlugcatStats.Name focusSlugcat) : base(focusSlugcat)
        {
        }
        public override void ActivateThisDream(DreamsState.DreamID dreamID)
        {
            base.ActivateThisDream(dreamID);
            activateDreamID = dreamID;
            currentDreamActivate = true;
            CustomDreamTx.CustomDreamRx.currentActivateNormalDream = this;
        }
        public override void CleanUpThisDream()
        {
            base.CleanUpThisDream();
            focusSlugcat = PorcupineDreamRegistry.PorcupineStats;
        }
        /// <summary>
        /// Every dream this registry handles shows the same test scene, whatever ID is passed.
        /// </summary>
        public override Menu.MenuScene.SceneID SceneFromDream(DreamsState.DreamID dreamID)
        {
            return PorcupineEnum.TestScene1;
        }
        public override void DecideDreamID(SaveState saveState, string currentRegion, string denPosition,
            ref int cyclesSinceLastDream, ref int cyclesSinceLastFamilyDream, ref int cyclesSinceLastGuideDream,
            ref int inGWOrSHCounter, ref DreamsState.DreamID upcomingDream, ref DreamsState.DreamID eventDream,
            ref bool everSleptInSB, ref bool everSleptInSB_S01, ref bool guideHasShownHimselfToPlayer, ref int guideThread, ref bool guideHasShownMoonThisRound, ref int familyThread)
        {
            if (!dreamFinished)
            {
                // Offers the test dream only on cycle 0 with thread 0, then advances the thread
                // the same way the main registry does.
                switch (familyThread)
                {
                    case 0:
                        if (saveState.cycleNumber == 0)
                        {
                            upcomingDream = PorcupineEnum.TestDream;
                        }
                        break;
                }
                if (upcomingDream != null)
                {
                    familyThread++;
                    cyclesSinceLastDream = 0;
                }
            }
        }       

	}
	 public static class PorcupineSpecificRoomDescrip
	{
		public class StartCutScene:UpdatableAndDeletable
		{
			public StartCutScene(Room room)
			{
				this.room = room;
				this.ItemInited = false;
			}
			public override void Update(bool eu)
			{
				base.Update(eu);
				// Runs every tick but acts only while the first alive player is realized in this
				// room during cycle 0 of a story session.
				AbstractCreature porcupine = room.game.FirstAlivePlayer;
				if(room.game.session is StoryGameSession && room.game.Players.Count > 0 && 
				porcupine != null && porcupine.realizedCreature != null && porcupine.realizedCreature.room == this.room && 
				room.game.GetStorySession.saveState.cycleNumber == 0)
				{
					Player p = porcupine.realizedCreature as Player;
					time++;
					// For the first 300 ticks the player is held curled up asleep; after that the
					// method returns early and leaves the player alone.
					if(time <= 300)
					{
						p.sleepCounter = 99;
						p.sleepCurlUp = 1f;
						p.standing = false;
					}
					else return;
					// On the first qualifying tick (time 1) the pacemaker is placed in the stomach
					// and the player moved to a fixed spot; the flag stops this from repeating.
					if(!ItemInited)
					{
						p.objectInStomach = new AbstractPacemaker(room.world,new WorldCoordinate(room.abstractRoom.index, -1, -1, 0), room.game.GetNewID());
						p.SuperHardSetPosition(new Vector2(506f,531f));
						ItemInited = true;
					}
					else return;
			
				}
					
			}
			public bool ItemInited;
			public int time;
		}

		public class DreamExit : UpdatableAndDeletable
		{
			public DreamExit(Room room)
			{
				this.room = room;
			}
			public override void Update(bool eu)
			{
				base.Update(eu);
				AbstractCreature porcupine = room.game.FirstAlivePlayer;
				if(room.game.session is StoryGameSession && room.game.Players.Count > 0 && 
				porcupine != null && porcupine.realizedCreature != null && porcupine.realizedCreature.room == this.room && 
				room.game.GetStorySession.saveState.cycleNumber == 0
				)
				{
					Player p = porcupine.realizedCreature as Player;
					time++;
					// Keeps the player asleep and unlit on every tick while waiting for the
					// monologue to finish.
					p.glowing = false;
					p.sleepCounter = 99;
					p.sleepCurlUp = 1f;
					p.standing = false;
					
					// chatEvent is assigned just before this object is added, so it refers to this
					// room's chat; the dream ends only once that chat is slated for deletion.
					if(CustomDreamTx.CustomDreamRx.currentActivateNormalDream != null && PorcupineSpecificRoomDescrip.chatEvent.slatedForDeletetion == true)
					{
						CustomDreamTx.CustomDreamRx.currentActivateNormalDream.EndDream(room.game);
					}
					else return;
				}
			}
			public int time;
		}	

		/// <summary>
		/// Shared with DreamExit and overwritten each time RMC_D01 receives its script.
		/// </summary>
		public static ROD01Chat chatEvent;
		public static void AddRoomSpecificScript(Room room)
		{
			string name = room.abstractRoom.name;
			// Both scripts need a PorcupineCat story save in cycle 0 and are attached only on the
			// room's first realization.
			if(name == "OE_RUIN13" && room.game.IsStorySession && room.game.GetStorySession.saveState.saveStateNumber == PorcupineDreamRegistry.PorcupineStats
				&& room.abstractRoom.firstTimeRealized && room.game.GetStorySession.saveState.cycleNumber == 0)
			{
				room.AddObject(new PorcupineSpecificRoomDescrip.StartCutScene(room));
			}
			if(name == "RMC_D01" && room.game.IsStorySession && room.game.GetStorySession.saveState.saveStateNumber == PorcupineDreamRegistry.PorcupineStats && room.abstractRoom.firstTimeRealized && room.game.GetStorySession.saveState.cycleNumber == 0)
			{
				// The chat is created before DreamExit, so the static field is already set when
				// DreamExit first updates.
				chatEvent = new ROD01Chat(room);
				room.AddObject(chatEvent);
				room.AddObject(new PorcupineSpecificRoomDescrip.DreamExit(room));
			}
		}


	}
	public class ROD01Chat: RoomChatTx
	{
        public ROD01Chat(Room room) : base(room,300,"Obuscure Memory",0,320)
        {
            // Chinese text gets 40 extra on the longer lines; other languages add nothing.
            linger = (room.game.rainWorld.inGameTranslator.currentLanguage ==
				InGameTranslator.LanguageID.Chinese)? 40:0;
        }
		/// <summary>
		/// Events run in the order added. On the longer lines the last number is extended by
		/// linger, and a PauseEvent sits between the two halves of the monologue.
		/// base.AddTextEvents is called only after the list is filled.
		/// </summary>
		public override void AddTextEvents(HUD.DialogBox dialogBox)
		{
			events.Add(new TextEvent(this, Translate(".  .  ."), dialogBox, 0, 100));
			events.Add(new TextEvent(this, Translate("Little messenger, can you hear me?"), dialogBox, 0, 80));
			events.Add(new TextEvent(this, Translate("You must be confusing why you could hear me."), dialogBox, 0, 40));
			events.Add(new TextEvent(this, Translate("Well, it's actually a recorded message from your life-sustaining device."), dialogBox, 0, 100));
			events.Add(new TextEvent(this, Translate("If my guessing didn't go wrong, you should have atleast <LINE>"+
				"reached the outer edge Five Pebbles's territory right now."),dialogBox,0,60+linger));
			events.Add(new TextEvent(this,Translate("Obviously, this means you are very close to FMR's can now. <LINE>"+
				"I hope you still remember her!"),dialogBox,0,60+linger));
			events.Add(new TextEvent(this,Translate("Hopefully she will give you an aborative cure when you meet her."),
				dialogBox,0,60));
			events.Add(new TextEvent(this,Translate("And I believe she will has a better solution for your illness. <LINE>"+
				"After all, she's an expert at biotechnology!"),dialogBox,0,60+linger));	
			events.Add(new TextEvent(this,Translate("If you have forgotten the routes to there, I recommend you have a visit<LINE>"+
				"to Five Pebbles again. Hopefully he will give you some guidance."),dialogBox,0,80+linger));		
			events.Add(new TextEvent(this,Translate(". . ."),dialogBox,0,40));	
			events.Add(new TextEvent(this,Translate("To be honest, I have an uneasy premonition of about FMR's state... <LINE>"+
				"She has mentioned extensive unstability of her structures in the last message.<LINE>"+
				"I hope she is fine...even if it's just for now."),dialogBox,0,100+linger));	
			
			events.Add(new PauseEvent(this,dialogBox,0,80+linger));	


			events.Add(new TextEvent(this,Translate("One last thing..."),dialogBox,0,40+linger));	
			events.Add(new TextEvent(this,Translate("I'm very sorry for sending you to this tough retour."),dialogBox,0,40+linger));	
			events.Add(new TextEvent(this,Translate("But this is probably the last resorts of curing you. I won't trying to be falsely merciful<LINE>"+
				"to let you just rest in my structures, which has no difference from waiting for death."), dialogBox, 0, 160+linger));
			events.Add(new TextEvent(this, Translate(". . ."), dialogBox, 0, 80+linger));
			events.Add(new TextEvent(this, Translate("Isn't it ironic? Your very creator has run out of solutions of curing you."), dialogBox, 0, 60+linger));
			events.Add(new TextEvent(this, Translate("...Anyways, hope we still have chance to meet again."), dialogBox, 0, 60+linger));
			events.Add(new TextEvent(this, Translate("That's all. Sorry for disrupting your nap.<LINE>"+
				"Have a good sleep, little messenger."), dialogBox, 0, 80+linger));
			base.AddTextEvents(dialogBox);
		}
		public int linger;
	}
}
