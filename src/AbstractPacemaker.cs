/*
 * Abstract, saveable form of the Pacemaker item. It holds colour, scale and damage values and
 * saves them as five fields separated by semicolons, in the order that PacemakerFisob.Parse reads
 * back.
 */
using Fisobs.Core;
using UnityEngine;

namespace PorcupineCat;

public class AbstractPacemaker : AbstractPhysicalObject {
    public float hue;
    public float saturation;
    public float scaleX;
    public float scaleY;
    public float damage;
    public AbstractPacemaker(World world, WorldCoordinate pos, EntityID ID) : base(world, PacemakerFisob.Pacemaker, null, pos, ID)
    {
        scaleX = 1;
        scaleY = 1;
        saturation = 0.5f;
        hue = 1f;
    }
    public override void Realize()
    {
        base.Realize();

        // A Pacemaker is built only if base.Realize left none, centred on this object's tile with
        // zero velocity.
        if (realizedObject == null)
            realizedObject = new Pacemaker(this, this.Room.realizedRoom.MiddleOfTile(this.pos.Tile), Vector2.zero);
    }
    public override string ToString()
    {
        return this.SaveToString($"{hue};{saturation};{scaleX};{scaleY};{damage}");
    }
}
