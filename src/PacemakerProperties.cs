/*
 * Item rules for the Pacemaker: players cannot throw it, and scavengers rate it 20 to collect or
 * pick up as a weapon but 0 to use.
 */
using Fisobs.Properties;
using System.Linq;

namespace PorcupineCat;

public class PacemakerProperties : ItemProperties
{
    public override void Throwable(Player player, ref bool throwable)
    {
        throwable = false;
    }
    public override void ScavCollectScore(Scavenger scavenger, ref int score)
    {
        score = 20;
    }
    public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
    {
        score = 20;
    }
    public override void ScavWeaponUseScore(Scavenger scav, ref int score)
    {
        score = 0;
    }
    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        // If any grasp already holds a Pacemaker, a second one cannot be grabbed; the ?. skips
        // empty grasps, so a free player grabs one with one hand.
        if (player.grasps.Any(g => g?.grabbed is Pacemaker))
        {
            grabability = Player.ObjectGrabability.CantGrab;
        }
        else
        {
            grabability = Player.ObjectGrabability.OneHand;
        }
    }
}
