/*
 * Plugin entry point for the PorcupineCat slugcat. OnEnable hooks player updates, jumps, spear
 * throws, bite lethality, swallowing, the HUD and room scripts. A guarded OnModsInit then loads
 * atlases and registers the oracles and dreams. The per-player updaters sit in weak tables keyed
 * by Player. They are created in the Player constructor hook and run from separate Update hooks,
 * which only act on players that got entries.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MonoMod.RuntimeDetour;
using UnityEngine;
using RWCustom;
using BepInEx;
using Fisobs.Core;


namespace PorcupineFeatures
{
    [BepInPlugin(MOD_ID, "PorcupineCat", "0.1.0")]
    public class PluginAndHooks : BaseUnityPlugin
    {
        private const string MOD_ID = "Belmetix.PorcupineCat";

        /// <summary>
        /// The sprite override is given the spike_defence feature, so it can check that flag
        /// itself.
        /// </summary>
        private PorcupineCat.PorcupineSpriteOverride spriteOverride = new(SpikeDefence);
        private PorcupineCat.SSOracleHook sSOracleHook = new();
        private PorcupineCat.RMCOverseerHooks overseerHooks = new();
        private PorcupineCat.SlideShowDream slideShowDream = new();
        private PorcupineCat.RoomEffectHook roomEffectHook = new();
        public bool withPacemaker = false;
        public float HeartFailureProgress = 0f;
        /// <summary>
        /// This is a plugin-level flag, so every Player shares it. Each Player construction resets
        /// it to false, which lets the cycle-2 hint show again.
        /// </summary>
        public bool MessagePrompted;

        private bool IsInit;
        public int playergrasps;

        /// <summary>
        /// ConditionalWeakTable attaches an updater to each Player without keeping the Player
        /// alive. Add throws if the key already exists, so entries are made only once, in the
        /// constructor hook.
        /// </summary>
        public static ConditionalWeakTable<Player, PorcupineCat.SpikeDefenceUpdate> spikeDefence = new();
        public static ConditionalWeakTable<Player, PorcupineCat.SpikeCollideUpdate> spikeCollide = new();
        public static ConditionalWeakTable<Player, PorcupineCat.PacemakerUpdate> pacemakerUpdate = new();
        public static ConditionalWeakTable<Player, PorcupineCat.FlippingUpdate> flippingUpdate = new();

        /// <summary>
        /// TryGet on these features returns false when the slugcat's definition lacks the key, so
        /// other slugcats skip every feature gate below.
        /// </summary>
        public static readonly SlugBase.Features.PlayerFeature<float> SuperJump = SlugBase.Features.FeatureTypes.PlayerFloat("PorcupineCat/super_jump");
        public static readonly SlugBase.Features.PlayerFeature<bool> ExplodeOnDeath = SlugBase.Features.FeatureTypes.PlayerBool("PorcupineCat/explode_on_death");
        public static readonly SlugBase.Features.PlayerFeature<bool> SpikeDefence = SlugBase.Features.FeatureTypes.PlayerBool("PorcupineCat/spike_defence");
        public static readonly SlugBase.Features.PlayerFeature<bool> JumpAcrobat = SlugBase.Features.FeatureTypes.PlayerBool("PorcupineCat/jump_acrobat");
        public static readonly SlugBase.Features.PlayerFeature<bool> ScavengerProtection = SlugBase.Features.FeatureTypes.PlayerBool("PorcupineCat/scavenger_protection");

        public void OnEnable()
        {
            On.RainWorld.OnModsInit += Extras.WrapInit(LoadResources);
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
            On.RainWorld.OnModsDisabled += RainWorld_OnModsDisabled;

            // With MonoMod On hooks, the newest hook runs outermost and each one calls orig first.
            // The follow-up work therefore runs after vanilla Update, in registration order: spike
            // defence, acrobat, collide, then heart failure.
            On.Player.Update += PlayerSpikeDefence;
            On.Player.Update += PorcupineAcrobat;
            On.Player.Update += PorcupineCollide;
            On.Player.Update += HeartFailure;
            On.Player.Jump += Player_Jump;
            On.Player.ThrownSpear += Player_ThrownSpear;
            On.Player.ctor += Porcupine_ctor;
            On.Player.CanBeSwallowed += Pacemaker_CanBeSwallowed;

            On.Player.DeathByBiteMultiplier += Player_DeathByBiteMultiplier;
            On.RoomSpecificScript.AddRoomSpecificScript += AddRoomSpecificScript;

            On.HUD.HUD.InitSinglePlayerHud += HUD_InitSinglePlayerHud;

            // Enum values are registered before the Fisob that may use them, and are unregistered
            // in the OnModsDisabled hook.
            PorcupineCat.PorcupineEnum.RegisterValues();
            Content.Register(new PorcupineCat.PacemakerFisob());
            spriteOverride.Hook();
        }

        private void HUD_InitSinglePlayerHud(On.HUD.HUD.orig_InitSinglePlayerHud orig, HUD.HUD self, RoomCamera cam)
        {
            // When any of these is null, the vanilla HUD initialisation is skipped entirely, not
            // just the timer removal.
            if (self != null && self.owner != null && cam != null && cam.room != null)
            {
                orig(self, cam);
                if (self.owner is Player && (self.owner as Player)?.room != null && CustomDreamTx.CustomDreamRx.currentActivateNormalDream != null)
                {
                    foreach (var part in self.parts)
                    {
                        if (part is MoreSlugcats.SpeedRunTimer)
                        {
                            // The break is required: removing from the list being enumerated would
                            // make the next MoveNext throw InvalidOperationException.
                            self.parts.Remove(part);
                            break;
                        }
                    }
                }
            }
        }

        private void AddRoomSpecificScript(On.RoomSpecificScript.orig_AddRoomSpecificScript orig, Room room)
        {
            orig(room);
            // The room descriptions are only attached when More Slugcats is active.
            if (ModManager.MSC)
            {
                PorcupineCat.PorcupineSpecificRoomDescrip.AddRoomSpecificScript(room);
            }
        }

        void Porcupine_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig(self, abstractCreature, world);
            MessagePrompted = false;
            if (SpikeDefence.TryGet(self, out var hasSpikeDefence) && hasSpikeDefence)
            {
                // All four updaters depend only on spike_defence. The acrobat update also needs
                // jump_acrobat, so it runs only when both flags are true.
                spikeDefence.Add(self, new(self));
                spikeCollide.Add(self, new(self));
                pacemakerUpdate.Add(self, new(self));
                flippingUpdate.Add(self, new(self));
            }
        }


        void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig.Invoke(self);
            // IsInit keeps the atlas loads and the hook and oracle registrations from running
            // twice if OnModsInit fires again.
            if (IsInit) return;
            IsInit = true;

            Futile.atlasManager.LoadAtlas("atlases/PorcupineHead");
            Futile.atlasManager.LoadAtlas("atlases/PorcupineBody");
            Futile.atlasManager.LoadAtlas("atlases/PorcupineHips");
            Futile.atlasManager.LoadAtlas("atlases/PorcupineLegs");
            Futile.atlasManager.LoadAtlas("atlases/PorcupineArm");
            Futile.atlasManager.LoadAtlas("atlases/ShatteredGown");
            Futile.atlasManager.LoadImage("illustrations/PacemakerInfo");

            roomEffectHook.ILHook();
            sSOracleHook.Hook();
            roomEffectHook.Hook();
            CustomOracleTx.CustomOracleRx.ApplyTreatment(new PorcupineCat.RMCOracleRegister());
            CustomOracleTx.CustomOracleRx.ApplyTreatment(new PorcupineCat.CAMOracleRegister());
            CustomDreamTx.CustomDreamRx.ApplyTreatment(new PorcupineCat.PorcupineDreamRegistry(PorcupineCat.PorcupineDreamRegistry.PorcupineStats));
        }

        private void RainWorld_OnModsDisabled(On.RainWorld.orig_OnModsDisabled orig, RainWorld self, ModManager.Mod[] newlyDisabledMods)
        {
            orig(self, newlyDisabledMods);
            foreach (var mod in newlyDisabledMods)
            {
                // Values are only unregistered when this mod's id appears among the newly disabled
                // mods.
                if (mod.id == MOD_ID)
                {
                    PorcupineCat.PorcupineEnum.UnRegisterValues();
                    break;
                }
            }
        }

        static bool Pacemaker_CanBeSwallowed(On.Player.orig_CanBeSwallowed orig, Player self, PhysicalObject testObj)
        {
            // A Pacemaker is always swallowable for any player, and the original check is
            // bypassed.
            if (testObj is PorcupineCat.Pacemaker) { return true; }
            return orig(self, testObj);
        }

        void LoadResources(RainWorld rainWorld)
        {
        }

        private void Player_Jump(On.Player.orig_Jump orig, Player self)
        {
            // orig sets jumpBoost first; the boost is then scaled, so a boost of 8 becomes 8.8.
            orig(self);

            if (pacemakerUpdate.TryGetValue(self, out var pu) && pu.IsPorcupine)
            {
                self.jumpBoost *= 1.1f;
            }
        }

        private void Player_ThrownSpear(On.Player.orig_ThrownSpear orig, Player self, Spear spear)
        {
            // For a Porcupine with throwingSkill 2, orig is never called, so setting
            // spearDamageBonus is the only throw handling done here.
            if (self.slugcatStats.throwingSkill == 2)
            {
                if (self.slugcatStats.name == PorcupineCat.PorcupineDreamRegistry.PorcupineStats)
                {
                    float multiplier = self.animation == Player.AnimationIndex.BellySlide ? 1.5f : 1f;

                    if (self.room != null && self.room.game.IsStorySession && !Custom.rainWorld.ExpeditionMode && self.room.game.GetStorySession.saveStateNumber == PorcupineCat.PorcupineDreamRegistry.PorcupineStats)
                    {
                        // Cycle numbers are capped at 20. Cycle 10 gives 1.8 − 0.3 = 1.5, or 2.25
                        // with the belly-slide 1.5× multiplier. Cycle 20 and beyond gives 1.8 −
                        // 0.6 = 1.2.
                        spear.spearDamageBonus = multiplier * (1.8f - 0.03f * (self.room.game.GetStorySession.saveState.cycleNumber <= 20f ? self.room.game.GetStorySession.saveState.cycleNumber : 20f));
                    }
                    else
                    {
                        // Outside the Porcupine story campaign, or in expedition mode, the bonus
                        // stays at 1.8, or 2.7 in a belly slide.
                        spear.spearDamageBonus = multiplier * 1.8f;
                    }
                }
                else
                {
                    orig(self, spear);
                }
            }
            else
            {
                orig(self, spear);
            }
        }

        float Player_DeathByBiteMultiplier(On.Player.orig_DeathByBiteMultiplier orig, Player self)
        {
            if (self.slugcatStats.name == PorcupineCat.PorcupineDreamRegistry.PorcupineStats)
            {
                if (self.room != null && !Custom.rainWorld.ExpeditionMode && self.room.game.IsStorySession && self.room.game.GetStorySession.saveStateNumber == PorcupineCat.PorcupineDreamRegistry.PorcupineStats)
                {
                    // The multiplier grows by 10% per cycle with no cap. Cycle 0 gives 0.5, and
                    // cycle 10 gives 0.5 × 1.1^10 ≈ 1.30.
                    return 0.5f * Mathf.Pow(1.1f, self.room.game.GetStorySession.saveState.cycleNumber);
                }
                else
                {
                    // A Porcupine outside its own story campaign keeps a fixed 0.5.
                    return 0.5f;
                }
            }
            else
            {
                return orig(self);
            }
        }

        private void PorcupineAcrobat(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (JumpAcrobat.TryGet(self, out bool isAcrobat) && isAcrobat && flippingUpdate.TryGetValue(self, out var su))
            {
                su.Update();
            }
        }

        private void PlayerSpikeDefence(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (SpikeDefence.TryGet(self, out bool hasSpikeDefence) && hasSpikeDefence && spikeDefence.TryGetValue(self, out var su))
            {
                su.Update();
            }
        }
        private void PorcupineCollide(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (SpikeDefence.TryGet(self, out bool hasSpikeDefence) && hasSpikeDefence && spikeCollide.TryGetValue(self, out var su))
            {
                su.Update();
            }
        }
        private void HeartFailure(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (self.room == null)
                return;
            // This gate checks the session's character stats, while the spear and bite hooks check
            // saveStateNumber.
            if (!self.room.game.IsStorySession || self.room.game.session.characterStats.name != PorcupineCat.PorcupineDreamRegistry.PorcupineStats)
                return;
            if (Custom.rainWorld.ExpeditionMode)
                return;
            // Only players created with spike_defence have a pacemaker entry, so others skip the
            // update and the hint.
            if (pacemakerUpdate.TryGetValue(self, out var pu))
            {
                pu.Update();
                // The hint is shown only during cycle 2 and only while MessagePrompted is false.
                // Both messages are queued on the first camera's HUD, the second after the first.
                if (!MessagePrompted && self.room.game.IsStorySession && self.room.game.GetStorySession.saveState.cycleNumber == 2)
                {
                    self.room.game.cameras[0].hud.textPrompt.AddMessage(self.room.game.rainWorld.inGameTranslator.Translate("When you feel any vision blur or raoring in ears, stop moving and rest as soon as possible."), 10, 800, true, true);
                    self.room.game.cameras[0].hud.textPrompt.AddMessage(self.room.game.rainWorld.inGameTranslator.Translate("Crawling down makes you recover faster."), 20, 150, true, true);
                    MessagePrompted = true;
                }
            }
        }
    }
}
