/*
 * Tracks a slugcat's heart condition, one step per Update call. Each call first decides whether
 * the player counts as having the regulator: swallowed, held, inside one of three named rooms, or
 * dreaming. Without it, HeartFailureProgress climbs by one and, when MSC is active, slows, stuns
 * and finally kills the player. With it, failure eases back toward zero while SicknessCount rises
 * with movement and falls at rest, against a faint limit set by the story cycle number. Near that
 * limit the player is exhausted, hears a heartbeat, and the nested DizzyEffect darkens the room by
 * reading SicknessProgress and FaintEdge each draw.
 */
using RWCustom;
using System;
using System.Runtime.ConstrainedExecution;
using UnityEngine;
using static PorcupineFeatures.PluginAndHooks;

namespace PorcupineCat
{
    public class PacemakerUpdate : MonoBehaviour
    {
        /// <summary>
        /// The player whose heart state this object drives; Update does nothing while it or its
        /// room is null.
        /// </summary>
        public Player self;
        public int playergrasps;
        public float currentJumpBoost;
        public readonly bool IsPorcupine;
        /// <summary>
        /// Stage 0 to 4, picked from the save's cycle number and used only to size faintMoment.
        /// </summary>
        public int SicknessLv;
        /// <summary>
        /// Recomputed from scratch on every Update call, so dropping or spitting out the regulator
        /// takes effect on the next call.
        /// </summary>
        public bool withPacemaker = false;
        /// <summary>
        /// Counts calls spent without the regulator, so it reaches 400, the death point in the MSC
        /// block, after 400 such calls.
        /// </summary>
        public float HeartFailureProgress = 0f;
        /// <summary>
        /// Movement load while the regulator is present; it rises by one per moving call and falls
        /// by 2 or 4 per idle call.
        /// </summary>
        public int SicknessCount = 0;
        public SoundID heartbeat;
        /// <summary>
        /// Seconds left before the heartbeat sound may play again, reduced by Time.deltaTime.
        /// </summary>
        public float cooldown;
        /// <summary>
        /// Load at which the player faints; DizzyEffect reads it through FaintEdge.
        /// </summary>
        public int faintMoment;
        /// <summary>
        /// Room the current DizzyEffect was added to, so a room change can be detected and the
        /// effect removed.
        /// </summary>
        public Room currentRoom;

        /// <summary>
        /// Null whenever no dizzy overlay is active; it is created and destroyed only inside
        /// Update.
        /// </summary>
        public DizzyEffect dizzyEffect;

        /// <summary>
        /// Set together with dizzyEffect's creation and cleared when it is removed.
        /// </summary>
        public bool dizzyInit = false;

        public PacemakerUpdate(Player player)
        {
            self = player;
            // IsPorcupine ends up holding the return value of TryGet, because the assignment runs
            // after the out argument is written.
            IsPorcupine = SpikeDefence.TryGet(self, out IsPorcupine);
        }

        /// <summary>
        /// Read-only view of SicknessCount for DizzyEffect, which computes its alpha from it.
        /// </summary>
        public int SicknessProgress
        {
            get
            {
                return SicknessCount;
            }
        }

        /// <summary>
        /// Read-only view of faintMoment, used with SicknessProgress to decide how dark the overlay
        /// is.
        /// </summary>
        public int FaintEdge
        {
            get { return faintMoment; }
        }

