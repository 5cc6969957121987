/*
 * Registers a data pearl type and realizes it as CAMPearl objects. Their palette color comes from
 * an index, either stored on the abstract pearl in story sessions or drawn at random.
 */
using MoreSlugcats;

using RWCustom;
using UnityEngine;

using CustomOracleTx;




namespace PorcupineCat
{
	public class CAMPearlRegistry : CustomOraclePearlTx
	{
		public static AbstractPhysicalObject.AbstractObjectType CAMPearl = new AbstractPhysicalObject.AbstractObjectType("CAMPearl", true);
		public static DataPearl.AbstractDataPearl.DataPearlType DataPearl_CAM = new DataPearl.AbstractDataPearl.DataPearlType("CAMPearl", true);

		public CAMPearlRegistry() : base(CAMPearl, DataPearl_CAM, Conversation.ID.None)
        {


        }


        public override CustomOrbitableOraclePearl RealizeDataPearl(AbstractPhysicalObject abstractPhysicalObject, World world)
		{
			return new CAMPearl(abstractPhysicalObject, world);
		}
	}


	public class CAMPearl : CustomOrbitableOraclePearl
	{
		public CAMPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
		{
		}

		public override void DataPearlApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
		{
			// Range over ints excludes the upper bound, so the random index is 0 to 2.
			int colorIndex = UnityEngine.Random.Range(0, 3);
			if (rCam.room.world.game.IsStorySession)
			{
				colorIndex = (abstractPhysicalObject as CustomOrbitableOraclePearl.AbstractCustomOraclePearl).color;
			}
			Color color = Color.gray;
			switch (colorIndex)
			{
				case 0:
					color = new Color(0.01f, 0.01f, 0.01f);
					break;
				case 1:
					color = new Color(1f, 0.61960787f, 0.69803923f);
					break;
				case 2:
					color = new Color(0.42745098f, 0f, 0.2627451f);
					break;
				// Reachable only through a stored color of 3; any other unmatched index leaves
				// gray.
				case 3:
					color = new Color(0.59607846f, 0f, 0.1254902f);
					break;
			}
			// Darkness is cleared each time the palette is applied.
			darkness = 0f;
			base.color = color;
		}
	}
}
