/*
 * Makes the spikes hurt creatures that touch the player. InRange reports whether any non-Player
 * creature chunk is within reach and on the spiked side, and Update applies at most one hit per
 * call, gated by a two-second timer. Both use the same reach test: three 15-unit circles centred
 * on the main chunk and 15 units to either side, forming a horizontal strip. The spiked side
 * depends on posture: above the player when crawling, sliding or rocket-jumping; behind the player
 * when running on the ground; any side otherwise.
 */
using RWCustom;
using UnityEngine;

namespace PorcupineCat
{
    public class SpikeDefenceUpdate : MonoBehaviour
    {
        public Player self;
        /// <summary>
        /// Slugcat name registered as "PorcupineCat"; the false argument means no new ExtEnum entry
        /// is registered.
        /// </summary>
        public static readonly SlugcatStats.Name PorcupineName = new SlugcatStats.Name("PorcupineCat", false);
        /// <summary>
        /// Seconds accumulated since the last landed hit; Update resets it to 0 on each hit.
        /// </summary>
        private float timeSinceHit;

        public SpikeDefenceUpdate(Player player)
        {
            self = player;
        }
        /// <summary>
        /// Returns at the first chunk inside the strip, so a chunk on the wrong side gives false
        /// even if a later chunk would give true.
        /// </summary>
        public bool InRange()
        {
            Vector2 pos = self.mainBodyChunk.pos;

            if (self == null || self.room == null) return false;

            if (self.room.abstractRoom.creatures == null) return false;

            foreach (AbstractCreature obj in self.room.abstractRoom.creatures)
            {
                if (obj.realizedCreature != null)
                {
                    Creature creature = obj.realizedCreature;
                    // Unlike Update, this check also counts Scavengers and dead creatures; only
                    // Players are excluded.
                    if (!(creature is Player))
                    {
                        foreach (BodyChunk chunk in creature.bodyChunks)
                        {
                            // Crawling, belly-sliding and rocket-jumping share one rule: the chunk
                            // must be above the player's main chunk.
                            if (self.bodyMode == Player.BodyModeIndex.Crawl || self.animation == Player.AnimationIndex.BellySlide || self.animation == Player.AnimationIndex.RocketJump)
                            {
                                if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                {
                                    // A chunk at or below the player's height counts as out of
                                    // range, since y grows upward.
                                    if (pos.y >= chunk.pos.y) return false;
                                    return true;
                                }
                            }
                            else if (self.bodyMode == null && self.canJump > 0 && self.input[0].x != 0 && self.animation != Player.AnimationIndex.Roll)
                            {
                                // This branch covers ground movement with no body mode, jump
                                // allowance left, horizontal input and no roll; the chunk must lie
                                // behind the facing direction.
                                if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                {
                                    // Facing right, a hit needs the chunk strictly to the left,
                                    // and facing left strictly to the right.
                                    if (self.flipDirection > 0)
                                    {
                                        if (pos.x <= chunk.pos.x) return false;
                                        return true;
                                    }
                                    else
                                    {
                                        if (pos.x >= chunk.pos.x) return false;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // In every other posture, any chunk inside the strip counts.
                                if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // No creature in the room had a chunk inside the strip.
            return false;
        }

        /// <summary>
        /// Applies spike damage to at most one creature chunk per call, after enough time has built
        /// up in timeSinceHit.
        /// </summary>
        public void Update()
        {
            if (self == null || self.room == null) return;
            Vector2 pos = self.mainBodyChunk.pos;

            // Set when a hit lands, so the outer creature loop stops on its next pass.
            bool isBreak = false;
            // timeSinceHit grows once per frame, so the 2-second gate is the same in any room.
            timeSinceHit += Time.deltaTime;

            // When a hit lands, the inner break leaves the chunk loop, and isBreak stops this loop
            // at its next iteration, so only one creature is hit per call.
            foreach (AbstractCreature obj in self.room.abstractRoom.creatures)
            {
                if (isBreak)
                {
                    break;
                }

                if (obj.realizedCreature != null)
                {
                    Creature creature = obj.realizedCreature;

                    // Players and Scavengers are never hurt by the spikes, and dead creatures are
                    // skipped as well.
                    bool isSlugger = creature is Player || creature is Scavenger;

                    if (!isSlugger)
                    {
                        if (!creature.dead)
                        {
                            foreach (BodyChunk chunk in creature.bodyChunks)
                            {
                                // The gate is measured in seconds via Time.deltaTime; at 40 frames
                                // a second, at least 80 frames pass between hits.
                                if (timeSinceHit >= 2f)
                                {
                                    // Same posture split as InRange, but each in-range chunk on
                                    // the spiked side also picks a damage tier from the creature
                                    // type.
                                    if (self.bodyMode == Player.BodyModeIndex.Crawl || self.animation == Player.AnimationIndex.BellySlide || self.animation == Player.AnimationIndex.RocketJump)
                                    {
                                        if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                        {
                                            // A chunk at or below the player ends the whole
                                            // Update, so the remaining creatures are not checked
                                            // in this call and timeSinceHit keeps counting.
                                            if (pos.y >= chunk.pos.y) return;

                                            // Small prey, including small centipedes, dies
                                            // outright instead of taking damage.
                                            if (creature is Fly || creature is LanternMouse || creature is Spider || creature is VultureGrub || creature is TubeWorm || creature is Leech || creature is Hazer || creature is NeedleWorm || (creature is Centipede && (creature as Centipede).Small))
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                creature.Die();
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                            else if (creature is Cicada || creature is JetFish || creature is BigSpider || creature is DropBug)
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                // Mid-sized creatures take 0.8 stab damage with a
                                                // fixed stun of 10.
                                                creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.8f, 10f);
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                            else
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                // Everything else takes only 0.05 damage and a
                                                // random stun of 10 to 30 in this posture, and 10 to
                                                // 40 in the other two.
                                                creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.05f, UnityEngine.Random.Range(10f, 30f));
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                        }

                                    }
                                    else if (self.bodyMode == null && self.canJump > 0 && self.input[0].x != 0 && self.animation != Player.AnimationIndex.Roll)
                                    {
                                        // Running on the ground, the chunk must be behind the
                                        // player, mirroring the facing test in InRange.
                                        if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                        {
                                            if (self.flipDirection > 0)
                                            {
                                                // A chunk level with or in front of the player ends
                                                // the whole Update, just as the height check does in
                                                // the crawl branch.
                                                if (pos.x <= chunk.pos.x) return;

                                                // && binds tighter than ||, so this matches the
                                                // parenthesised Centipede test used in the other
                                                // branches.
                                                if (creature is Fly || creature is LanternMouse || creature is Spider || creature is VultureGrub || creature is TubeWorm || creature is Leech || creature is Hazer || creature is NeedleWorm || creature is Centipede && (creature as Centipede).Small)
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    creature.Die();
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                                else if (creature is Cicada || creature is JetFish || creature is BigSpider || creature is DropBug)
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.8f, 10f);
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                                else
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    // The wider stun range of 10 to 40 applies to both
                                                    // facing directions and to the fallback posture.
                                                    creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.05f, UnityEngine.Random.Range(10f, 40f));
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // Facing left, a chunk at or to the left of the
                                                // player ends the whole Update without a hit.
                                                if (pos.x >= chunk.pos.x) return;

                                                if (creature is Fly || creature is LanternMouse || creature is Spider || creature is VultureGrub || creature is TubeWorm || creature is Leech || creature is Hazer || creature is NeedleWorm || (creature is Centipede && (creature as Centipede).Small))
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    creature.Die();
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                                else if (creature is Cicada || creature is JetFish || creature is BigSpider || creature is DropBug)
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.8f, 10f);
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                                else
                                                {
                                                    self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                    creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.05f, UnityEngine.Random.Range(10f, 40f));
                                                    isBreak = true;
                                                    timeSinceHit = 0;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In the fallback posture there is no side check; any
                                        // chunk inside the strip is hit once the timer allows it.
                                        if (Custom.DistLess(pos, chunk.pos, 15f) || Custom.DistLess(pos + new Vector2(15f, 0f), chunk.pos, 15f) || Custom.DistLess(pos - new Vector2(15f, 0f), chunk.pos, 15f))
                                        {
                                            if (creature is Fly || creature is LanternMouse || creature is Spider || creature is VultureGrub || creature is TubeWorm || creature is Leech || creature is Hazer || creature is NeedleWorm || (creature is Centipede && (creature as Centipede).Small))
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                creature.Die();
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                            else if (creature is Cicada || creature is JetFish || creature is BigSpider || creature is DropBug)
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.8f, 10f);
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                            else
                                            {
                                                self.room.PlaySound(SoundID.Rock_Hit_Creature, self.mainBodyChunk.pos, 0.5f, 1f);
                                                // After this hit, the timer restarts, so the next
                                                // spike hit needs another two seconds to build up.
                                                creature.Violence(self.mainBodyChunk, new Vector2(self.flipDirection * 5, UnityEngine.Random.Range(-3, 3)), chunk, null, Creature.DamageType.Stab, 0.05f, UnityEngine.Random.Range(10f, 40f));
                                                isBreak = true;
                                                timeSinceHit = 0;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