        public void Update()
        {
            if (self == null || self.room == null) return;

            // Only checks that the room's object list exists; when it is null, the else branch
            // repeats the empty-hands test.
            bool IsObject =
                self.room.physicalObjects is not null;
            bool IsGrasps =
                self.grasps is not null &&
                (self.grasps[0] != null || self.grasps[1] != null);
            // True only when the swallowed object is an AbstractPacemaker.
            bool IsInStomach =
                self.objectInStomach != null && self.objectInStomach is AbstractPacemaker;

            //もしRoomを知覚していたら
            if (IsObject)
            {
                // With both hands empty, the regulator counts if swallowed, inside any of the
                // three named rooms, or during a dream.
                if (!IsGrasps)
                {
                    //胃を確認する。
                    if (IsInStomach)
                    {
                        withPacemaker = true;
                    }
                    //そうでなければ、
                    else if (self.room.abstractRoom.name == "RMC_AI") withPacemaker = true;
                    else if (self.room.abstractRoom.name == "RMC_D01") withPacemaker = true;
                    else if (self.room.abstractRoom.name == "SB_L01") withPacemaker = true;
                    else if (self.DreamState) withPacemaker = true;

                    //そうでなければ、
                    else
                    {
                        withPacemaker = false;
                    }
                }
                //そうでなければ（手持ちがあるなら）、
                else
                {
                    //片手のみに心拍調整器を持っているなら
                    bool IsLeft =
                        self.grasps[0] != null &&
                        self.grasps[1] == null &&
                        self.grasps[0].grabbed is Pacemaker;
                    // These tests read grasps[0] and grasps[1] directly, so they assume the grasps
                    // array has at least two slots.
                    bool IsRight =
                        self.grasps[0] == null &&
                        self.grasps[1] != null &&
                        self.grasps[1].grabbed is Pacemaker;
                    //両手に持っているなら
                    bool IsBoth =
                        self.grasps[0] != null &&
                        self.grasps[1] != null &&
                        (self.grasps[0].grabbed is Pacemaker ||
                        self.grasps[1].grabbed is Pacemaker);

                    // While anything is held, the named rooms and the dream state no longer count;
                    // only a held or swallowed regulator does.
                    if (IsLeft || IsRight || IsBoth)
                    {
                        withPacemaker = true;
                    }
                    //そうでなければ、
                    else if (IsInStomach)
                    {
                        withPacemaker = true;
                    }
                    //そうでなければ、
                    else
                    {
                        withPacemaker = false;
                    }
                }
            }
            //そうでなければ、
            else
            {
                //胃を確認する。
                if (IsInStomach)
                {
                    withPacemaker = true;
                }
                //そうでなければ、
                else if (self.room.abstractRoom.name == "RMC_AI") withPacemaker = true;
                else if (self.room.abstractRoom.name == "RMC_D01") withPacemaker = true;
                else if (self.room.abstractRoom.name == "SB_L01") withPacemaker = true;
                else if (self.DreamState) withPacemaker = true;

                //そうでなければ、
                else withPacemaker = false;
            }

            // Without the regulator only the failure counter moves; SicknessCount and the dizzy
            // overlay are left as they were.
            if (!withPacemaker)
            {
                HeartFailureProgress++;
            }
            else
            {
                // LerpAndTick moves 10% of the way to zero, then steps at most 0.01 further, so
                // 200 becomes about 180 on the next call and reaches zero only gradually.
                HeartFailureProgress = Custom.LerpAndTick(HeartFailureProgress, 0, 0.1f, 0.01f);

                //胚・卵/魚ない期, C1-5
                if (self.room.game.GetStorySession.saveState.cycleNumber < 5) SicknessLv = 0;
                //幼体期, C6-10
                else if (self.room.game.GetStorySession.saveState.cycleNumber < 10)
                {
                    SicknessLv = 1;
                }
                //若齢期, C11-15
                else if (self.room.game.GetStorySession.saveState.cycleNumber < 15)
                {
                    SicknessLv = 2;
                }
                //C16-25
                else if (self.room.game.GetStorySession.saveState.cycleNumber < 25)
                {
                    SicknessLv = 3;
                }
                //後期、C26以後
                else
                {
                    SicknessLv = 4;
                }

                // Stage 0 uses a divisor of 0.5, so the limits run 2000, 1000, 500, 333 and 250;
                // on cycle 12, SicknessLv is 2 and faintMoment is 500.
                faintMoment = (int)(1000 / (SicknessLv == 0 ? 0.5 : SicknessLv));

                // The overlay starts 150 below the faint limit, e.g. above 350 when faintMoment is
                // 500.
                if (SicknessCount > faintMoment - 150)
                {
                    if (dizzyEffect == null)
                    {
                        dizzyEffect = new DizzyEffect(this, self.room);
                        self.room.AddObject(dizzyEffect);
                        currentRoom = self.room;
                        dizzyInit = true;
                    }

                    // Leaving the room or curling up to sleep removes the overlay; while the count
                    // stays high, the next call creates a fresh one in the current room.
                    if (currentRoom != self.room || self.sleepCurlUp > 0)
                    {
                        dizzyEffect.Destroy();
                        dizzyEffect = null;
                        dizzyInit = false;
                    }
                }
                else
                {
                    if (dizzyEffect != null)
                    {
                        dizzyEffect.Destroy();
                        dizzyEffect = null;
                    }
                    dizzyInit = false;
                }

                // Any held direction counts as movement; with none held, the idle branch lets the
                // count recover.
                if (self.input[0].x != 0 || self.input[0].y != 0)
                {
                    // Once the count has reached faintMoment, movement input leads to the stun
                    // branch instead of adding more load.
                    if (SicknessCount < faintMoment)
                    {
                        //のぼり棒 or トンネルで下方向に入力していたら
                        bool IsStop = (self.bodyMode == Player.BodyModeIndex.ClimbingOnBeam || self.bodyMode == Player.BodyModeIndex.CorridorClimb) && self.input[0].y < 0;
                        //気を失っているか、スタン中だったら
                        bool IsConInv = !self.Consious || self.bodyMode == Player.BodyModeIndex.Stunned;

                        //負荷が蓄積する時
                        if (
                            !IsStop &&
                            self.bodyMode != Player.BodyModeIndex.Crawl &&
                            !IsConInv)
                        {
                            SicknessCount++;
                        }
                        // The cooldown counts down in seconds, so the heartbeat plays at most
                        // once a second.
                        cooldown -= Time.deltaTime;

                        // Inside the warning band the player is forced breathless and exhausted,
                        // and the heartbeat is throttled by cooldown.
                        if (SicknessCount > faintMoment - 150)
                        {
                            self.aerobicLevel = 1f;
                            heartbeat = MoreSlugcats.MoreSlugcatsEnums.MSCSoundID.Ghost_Ping_Base;
                            if (cooldown <= 0)
                            {
                                self.room.PlaySound(heartbeat, 1, 0.7f, 1);
                                cooldown = 1;
                            }
                            self.exhausted = true;
                        }
                        else
                        {
                            if (heartbeat != null)
                            {
                                heartbeat = null;
                            }
                            self.exhausted = false;
                        }
                    }
                    else
                    {
                        // Every call with movement input at or past the limit re-applies 160 of
                        // deafness and a 400 stun; the count does not drop here, since only the
                        // idle branch lowers it.
                        self.deaf = 160;
                        self.Stun(400);
                    }
                }
                else
                {
                    // Recovery only runs above 3, so the count never goes negative; for example, 4
                    // drops to 0 while crawling and 5 drops to 3 otherwise.
                    if (SicknessCount > 3)
                    {
                        //クロール中なら倍
                        if (self.bodyMode == Player.BodyModeIndex.Crawl)
                        {
                            SicknessCount -= 4;
                        }
                        else SicknessCount -= 2;
                    }

                    // Exhaustion also holds at rest while the count is still inside the warning
                    // band.
                    if (SicknessCount > faintMoment - 150)
                    {
                        self.aerobicLevel = 1f;
                        self.exhausted = true;
                    }
                    else
                    {
                        self.exhausted = false;
                    }
                }
            }

            if (ModManager.MSC)
            {
                // slowMovementStun grows with failure, e.g. 160 frames of failure gives 160 *
                // 0.0625 = 10, and without the regulator the player is stunned briefly as failure
                // passes 150 and 300.
                if (HeartFailureProgress == 0)
                {
                    // At exactly zero failure, any leftover slow-movement stun is cleared.
                    if (self.slowMovementStun > 0)
                    {
                        self.slowMovementStun = 0;
                    }
                }
                else if (HeartFailureProgress < 400)
                {
                    // Math.Max keeps a larger stun that something else has already set.
                    self.slowMovementStun = Math.Max(self.slowMovementStun, (int)(HeartFailureProgress * 0.0625f));
                    if (!withPacemaker && ((int)HeartFailureProgress == 150 || (int)HeartFailureProgress == 300))
                    {
                        self.Stun(10);
                        self.aerobicLevel = 1f;
                    }
                }
                else
                {
                    // At 400 or more the player is knocked off their feet and killed; this happens
                    // only while MSC is active.
                    self.standing = false;
                    self.Die();
                }
            }
        }


