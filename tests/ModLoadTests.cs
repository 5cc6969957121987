/*
 * Checks mod loading: the player gets a heart entry, enum values and atlas elements are
 * registered, and disabling the mod, found by the id in modinfo.json, removes the enum values. The
 * final call registers the values again so later tests still find them.
 */
using System.IO;
using System.Text.Json;
using PorcupineCat;
using PorcupineFeatures;
using Xunit;

public class ModLoadTests
{
    [Fact]
    public void LoadingRegistersHooksEnumsTypeAndAtlases_DisablingUnregistersTheEnums()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Player player = game.Player();
        game.Run(1);

        Assert.True(PluginAndHooks.pacemakerUpdate.TryGetValue(player, out var heart));
        // After one frame with no device, progress is 1.
        Assert.Equal(1f, heart.HeartFailureProgress);
        Assert.Contains("MeetPorcupine_Init", SSOracleBehavior.Action.values.entries);
        Assert.Contains("Pebbles_Porcupine", Conversation.ID.values.entries);
        Assert.Contains("Pacemaker", AbstractPhysicalObject.AbstractObjectType.values.entries);
        foreach (string element in new[] { "PorcupineHeadA0", "PorcupineBodyA", "PorcupineHipsA", "PorcupineLegsA0", "PorcupinePlayerArm0", "ShatteredGown", "illustrations/PacemakerInfo" })
            Assert.True(Futile.atlasManager.DoesContainElementWithName(element), element);

        string id = JsonDocument.Parse(File.ReadAllText(Path.Combine(Host.ModFolder(), "modinfo.json"))).RootElement.GetProperty("id").GetString();
        TestGame.RainWorld.OnModsDisabled(new[] { ModManager.ActiveMods.Find(m => m.id == id) });
        Assert.DoesNotContain("MeetPorcupine_Init", SSOracleBehavior.Action.values.entries);
        Assert.DoesNotContain("Pebbles_Porcupine", Conversation.ID.values.entries);
        PorcupineEnum.RegisterValues();
    }
}
