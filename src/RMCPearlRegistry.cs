/*
 * Registers a custom data pearl type and realizes it as an orbitable pearl whose colour is chosen
 * when the palette is applied. RMCPearlRegistry hands the object type and pearl type, with no
 * conversation, to the base registry, and RealizeDataPearl builds an RMCPearl for each abstract
 * object. The two static IDs share the string "RMCPearl" but belong to different enum types.
 */
using System;
using System.Linq;
using UnityEngine;

namespace PorcupineCat
{
    public class RMCPearlRegistry : CustomOracleTx.CustomOraclePearlTx//inherit from pearl tx
    {
        public static AbstractPhysicalObject.AbstractObjectType RMCPearl = new("RMCPearl", true);
        public static DataPearl.AbstractDataPearl.DataPearlType DataPearl_RMC = new("RMCPearl", true);

        public RMCPearlRegistry() : base(RMCPearl, DataPearl_RMC, Conversation.ID.None)
        {
            
        }


        public override CustomOracleTx.CustomOrbitableOraclePearl RealizeDataPearl(AbstractPhysicalObject abstractPhysicalObject, World world)
        {
            return new RMCPearl(abstractPhysicalObject, world);
        }
    }

    public class RMCPearl : CustomOracleTx.CustomOrbitableOraclePearl
    {
        public RMCPearl(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world)
        {
        }

        //setting colors here
        public override void DataPearlApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            int colorIndex = UnityEngine.Random.Range(0,3);//random from 0-2
            // In story sessions the stored color of the abstract pearl replaces the random pick;
            // index 3 (white) is reachable only that way, and any index outside 0 to 3 keeps gray.
            if (rCam.room.world.game.IsStorySession)
            {
                colorIndex = ((this.abstractPhysicalObject as AbstractCustomOraclePearl).color);//abstractdatapearl
            }
            Color color = Color.gray;
            switch (colorIndex)
            {
                case 0:
                    color = new Color(0.01f, 0.01f, 0.01f);
                    break;
                case 1:
                    color = new Color(1f, 0.42352942f, 0.011764706f);
                    break;
                case 2:
                    color = new Color(0f, 0.2627451f, 0.42745098f);
                    break;
                case 3:
                    color = new Color(1f, 1f, 1f);
                    break;
            }
            this.darkness = 0f;
            this.color = color;
        }
    }
}