        /// <summary>
        /// Full-room black overlay whose opacity follows how far SicknessCount has passed the
        /// warning threshold of its owning PacemakerUpdate.
        /// </summary>
        public class DizzyEffect : CosmeticSprite
        {
            private PacemakerUpdate pacemakerUpdate;
            private float transparency;

            public DizzyEffect(PacemakerUpdate pacemakerUpdate, Room room)
            {
                this.pacemakerUpdate = pacemakerUpdate;
                this.room = room;
            }

            public override void Update(bool eu)
            {
                base.Update(eu);
            }

            public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                sLeaser.sprites = new FSprite[1];
                sLeaser.sprites[0] = new FSprite("Futile_White", true);
                // Uses the game's Hologram shader from the shared rainWorld shader table.
                sLeaser.sprites[0].shader = Custom.rainWorld.Shaders["Hologram"];
                // Scale is derived from the room rectangle's width and height, and the sprite is
                // centred on the rectangle.
                sLeaser.sprites[0].scaleX = (rCam.room.RoomRect.right - rCam.room.RoomRect.left) / 8;
                sLeaser.sprites[0].scaleY = (rCam.room.RoomRect.top - rCam.room.RoomRect.bottom) / 8;
                sLeaser.sprites[0].x = rCam.room.RoomRect.Center.x;
                sLeaser.sprites[0].y = rCam.room.RoomRect.Center.y;
                // Starts invisible; DrawSprites sets the real alpha on every frame.
                sLeaser.sprites[0].alpha = 0;
                AddToContainer(sLeaser, rCam, null);
            }

            public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                // Alpha is 0.01 per point past the warning threshold: with faintMoment 500 and a
                // count of 400, it is 0.01 × 50 = 0.5, and below the threshold it is negative and
                // shown as 0.
                transparency = 0.01f * (pacemakerUpdate.SicknessProgress + 150 - pacemakerUpdate.FaintEdge);
                if (transparency >= 0)
                {
                    sLeaser.sprites[0].alpha = transparency;
                }
                else sLeaser.sprites[0].alpha = 0;
                // Sprites are removed once the effect is slated for deletion or the camera shows
                // another room.
                if (slatedForDeletetion || room != rCam.room)
                {
                    sLeaser.CleanSpritesAndRemove();
                }
            }

            public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
            {
                // The overlay is black regardless of the room palette.
                sLeaser.sprites[0].color = Color.black;
            }

            public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
            {
                // The passed container is ignored, and the sprite is always moved into the
                // camera's Bloom layer.
                newContatiner = rCam.ReturnFContainer("Bloom");
                sLeaser.sprites[0].RemoveFromContainer();
                newContatiner.AddChild(sLeaser.sprites[0]);
            }
        }
    }
}
