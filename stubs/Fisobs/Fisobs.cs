// Small working replacement for Fisobs, written from the mod's calls: registering a Fisob hooks the
// game so that a saved object string of its type is read back through Parse, a sandbox spawn of
// its unlock calls Parse with the unlock, the player's and scavengers' checks ask its Properties,
// and the item symbol asks its Icon.
using System.Collections.Generic;
using System.Linq;
using Fisobs.Items;
using Fisobs.Sandbox;
using UnityEngine;

namespace Fisobs.Core
{
    public interface IContent { }

    public abstract class Icon
    {
        public abstract int Data(AbstractPhysicalObject apo);
        public abstract Color SpriteColor(int data);
        public abstract string SpriteName(int data);
    }

    public sealed class EntitySaveData
    {
        public readonly AbstractPhysicalObject.AbstractObjectType Type;
        public readonly EntityID ID;
        public readonly WorldCoordinate Pos;
        public readonly string CustomData;

        public EntitySaveData(AbstractPhysicalObject.AbstractObjectType type, EntityID id, WorldCoordinate pos, string customData)
        {
            Type = type; ID = id; Pos = pos; CustomData = customData;
        }
    }

    public static class Extensions
    {
        /// <summary>The game's own saved-object string with the item's custom data as a fourth field.</summary>
        public static string SaveToString(this AbstractPhysicalObject self, string customData) =>
            $"{self.ID}<oA>{self.type}<oA>{self.pos.SaveToString()}<oA>{customData}";
    }

    public static class Content
    {
        private static readonly List<Fisob> fisobs = new List<Fisob>();

        public static void Register(params IContent[] content)
        {
            if (fisobs.Count == 0) Hook();
            // Content that is not a Fisob, such as a Critob, is silently dropped in this stub,
            // unlike Fisobs, which registers creature content through the same call.
            fisobs.AddRange(content.OfType<Fisob>());
        }

        private static Fisob Of(AbstractPhysicalObject.AbstractObjectType type) => fisobs.FirstOrDefault(f => f.Type == type);
        private static Properties.ItemProperties PropertiesOf(PhysicalObject obj) => obj == null ? null : Of(obj.abstractPhysicalObject.type)?.Properties(obj);

        private static void Hook()
        {
            On.SaveState.AbstractPhysicalObjectFromString += (orig, world, objString) =>
            {
                string[] p = objString.Split("<oA>");
                Fisob fisob = p.Length > 2 ? Of(new AbstractPhysicalObject.AbstractObjectType(p[1])) : null;
                if (fisob == null) return orig(world, objString);
                return fisob.Parse(world, new EntitySaveData(fisob.Type, EntityID.FromString(p[0]), WorldCoordinate.FromString(p[2]), p.Length > 3 ? p[3] : ""), null);
            };
            On.SandboxGameSession.SpawnItem += (orig, world, unlock, data, pos, id) =>
            {
                Fisob fisob = fisobs.FirstOrDefault(f => f.SandboxUnlocks.Any(u => u.Type == unlock));
                if (fisob == null) return orig(world, unlock, data, pos, id);
                return fisob.Parse(world, new EntitySaveData(fisob.Type, id, pos, ""), new SandboxUnlock(unlock, null, data));
            };
            On.Player.IsObjectThrowable += (orig, self, obj) =>
            {
                bool throwable = orig(self, obj);
                PropertiesOf(obj)?.Throwable(self, ref throwable);
                return throwable;
            };
            On.Player.Grabability += (orig, self, obj) =>
            {
                Player.ObjectGrabability grabability = orig(self, obj);
                PropertiesOf(obj)?.Grabability(self, ref grabability);
                return grabability;
            };
            On.ScavengerAI.CollectScore += (orig, self, obj, weaponFiltered) =>
            {
                int score = orig(self, obj, weaponFiltered);
                PropertiesOf(obj)?.ScavCollectScore(self.scavenger, ref score);
                return score;
            };
            On.ScavengerAI.WeaponScore += (orig, self, obj, pickupDropInsteadOfWeaponSelection) =>
            {
                int score = orig(self, obj, pickupDropInsteadOfWeaponSelection);
                if (pickupDropInsteadOfWeaponSelection) PropertiesOf(obj)?.ScavWeaponPickupScore(self.scavenger, ref score);
                else PropertiesOf(obj)?.ScavWeaponUseScore(self.scavenger, ref score);
                return score;
            };
            On.ItemSymbol.SpriteNameForItem += (orig, type, data) => Of(type)?.Icon?.SpriteName(data) ?? orig(type, data);
            On.ItemSymbol.ColorForItem += (orig, type, data) => Of(type)?.Icon is Icon icon ? icon.SpriteColor(data) : orig(type, data);
            On.ItemSymbol.SymbolDataFromItem += (orig, item) => Of(item.type)?.Icon is Icon icon ? icon.Data(item) : orig(item);
        }
    }
}

namespace Fisobs.Sandbox
{
    public sealed class SandboxUnlock
    {
        public readonly MultiplayerUnlocks.SandboxUnlockID Type, Parent;
        public readonly int Data;

        public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data)
        {
            Type = type; Parent = parent; Data = data;
        }
    }

    public struct SandboxPerformanceCost
    {
        public float Linear, Exponential;
        public SandboxPerformanceCost(float linear, float exponential) { Linear = linear; Exponential = exponential; }
    }
}

namespace Fisobs.Properties
{
    public abstract class ItemProperties
    {
        public virtual void Throwable(Player player, ref bool throwable) { }
        public virtual void ScavCollectScore(Scavenger scavenger, ref int score) { }
        public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
        public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
        public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob : Core.IContent
    {
        public readonly AbstractPhysicalObject.AbstractObjectType Type;
        public Core.Icon Icon { get; set; }
        public SandboxPerformanceCost SandboxPerformanceCost { get; set; }
        public readonly List<SandboxUnlock> SandboxUnlocks = new List<SandboxUnlock>();

        protected Fisob(AbstractPhysicalObject.AbstractObjectType type) { Type = type; }

        public void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null, int data = 0) =>
            SandboxUnlocks.Add(new SandboxUnlock(type, parent, data));

        public abstract AbstractPhysicalObject Parse(World world, Core.EntitySaveData saveData, SandboxUnlock unlock);

        public virtual Properties.ItemProperties Properties(PhysicalObject forObject) => null;
    }
}
