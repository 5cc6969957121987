using UnityEngine;

using BepInEx;
using MonoMod.RuntimeDetour;
using System.Security.Permissions;
using System.Security;
using CustomOracleTx;
using static CustomOracleTx.CustomOracleBehaviour;

using MoreSlugcats;
using On;
using RWCustom;


namespace PorcupineCat
{
    /// <summary>
    /// Registers the RMC oracle, which loads in room RMC_AI and takes its base setup from the
    /// SS oracle.
    /// </summary>
    public class RMCOracleRegister : CustomOracleTx.CustomOracleTx
    {
        public override string LoadRoom => "RMC_AI";
        public static Oracle.OracleID RMCOracle = new Oracle.OracleID("RMC", true);
        /// <summary>
        /// Pitch multiplier for this oracle's voice.
        /// </summary>
        public static float RMCTalkPitch = 1.5f;
        public override Oracle.OracleID OracleID => RMCOracle;
        public override Oracle.OracleID InheritOracleID => Oracle.OracleID.SS;
        public Vector2 startPos = new Vector2(600f, 600f);
        public RMCOracleRegister() : base()
        {
            this.gravity = 0.7f;
            this.startPos = new Vector2(600f, 600f);
            this.pearlRegistry = new RMCPearlRegistry();
            // The pearl registry is created and treated during construction, so its types exist
            // before any room loads.
            CustomOraclePearlRx.ApplyTreatment(this.pearlRegistry);
        }

        public override OracleGraphics InitCustomOracleGraphic(PhysicalObject ow)
        {
            return new RMCOracleGraphics(ow);
        }


        public override void LoadBehaviourAndSurroundings(ref Oracle oracle, Room room)
        {
            base.LoadBehaviourAndSurroundings(ref oracle, room);
            oracle.oracleBehavior = new RMCOracleBehaviour(oracle);
            oracle.SetUpMarbles();
            // Room gravity is set to the 0.7 set in the constructor after base setup so it wins.
            // Only the first AntiGravity is turned off, so the lowered gravity holds.
            room.gravity = this.gravity;
            for (int i = 0; i < room.updateList.Count; i++)
            {
                if (room.updateList[i] is AntiGravity)
                {
                    (room.updateList[i] as AntiGravity).active = false;
                    break;
                }
            }
            // The arm is rebuilt after the behaviour and marbles are created.
            oracle.arm = new Oracle.OracleArm(oracle);
        }

    }
}
