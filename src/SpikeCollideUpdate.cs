/*
 * Keeps per-frame collision results in public fields and remembers the previous animation in
 * lastAnimation, so animation changes can be detected between calls. No cooldown applies, so each
 * call in which the speed and distance tests pass deals another hit, and one creature can take a
 * head hit and a body hit in the same call.
 */
using RWCustom;
using UnityEngine;

namespace PorcupineCat
{
    /// <summary>
    /// Each frame, boosts speed as a belly slide or rocket jump starts, then deals contact damage to
    /// any nearby living creature that is neither a Player nor a Scavenger.
    /// </summary>
    public class SpikeCollideUpdate : MonoBehaviour
    {
        public Player self;
        public Vector2 collideVel;
        public Vector2 collideVel2;
        public float collideDamage;
        public float collideDamage2;
        public float collideStun;
        public float collideStun2;
        public SoundID Headsmash;
        public SoundID Bodysmash;
        /// <summary>
        /// The animation seen on the previous call; comparing it with the current one detects the
        /// first frame of a slide or jump.
        /// </summary>
        public Player.AnimationIndex lastAnimation;

        public SpikeCollideUpdate(Player player)
        {
            self = player;
        }

        public void Update()
        {
            if (self == null || self.room == null) return;

            // Horizontal velocity is multiplied once, on the first frame of a belly slide or
            // rocket jump, so the boost does not compound while the animation lasts.
            if (self.animation == Player.AnimationIndex.BellySlide && lastAnimation != self.animation)
            {
                self.mainBodyChunk.vel.x *= 1.2f;
            }

            if (self.animation == Player.AnimationIndex.RocketJump && lastAnimation != self.animation)
            {
                self.mainBodyChunk.vel.x *= 1.05f;
            }
            lastAnimation = self.animation;

            // Dead creatures, Players and Scavengers are skipped below; every other realized
            // creature in the room is tested.
            foreach (AbstractCreature obj in self.room.abstractRoom.creatures)
            {
                if (obj.realizedCreature != null)
                {
                    Creature creature = obj.realizedCreature;
                    if (!(creature is Player) && !(creature is Scavenger) && !creature.dead)
                    {
                        // Relative velocities against the creature's first chunk and its main
                        // chunk drive the head test and the body test respectively.
                        collideVel = self.mainBodyChunk.vel - creature.firstChunk.vel;
                        collideVel2 = self.mainBodyChunk.vel - creature.mainBodyChunk.vel;
                        // Damage is 0.01 per unit of relative speed above 15; after clamping to
                        // 1–10 it stays at 1 until the speed passes 115, so a speed of 25 gives
                        // 0.1, which becomes 1.
                        collideDamage = 0.01f * (collideVel.magnitude - 15);
                        collideDamage2 = 0.01f * (collideVel2.magnitude - 15);
                        // Stun is speed plus 30 for the head and plus 10 for the body, clamped to
                        // 50–100, so a speed of 25 gives 55 and 50.
                        collideStun = collideVel.magnitude + 30;
                        collideStun2 = collideVel2.magnitude + 10;

                        // The head hit needs more than 20 of relative speed and the first chunk
                        // within 20 units of the player's main chunk.
                        if (collideVel.magnitude > 20f && Custom.DistLess(self.mainBodyChunk.pos, creature.firstChunk.pos, 20f))
                        {
                            // Lizards get the shell-bounce sound; the damage is the same for every
                            // creature type.
                            if (creature is Lizard)
                            {
                                Headsmash = SoundID.Spear_Bounce_Off_Creauture_Shell;
                            }

                            else
                            {
                                Headsmash = SoundID.Spear_Stick_In_Creature;
                            }
                            self.room.PlaySound(Headsmash, self.mainBodyChunk);
                            // The knock-back points along flipDirection with 10 horizontally and
                            // an integer vertical value from -3 to 2, since the int overload of
                            // Random.Range excludes its upper bound.
                            creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 10, UnityEngine.Random.Range(-3, 3)), creature.firstChunk, null, Creature.DamageType.Stab, Mathf.Clamp(collideDamage, 1f, 10f), Mathf.Clamp(collideStun, 50f, 100f));
                            Debug.Log("Hit head!");
                        }

                        // The body check uses a 30-unit radius and the second damage and stun pair.
                        Bodysmash = SoundID.Spear_Stick_In_Creature;
                        if (collideVel2.magnitude > 20f && Custom.DistLess(self.mainBodyChunk.pos, creature.mainBodyChunk.pos, 30f))
                        {
                            self.room.PlaySound(Bodysmash, self.mainBodyChunk);
                            creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 10, UnityEngine.Random.Range(-3, 3)), creature.mainBodyChunk, null, Creature.DamageType.Stab, Mathf.Clamp(collideDamage2, 1f, 10f), Mathf.Clamp(collideStun2, 50f, 100f));
                            Debug.Log("Hit mainbody chunk!");
                        }
                    }
                }
            }

        }
    }
}
