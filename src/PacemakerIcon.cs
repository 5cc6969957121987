/*
 * Sandbox icon for the Pacemaker: always a white sprite, with data holding the hue times 1000
 * truncated to an int, so hue 0.25 gives 250.
 */
using Fisobs.Core;
using UnityEngine;

namespace PorcupineCat;

public class PacemakerIcon : Icon {
    public override int Data(AbstractPhysicalObject apo) => apo is AbstractPacemaker pacemaker ? (int)(pacemaker.hue * 1000) : 0;
    public override Color SpriteColor(int data) => Color.white;
    public override string SpriteName(int data) => "icon_Pacemaker";
}
