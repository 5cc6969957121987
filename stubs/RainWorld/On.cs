// Plain stand-in for the hook events that MonoMod's HookGen makes for the game (namespace On):
// for each hooked method an orig_X and a hook_X delegate and a static event. The game's method
// runs through the chain: each handler gets an orig that calls the next one, the last added
// handler first, and the game's own body last.
using System;

namespace On
{
    internal static class HookChain
    {
        /// <summary>
        /// Handlers are taken in the order they were added, and each one wraps the chain built so
        /// far. With handlers A then B, a call runs B first, B's orig runs A, and A's orig runs the
        /// body, which is the same order MonoMod gives. Unlike HookGen, which installs a runtime
        /// detour on the real method as soon as a handler is added, this stub rebuilds the chain
        /// from the event's handler list on every call.
        /// </summary>
        public static TOrig Build<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> bind) where THook : Delegate
        {
            if (hooks != null)
                foreach (THook hook in hooks.GetInvocationList()) body = bind(hook, body);
            return body;
        }
    }
}

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        /// <summary>
        /// The _Chain members exist only in this stub. HookGen's generated classes expose just the
        /// orig_ and hook_ delegates and the event.
        /// </summary>
        internal static orig_OnModsInit OnModsInit_Chain(orig_OnModsInit body) => HookChain.Build(OnModsInit, body, (hook, next) => (self) => hook(next, self));

        public delegate void orig_OnModsDisabled(global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public delegate void hook_OnModsDisabled(orig_OnModsDisabled orig, global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
        public static event hook_OnModsDisabled OnModsDisabled;
        internal static orig_OnModsDisabled OnModsDisabled_Chain(orig_OnModsDisabled body) => HookChain.Build(OnModsDisabled, body, (hook, next) => (self, newlyDisabledMods) => hook(next, self, newlyDisabledMods));
    }

    public static class SlugcatStats
    {
        public delegate void orig_ctor(global::SlugcatStats self, global::SlugcatStats.Name slugcat, bool malnourished);
        public delegate void hook_ctor(orig_ctor orig, global::SlugcatStats self, global::SlugcatStats.Name slugcat, bool malnourished);
        public static event hook_ctor ctor;
        internal static orig_ctor ctor_Chain(orig_ctor body) => HookChain.Build(ctor, body, (hook, next) => (self, slugcat, malnourished) => hook(next, self, slugcat, malnourished));
    }

    public static class DreamsState
    {
        public delegate void orig_EndOfCycleProgress(global::DreamsState self, global::SaveState saveState, string currentRegion, string denPosition);
        public delegate void hook_EndOfCycleProgress(orig_EndOfCycleProgress orig, global::DreamsState self, global::SaveState saveState, string currentRegion, string denPosition);
        public static event hook_EndOfCycleProgress EndOfCycleProgress;
        internal static orig_EndOfCycleProgress EndOfCycleProgress_Chain(orig_EndOfCycleProgress body) => HookChain.Build(EndOfCycleProgress, body, (hook, next) => (self, saveState, currentRegion, denPosition) => hook(next, self, saveState, currentRegion, denPosition));
    }

    public static class SaveState
    {
        public delegate global::AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(global::World world, string objString);
        public delegate global::AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, global::World world, string objString);
        public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString;
        internal static orig_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString_Chain(orig_AbstractPhysicalObjectFromString body) => HookChain.Build(AbstractPhysicalObjectFromString, body, (hook, next) => (world, objString) => hook(next, world, objString));
    }

    public static class RainWorldGame
    {
        public delegate void orig_ctor(global::RainWorldGame self, global::RainWorld rainWorld, global::SaveState saveState, string startRoom, global::RWCustom.IntVector2? playerTile);
        public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::RainWorld rainWorld, global::SaveState saveState, string startRoom, global::RWCustom.IntVector2? playerTile);
        public static event hook_ctor ctor;
        internal static orig_ctor ctor_Chain(orig_ctor body) => HookChain.Build(ctor, body, (hook, next) => (self, rainWorld, saveState, startRoom, playerTile) => hook(next, self, rainWorld, saveState, startRoom, playerTile));
    }

    public static class Room
    {
        public delegate void orig_Loaded(global::Room self);
        public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
        public static event hook_Loaded Loaded;
        internal static orig_Loaded Loaded_Chain(orig_Loaded body) => HookChain.Build(Loaded, body, (hook, next) => (self) => hook(next, self));
    }

    public static class RoomSpecificScript
    {
        public delegate void orig_AddRoomSpecificScript(global::Room room);
        public delegate void hook_AddRoomSpecificScript(orig_AddRoomSpecificScript orig, global::Room room);
        public static event hook_AddRoomSpecificScript AddRoomSpecificScript;
        internal static orig_AddRoomSpecificScript AddRoomSpecificScript_Chain(orig_AddRoomSpecificScript body) => HookChain.Build(AddRoomSpecificScript, body, (hook, next) => (room) => hook(next, room));
    }

    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize;
        internal static orig_Realize Realize_Chain(orig_Realize body) => HookChain.Build(Realize, body, (hook, next) => (self) => hook(next, self));
    }

    public static class ScavengerAI
    {
        public delegate int orig_CollectScore(global::ScavengerAI self, global::PhysicalObject obj, bool weaponFiltered);
        public delegate int hook_CollectScore(orig_CollectScore orig, global::ScavengerAI self, global::PhysicalObject obj, bool weaponFiltered);
        public static event hook_CollectScore CollectScore;
        internal static orig_CollectScore CollectScore_Chain(orig_CollectScore body) => HookChain.Build(CollectScore, body, (hook, next) => (self, obj, weaponFiltered) => hook(next, self, obj, weaponFiltered));

        public delegate int orig_WeaponScore(global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public delegate int hook_WeaponScore(orig_WeaponScore orig, global::ScavengerAI self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
        public static event hook_WeaponScore WeaponScore;
        internal static orig_WeaponScore WeaponScore_Chain(orig_WeaponScore body) => HookChain.Build(WeaponScore, body, (hook, next) => (self, obj, pickupDropInsteadOfWeaponSelection) => hook(next, self, obj, pickupDropInsteadOfWeaponSelection));
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public static event hook_ctor ctor;
        internal static orig_ctor ctor_Chain(orig_ctor body) => HookChain.Build(ctor, body, (hook, next) => (self, abstractCreature, world) => hook(next, self, abstractCreature, world));

        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update Update_Chain(orig_Update body) => HookChain.Build(Update, body, (hook, next) => (self, eu) => hook(next, self, eu));

        public delegate void orig_Jump(global::Player self);
        public delegate void hook_Jump(orig_Jump orig, global::Player self);
        public static event hook_Jump Jump;
        internal static orig_Jump Jump_Chain(orig_Jump body) => HookChain.Build(Jump, body, (hook, next) => (self) => hook(next, self));

        public delegate void orig_ThrownSpear(global::Player self, global::Spear spear);
        public delegate void hook_ThrownSpear(orig_ThrownSpear orig, global::Player self, global::Spear spear);
        public static event hook_ThrownSpear ThrownSpear;
        internal static orig_ThrownSpear ThrownSpear_Chain(orig_ThrownSpear body) => HookChain.Build(ThrownSpear, body, (hook, next) => (self, spear) => hook(next, self, spear));

        public delegate bool orig_CanBeSwallowed(global::Player self, global::PhysicalObject testObj);
        public delegate bool hook_CanBeSwallowed(orig_CanBeSwallowed orig, global::Player self, global::PhysicalObject testObj);
        public static event hook_CanBeSwallowed CanBeSwallowed;
        internal static orig_CanBeSwallowed CanBeSwallowed_Chain(orig_CanBeSwallowed body) => HookChain.Build(CanBeSwallowed, body, (hook, next) => (self, testObj) => hook(next, self, testObj));

        public delegate float orig_DeathByBiteMultiplier(global::Player self);
        public delegate float hook_DeathByBiteMultiplier(orig_DeathByBiteMultiplier orig, global::Player self);
        public static event hook_DeathByBiteMultiplier DeathByBiteMultiplier;
        internal static orig_DeathByBiteMultiplier DeathByBiteMultiplier_Chain(orig_DeathByBiteMultiplier body) => HookChain.Build(DeathByBiteMultiplier, body, (hook, next) => (self) => hook(next, self));

        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability;
        internal static orig_Grabability Grabability_Chain(orig_Grabability body) => HookChain.Build(Grabability, body, (hook, next) => (self, obj) => hook(next, self, obj));

        public delegate bool orig_IsObjectThrowable(global::Player self, global::PhysicalObject obj);
        public delegate bool hook_IsObjectThrowable(orig_IsObjectThrowable orig, global::Player self, global::PhysicalObject obj);
        public static event hook_IsObjectThrowable IsObjectThrowable;
        internal static orig_IsObjectThrowable IsObjectThrowable_Chain(orig_IsObjectThrowable body) => HookChain.Build(IsObjectThrowable, body, (hook, next) => (self, obj) => hook(next, self, obj));
    }

    public static class PlayerGraphics
    {
        public delegate void orig_ctor(global::PlayerGraphics self, global::PhysicalObject ow);
        public delegate void hook_ctor(orig_ctor orig, global::PlayerGraphics self, global::PhysicalObject ow);
        public static event hook_ctor ctor;
        internal static orig_ctor ctor_Chain(orig_ctor body) => HookChain.Build(ctor, body, (hook, next) => (self, ow) => hook(next, self, ow));

        public delegate void orig_Update(global::PlayerGraphics self);
        public delegate void hook_Update(orig_Update orig, global::PlayerGraphics self);
        public static event hook_Update Update;
        internal static orig_Update Update_Chain(orig_Update body) => HookChain.Build(Update, body, (hook, next) => (self) => hook(next, self));

        public delegate void orig_InitiateSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public delegate void hook_InitiateSprites(orig_InitiateSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public static event hook_InitiateSprites InitiateSprites;
        internal static orig_InitiateSprites InitiateSprites_Chain(orig_InitiateSprites body) => HookChain.Build(InitiateSprites, body, (hook, next) => (self, sLeaser, rCam) => hook(next, self, sLeaser, rCam));

        public delegate void orig_ApplyPalette(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
        public static event hook_ApplyPalette ApplyPalette;
        internal static orig_ApplyPalette ApplyPalette_Chain(orig_ApplyPalette body) => HookChain.Build(ApplyPalette, body, (hook, next) => (self, sLeaser, rCam, palette) => hook(next, self, sLeaser, rCam, palette));

        public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, global::UnityEngine.Vector2 camPos);
        public static event hook_DrawSprites DrawSprites;
        internal static orig_DrawSprites DrawSprites_Chain(orig_DrawSprites body) => HookChain.Build(DrawSprites, body, (hook, next) => (self, sLeaser, rCam, timeStacker, camPos) => hook(next, self, sLeaser, rCam, timeStacker, camPos));
    }

    public static class ItemSymbol
    {
        public delegate string orig_SpriteNameForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public delegate string hook_SpriteNameForItem(orig_SpriteNameForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public static event hook_SpriteNameForItem SpriteNameForItem;
        internal static orig_SpriteNameForItem SpriteNameForItem_Chain(orig_SpriteNameForItem body) => HookChain.Build(SpriteNameForItem, body, (hook, next) => (itemType, intData) => hook(next, itemType, intData));

        public delegate global::UnityEngine.Color orig_ColorForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public delegate global::UnityEngine.Color hook_ColorForItem(orig_ColorForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
        public static event hook_ColorForItem ColorForItem;
        internal static orig_ColorForItem ColorForItem_Chain(orig_ColorForItem body) => HookChain.Build(ColorForItem, body, (hook, next) => (itemType, intData) => hook(next, itemType, intData));

        public delegate int orig_SymbolDataFromItem(global::AbstractPhysicalObject item);
        public delegate int hook_SymbolDataFromItem(orig_SymbolDataFromItem orig, global::AbstractPhysicalObject item);
        public static event hook_SymbolDataFromItem SymbolDataFromItem;
        internal static orig_SymbolDataFromItem SymbolDataFromItem_Chain(orig_SymbolDataFromItem body) => HookChain.Build(SymbolDataFromItem, body, (hook, next) => (item) => hook(next, item));
    }

    public static class SandboxGameSession
    {
        public delegate global::AbstractPhysicalObject orig_SpawnItem(global::World world, global::MultiplayerUnlocks.SandboxUnlockID unlock, int data, global::WorldCoordinate pos, global::EntityID id);
        public delegate global::AbstractPhysicalObject hook_SpawnItem(orig_SpawnItem orig, global::World world, global::MultiplayerUnlocks.SandboxUnlockID unlock, int data, global::WorldCoordinate pos, global::EntityID id);
        public static event hook_SpawnItem SpawnItem;
        internal static orig_SpawnItem SpawnItem_Chain(orig_SpawnItem body) => HookChain.Build(SpawnItem, body, (hook, next) => (world, unlock, data, pos, id) => hook(next, world, unlock, data, pos, id));
    }

    public static class Oracle
    {
        public delegate void orig_SetUpMarbles(global::Oracle self);
        public delegate void hook_SetUpMarbles(orig_SetUpMarbles orig, global::Oracle self);
        public static event hook_SetUpMarbles SetUpMarbles;
        internal static orig_SetUpMarbles SetUpMarbles_Chain(orig_SetUpMarbles body) => HookChain.Build(SetUpMarbles, body, (hook, next) => (self) => hook(next, self));
    }

    public static class SSOracleBehavior
    {
        public delegate void orig_SeePlayer(global::SSOracleBehavior self);
        public delegate void hook_SeePlayer(orig_SeePlayer orig, global::SSOracleBehavior self);
        public static event hook_SeePlayer SeePlayer;
        internal static orig_SeePlayer SeePlayer_Chain(orig_SeePlayer body) => HookChain.Build(SeePlayer, body, (hook, next) => (self) => hook(next, self));

        public delegate void orig_NewAction(global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public delegate void hook_NewAction(orig_NewAction orig, global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public static event hook_NewAction NewAction;
        internal static orig_NewAction NewAction_Chain(orig_NewAction body) => HookChain.Build(NewAction, body, (hook, next) => (self, nextAction) => hook(next, self, nextAction));

        public static class PebblesConversation
        {
            public delegate void orig_AddEvents(global::SSOracleBehavior.PebblesConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SSOracleBehavior.PebblesConversation self);
            public static event hook_AddEvents AddEvents;
            internal static orig_AddEvents AddEvents_Chain(orig_AddEvents body) => HookChain.Build(AddEvents, body, (hook, next) => (self) => hook(next, self));
        }
    }
}

namespace On.HUD
{
    public static class HUD
    {
        public delegate void orig_InitSinglePlayerHud(global::HUD.HUD self, global::RoomCamera cam);
        public delegate void hook_InitSinglePlayerHud(orig_InitSinglePlayerHud orig, global::HUD.HUD self, global::RoomCamera cam);
        public static event hook_InitSinglePlayerHud InitSinglePlayerHud;
        internal static orig_InitSinglePlayerHud InitSinglePlayerHud_Chain(orig_InitSinglePlayerHud body) => HookChain.Build(InitSinglePlayerHud, body, (hook, next) => (self, cam) => hook(next, self, cam));
    }
}
