/*
 * Checks how the mod changes player drawing: for the Porcupine character, a module registered in
 * PorcupineSpriteOverride.Modules, a meshed tail, head ordering, tail colours and swapped atlas
 * elements; for another character, none of that; and the player light in RMC rooms. Leaser finds
 * the sprite leaser of the player's graphics module after a few frames have been drawn.
 */
using System.Linq;
using PorcupineCat;
using UnityEngine;
using Xunit;

public class PlayerGraphicsTests
{
    static RoomCamera.SpriteLeaser Leaser(RainWorldGame game) =>
        game.cameras[0].spriteLeasers.Single(l => l.drawableObject == game.Player().graphicsModule);

    [Fact]
    public void PorcupinePlayer_TailMeshHeadInFrontTailColoursAndPorcupineElementsPrefixedOnce()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        game.Run(2);
        var graphics = (PlayerGraphics)game.Player().graphicsModule;
        FSprite[] sprites = Leaser(game).sprites;

        Assert.True(PorcupineSpriteOverride.Modules.TryGetValue(graphics, out _));

        var tail = Assert.IsType<TriangleMesh>(sprites[2]);
        Assert.Equal(15, tail.vertices.Length);
        Assert.Equal(13, tail.triangles.Length);
        // The new tail mesh must still be attached to its container.
        Assert.Contains(tail, tail.container.children);

        var children = sprites[3].container.children;
        // Later children of a Futile container draw on top, so a higher index puts the head in
        // front of sprites 0 to 8.
        for (int i = 0; i < 9; i++)
            if (i != 3) Assert.True(children.IndexOf(sprites[3]) > children.IndexOf(sprites[i]), $"head behind sprite {i}");

        Color grey = PorcupineSpriteOverride.PorcupineGraphicModule.MLGrey;
        for (int i = 0; i < 15; i++)
        {
            // Vertices 0 to 5, 8 and 9 take the grey, while 6, 7 and 10 to 14 keep other colours.
            bool kept = i >= 10 || i == 6 || i == 7;
            Assert.True(kept ? !tail.verticeColors[i].Equals(grey) : tail.verticeColors[i].Equals(grey), $"tail vertex {i}");
        }

        // Two frames drawn: each swapped element carries the prefix once, from the mod's atlases.
        for (int i = 0; i < 9; i++)
        {
            if (i == 2) continue;
            string name = "Porcupine" + PlayerGraphics.SpriteElements[i];
            Assert.Equal(name, sprites[i].element.name);
            Assert.Same(Futile.atlasManager.GetElementWithName(name), sprites[i].element);
        }
    }

    [Fact]
    public void OtherCharacter_GetsNoModuleAndKeepsTheGamesSprites()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1, SlugcatStats.Name.White);
        game.Run(2);
        FSprite[] sprites = Leaser(game).sprites;

        Assert.False(PorcupineSpriteOverride.Modules.TryGetValue((PlayerGraphics)game.Player().graphicsModule, out _));
        Assert.Equal(PlayerGraphics.SpriteElements, sprites.Take(10).Select(s => s.element.name));
        // The game's own tail keeps 2 triangles, against 13 for the Porcupine mesh.
        Assert.Equal(2, ((TriangleMesh)sprites[2]).triangles.Length);
    }

    [Fact]
    public void PlayerLight_IsOffInRmcRooms_AndLeftAloneElsewhere()
    {
        foreach (string room in new[] { "RMC_D01", "RMC_AI", "SU_A01" })
        {
            RainWorldGame game = TestGame.Story(room, 3);
            game.Run(3);
            LightSource light = game.Player().graphicsModule.lightSource;
            // RMC rooms have zero alpha and radius, while SU_A01 keeps alpha 1 and radius 300.
            bool off = room.StartsWith("RMC");
            Assert.Equal(off ? 0f : 1f, light.alpha);
            Assert.Equal(off ? 0f : 300f, light.rad);
        }
    }
}
