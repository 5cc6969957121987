/*
 * Defines a custom oracle "CAM" that loads in room HR_AI and inherits SL's oracle identity, with
 * its own pearl registry, graphics and behaviour. When its room loads, it installs the behaviour
 * and marbles, sets the room's gravity, switches off the room's anti-gravity effect and gives the
 * oracle an arm.
 */
using CustomOracleTx;
using RWCustom;
using UnityEngine;

using MoreSlugcats;

namespace PorcupineCat;

public class CAMOracleRegister : CustomOracleTx.CustomOracleTx
{
	public override string LoadRoom => "HR_AI";
	public static Oracle.OracleID CAMOracle = new("CAM", true);
	public override Oracle.OracleID OracleID => CAMOracle;
	public override Oracle.OracleID InheritOracleID => Oracle.OracleID.SL;
	public Vector2 startPos = new Vector2(500f, 500f);
	public static float CAMTalkPitch = 1.5f;

	public CAMOracleRegister()
	{
		base.gravity = 0.9f;
		startPos = new(500f, 500f);
		this.pearlRegistry = new CAMPearlRegistry();
		CustomOraclePearlRx.ApplyTreatment(this.pearlRegistry);
	}
	public override OracleGraphics InitCustomOracleGraphic(PhysicalObject ow)
	{
		return new CAMOracleGraphics(ow);
	}

	public override void LoadBehaviourAndSurroundings(ref Oracle oracle, Room room)
	{
		oracle.oracleBehavior = new CAMOracleBehaviour(oracle);
		oracle.SetUpMarbles();
		room.gravity = this.gravity;
		// Only the first AntiGravity in the update list is switched off. It is turned off because
		// otherwise it could override the gravity set just above.
		for (int i = 0; i < room.updateList.Count; i++)
		{
			if (room.updateList[i] is AntiGravity)
			{
				(room.updateList[i] as AntiGravity).active = false;
				break;
			}
		}
		oracle.arm = new Oracle.OracleArm(oracle);
		Debug.Log("Successfully load behaviours and surroundings!");
	}
}
