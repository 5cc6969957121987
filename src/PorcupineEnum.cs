/*
 * Holds the mod's extensible enum values for oracle behaviour, a conversation, a test dream and a
 * menu scene, created together and removed together.
 */
using System;
namespace PorcupineCat
{
	internal static class PorcupineEnum
	{
		private static bool isReg = false;
		/// <summary>
		/// isReg makes repeated calls harmless: the values are created only on the first call, or
		/// on the first call after UnRegisterValues.
		/// </summary>
		public static void RegisterValues()
		{
			if(!isReg)
			{
				MeetPorcupine = new SSOracleBehavior.SubBehavior.SubBehavID("MeetPorcupine", true);
				MeetPorcupine_Init = new SSOracleBehavior.Action("MeetPorcupine_Init", true);
				MeetPorcupine_FirstTalk = new SSOracleBehavior.Action("MeetPorcupine_FirstTalk", true);
				MeetPorcupine_Throwout = new SSOracleBehavior.Action("MeetPorcupine_Throwout", true);
				MeetPorcupine_TendKill = new SSOracleBehavior.Action("MeetPorcupine_TendKill", true);
				MeetPorcupine_KillOnSight = new SSOracleBehavior.Action("MeetPorcupine_KillOnSight", true);


				Pebbles_Porcupine = new Conversation.ID("Pebbles_Porcupine",true);

				TestDream = new DreamsState.DreamID("Porcupine_TestDream", true);
				TestScene1 = new Menu.MenuScene.SceneID("TestScene1", true);
				isReg = true;
			}
		}
		/// <summary>
		/// Unregisters every value that RegisterValues created and clears isReg, so a later
		/// RegisterValues builds fresh ones; calling it before registering does nothing.
		/// </summary>
		public static void UnRegisterValues()
		{
			if(isReg)
			{
				MeetPorcupine.Unregister();
				MeetPorcupine_Init.Unregister();
				MeetPorcupine_FirstTalk.Unregister();
				MeetPorcupine_Throwout.Unregister();
				MeetPorcupine_TendKill.Unregister();
				MeetPorcupine_KillOnSight.Unregister();


				Pebbles_Porcupine.Unregister();

				TestDream.Unregister();
				TestScene1.Unregister();
				isReg = false;
			}
		}
		/// <summary>
		/// These fields stay null until RegisterValues runs, so code that uses them must run after
		/// it.
		/// </summary>
		public static SSOracleBehavior.SubBehavior.SubBehavID MeetPorcupine;
		public static SSOracleBehavior.Action MeetPorcupine_Init;
		public static SSOracleBehavior.Action MeetPorcupine_FirstTalk;
		public static SSOracleBehavior.Action MeetPorcupine_Throwout;//trample
		public static SSOracleBehavior.Action MeetPorcupine_TendKill;//Her ayes are upon you
		public static SSOracleBehavior.Action MeetPorcupine_KillOnSight;//These kind beasts are not allowed in my sight

		public static Conversation.ID Pebbles_Porcupine;
		public static DreamsState.DreamID TestDream;
		public static Menu.MenuScene.SceneID TestScene1;
	}
}
