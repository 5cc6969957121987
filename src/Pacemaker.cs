/*
 * Physical Pacemaker item: a Weapon subclass with one body chunk. Update sets a looping sound from
 * its speed and floor contact. A hit by another weapon passes its momentum to the holder, stops it
 * and throws sparks. It is drawn as two stacked bubble sprites in the Items container.
 * AbstractPacemaker.Realize creates it, and PacemakerProperties tells players it cannot be thrown.
 */
using System;

namespace PorcupineCat;

using RWCustom;
using UnityEngine;

public class Pacemaker : Weapon
{
    public AbstractPhysicalObject Abstr { get; }

    public Pacemaker(AbstractPhysicalObject abstr, Vector2 pos, Vector2 vel):
        base(abstr, abstr.world)
    {
        Abstr = abstr;
        bodyChunks = new BodyChunk[1];
        // The only chunk has radius 5 and mass 0.15. That mass also scales the velocity that
        // HitByWeapon hands to a holder.
        bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), 5f, 0.15f);
        bodyChunkConnections = new PhysicalObject.BodyChunkConnection[0];
        airFriction = 0.999f;
        gravity = 1.3f;
        bounce = 0.4f;
        surfaceFriction = 0.4f;
        collisionLayer = 2;
        waterFriction = 0.98f;
        buoyancy = 0.1f;
        base.firstChunk.loudness = 9f;
        tailPos = base.firstChunk.pos;
        // The loop follows the first chunk, and Update picks its sound and volume anew each tick.
        soundLoop = new ChunkDynamicSoundLoop(this.firstChunk);
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        // The sound is cleared every tick, so the loop stays silent unless the speed check below
        // picks a sound.
        soundLoop.sound = SoundID.None;
        // Above speed 5 a sound plays: the marble hit when the chunk touches the floor (contact y
        // below zero), otherwise the through-air loop. Volume maps speeds 2 to 10 onto 0 to 1, so
        // speed 6 gives 0.5 and anything from 10 up gives 1.
        if (firstChunk.vel.magnitude > 5f)
        {
            if (firstChunk.ContactPoint.y < 0)
            {
                soundLoop.sound = SoundID.SS_AI_Marble_Hit_Floor;
            }
            else
            {
                soundLoop.sound = SoundID.Rock_Through_Air_LOOP;
            }
            soundLoop.Volume = Mathf.InverseLerp(2f, 10f, base.firstChunk.vel.magnitude);
        }
        soundLoop.Update();

        if (firstChunk.ContactPoint.y != 0)
        {
            // While touching floor or ceiling, spin eases toward five times the horizontal speed
            // as (2·old + 5·vx)/3. For example, 0 with vx 3 becomes 5.
            this.rotationSpeed = (this.rotationSpeed * 2f + base.firstChunk.vel.x * 5f) / 3f;
        }
    }

    public void HitEffect(Vector2 impactVelocity)
    {
        // Integer Random.Range excludes its upper bound, so each hit gives 2 to 4 sparks.
        int sparkCount = UnityEngine.Random.Range(2, 5);
        for (int i = 0; i < sparkCount; i++)
        {
            Vector2 pos = base.firstChunk.pos + Custom.DegToVec(UnityEngine.Random.value * 360f) * 5f * UnityEngine.Random.value;
            // The two negations cancel, so each spark carries 0.1 of the impact velocity along the
            // hit direction, plus a random direction scaled by 0.2 to 0.4 of the impact speed.
            Vector2 vel = -impactVelocity * -0.1f + Custom.DegToVec(UnityEngine.Random.value * 360f) * Mathf.Lerp(0.2f, 0.4f, UnityEngine.Random.value) * impactVelocity.magnitude;
            room.AddObject(new Spark(pos, vel, new Color(1f, 1f, 1f), null, 10, 170));
        }
        this.room.PlaySound(SoundID.SS_AI_Marble_Hit_Floor, 1f, 1f, 1f);
        room.AddObject(new StationaryEffect(base.firstChunk.pos, new Color(1f, 1f, 1f), null, StationaryEffect.EffectType.FlashingOrb));
    }

    public override void HitByWeapon(Weapon weapon)
    {
        base.HitByWeapon(weapon);
        if (grabbedBy.Count > 0)
        {
            Creature grabber = grabbedBy[0].grabber;
            // The velocity is read after the base handling and scaled by this chunk's mass over
            // the grabber's first chunk mass. For example, velocity (10,0), mass 0.15 and grabber
            // mass 0.5 add (3,0) to the grabber.
            Vector2 addVel = base.firstChunk.vel * base.firstChunk.mass / grabber.firstChunk.mass;
            grabber.firstChunk.vel += addVel;
        }
        // The item then stops dead, so HitEffect takes its direction from the striking weapon's
        // velocity instead.
        base.firstChunk.vel = Vector2.zero;
        HitEffect(weapon.firstChunk.vel);
    }

    public override void PickedUp(Creature upPicker)
    {
        room.PlaySound(SoundID.Slugcat_Pick_Up_Rock, this.firstChunk);
    }

    public override void Thrown(Creature thrownBy, Vector2 thrownPos, Vector2? firstFrameTraceFromPos, IntVector2 throwDir, float frc, bool eu)
    {
        base.Thrown(thrownBy, thrownPos, firstFrameTraceFromPos, throwDir, frc, eu);
        this.room?.PlaySound(SoundID.Slugcat_Throw_Rock, this.firstChunk);
    }

    public override void TerrainImpact(int chunk, IntVector2 direction, float speed, bool firstContact)
    {
        base.TerrainImpact(chunk, direction, speed, firstContact);
        // Only impacts faster than 10 add a quiet, high-pitched marble sound on top of the base
        // terrain handling.
        if (speed > 10f)
        {
            this.room.PlaySound(SoundID.SS_AI_Marble_Hit_Floor, base.firstChunk.pos, 0.35f, 2f);
        }
    }
    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        // Sprite 0 is a dark bubble at scale 0.6 and sprite 1 a smaller orange one. Sprite 1 is
        // added to the container second, so it draws on top.
        sLeaser.sprites = new FSprite[2];
        sLeaser.sprites[0] = new FSprite("LizardBubble0", true);
        sLeaser.sprites[0].scale = 0.6f;
        sLeaser.sprites[0].color = new Color(0.02f, 0.01f, 0.01f);
        sLeaser.sprites[1] = new FSprite("LizardBubble6", true);
        sLeaser.sprites[1].scale = 0.35f;
        sLeaser.sprites[1].alpha = 1;
        sLeaser.sprites[1].color = new Color(1f, 0.42352942f, 0.011764706f);
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        // The position is interpolated between the last and current chunk position by timeStacker,
        // then shifted into camera space.
        sLeaser.sprites[0].x = Mathf.Lerp(base.firstChunk.lastPos.x, base.firstChunk.pos.x, timeStacker) - camPos.x;
        sLeaser.sprites[0].y = Mathf.Lerp(base.firstChunk.lastPos.y, base.firstChunk.pos.y, timeStacker) - camPos.y;
        // The loop covers index 1 only and copies sprite 0's position, so both sprites stay
        // centred together.
        for (int i = 1; i < 2; i++)
        {
            sLeaser.sprites[i].x = sLeaser.sprites[0].x;
            sLeaser.sprites[i].y = sLeaser.sprites[0].y;
        }
        // The sprites are removed once the item is slated for deletion or is no longer in the
        // camera's room.
        if (base.slatedForDeletetion || this.room != rCam.room)
            sLeaser.CleanSpritesAndRemove();
    }
    /// <summary>
    /// Left empty: the colours fixed in InitiateSprites are not changed by the room palette.
    /// </summary>
    public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {

    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        // newContatiner is not read; both sprites always go into the camera's Items container.
        rCam.ReturnFContainer("Items").AddChild(sLeaser.sprites[0]);
        rCam.ReturnFContainer("Items").AddChild(sLeaser.sprites[1]);
    }


}
