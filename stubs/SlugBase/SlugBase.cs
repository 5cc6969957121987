// Small working replacement for SlugBase, written from the mod's calls: player features answer from
// the character files (slugbase/*.json) in the active mods' folders, for the player's character;
// a character's "throw_skill" sets its throwing skill as the game makes its stats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SlugBase
{
    public static class SlugBaseCharacter
    {
        private static Dictionary<string, JsonElement> features = new Dictionary<string, JsonElement>();
        private static string loadedFor;
        private static bool hooked;

        /// <summary>The features of each character id, read again whenever the active mods change.</summary>
        private static Dictionary<string, JsonElement> Features
        {
            get
            {
                string mods = string.Join("|", ModManager.ActiveMods.Select(m => m.path));
                if (loadedFor == mods) return features;
                loadedFor = mods;
                features = new Dictionary<string, JsonElement>();
                foreach (var mod in ModManager.ActiveMods.Where(m => Directory.Exists(Path.Combine(m.path, "slugbase"))))
                    foreach (string file in Directory.GetFiles(Path.Combine(mod.path, "slugbase"), "*.json"))
                    {
                        JsonElement root = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                        features[root.GetProperty("id").GetString()] = root.TryGetProperty("features", out var f) ? f : default;
                    }
                return features;
            }
        }

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            On.SlugcatStats.ctor += (orig, self, slugcat, malnourished) =>
            {
                orig(self, slugcat, malnourished);
                if (TryGetFeature(slugcat, "throw_skill", out var skill)) self.throwingSkill = skill.GetInt32();
            };
        }

        public static bool TryGetFeature(SlugcatStats.Name character, string id, out JsonElement value)
        {
            value = default;
            return character != null && Features.TryGetValue(character.value, out var set) && set.ValueKind == JsonValueKind.Object && set.TryGetProperty(id, out value);
        }
    }
}

namespace SlugBase.Features
{
    public class PlayerFeature<T>
    {
        public readonly string ID;
        private readonly Func<JsonElement, T> parse;

        public PlayerFeature(string id, Func<JsonElement, T> parse)
        {
            ID = id;
            this.parse = parse;
            SlugBaseCharacter.Hook();
        }

        public bool TryGet(Player player, out T value)
        {
            value = default;
            if (player?.slugcatStats == null || !SlugBaseCharacter.TryGetFeature(player.slugcatStats.name, ID, out var json)) return false;
            // The parse function runs on every call, so a value of the wrong JSON kind throws here
            // from TryGet, whereas SlugBase parses a character's features when it loads the
            // character file.
            value = parse(json);
            return true;
        }
    }

    public static class FeatureTypes
    {
        public static PlayerFeature<float> PlayerFloat(string id) => new PlayerFeature<float>(id, json => json.GetSingle());
        public static PlayerFeature<bool> PlayerBool(string id) => new PlayerFeature<bool>(id, json => json.GetBoolean());
    }
}
