/*
 * Each test starts a story game and makes AbstractPacemaker objects at tile positions in the
 * player's room through Tile. It then either turns them into save text and back, or realizes them
 * and steps frames while reading velocities, sounds and sprite leasers. Fields returns the five
 * stored values as one tuple, so load and spawn results are compared in a single assert.
 */
using System.Collections.Generic;
using System.Linq;
using PorcupineCat;
using RWCustom;
using UnityEngine;
using Xunit;

/// <summary>The pacemaker item as the game and Fisobs join it: save and load, icon and sandbox,
/// properties, swallow, and the realized item's physics, hit, sounds and sprites.</summary>
public class PacemakerItemTests
{
    /// <summary>
    /// The -1 is the abstract node, meaning none.
    /// </summary>
    private static WorldCoordinate Tile(RainWorldGame game, int x, int y) => new(game.Player().room.abstractRoom.index, x, y, -1);

    private static Pacemaker Realize(RainWorldGame game, int x, int y)
    {
        var item = new AbstractPacemaker(game.world, Tile(game, x, y), game.GetNewID());
        game.Player().room.abstractRoom.AddEntity(item);
        item.RealizeInRoom();
        return Assert.IsType<Pacemaker>(item.realizedObject);
    }

    private static (float, float, float, float, float) Fields(AbstractPhysicalObject item)
    {
        var p = Assert.IsType<AbstractPacemaker>(item);
        return (p.hue, p.saturation, p.scaleX, p.scaleY, p.damage);
    }

    /// <summary>
    /// Builds save text with a fixed ID, the type name Pacemaker, a tile position and the given
    /// data after the last &lt;oA&gt;, and parses it as a saved game would.
    /// </summary>
    private static AbstractPhysicalObject Load(RainWorldGame game, string data) =>
        SaveState.AbstractPhysicalObjectFromString(game.world, $"ID.-1.99<oA>Pacemaker<oA>{Tile(game, 3, 4).SaveToString()}<oA>{data}");

    [Fact]
    public void SavedItemLoadsBackThroughParseWithTheSameFields()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        var saved = new AbstractPacemaker(game.world, Tile(game, 12, 7), game.GetNewID()) { hue = 0.25f, saturation = 0.75f, scaleX = 1.5f, scaleY = 0.5f, damage = 2f };

        // The five fields follow the last <oA>, joined by ';' in the order hue, saturation,
        // scaleX, scaleY, damage. The expectation formats floats with the same culture, so the
        // comparison holds under any decimal separator.
        string text = saved.ToString();
        AbstractPhysicalObject loaded = SaveState.AbstractPhysicalObjectFromString(game.world, text);

        Assert.EndsWith($"<oA>{0.25f};{0.75f};{1.5f};{0.5f};{2f}", text);
        Assert.Equal((saved.ID, saved.pos), (loaded.ID, loaded.pos));
        Assert.Equal((0.25f, 0.75f, 1.5f, 0.5f, 2f), Fields(loaded));
    }

    [Fact]
    public void SavedDataWithFewerThanFiveFieldsOrNonNumbersGivesTheDefaults()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);

        // Fewer than five fields: every field takes its default, the given ones too.
        Assert.Equal((0f, 1f, 1f, 1f, 0f), Fields(Load(game, $"{0.25f};{0.75f};{1.5f};{0.5f}")));
        // Five fields: each one that is not a number takes its own default.
        Assert.Equal((0f, 0.75f, 1f, 0.5f, 0f), Fields(Load(game, $"x;{0.75f};;{0.5f};y")));
    }

    [Fact]
    public void IconShowsThePacemakerSymbol_SandboxSpawnTurnsItsDataBackIntoHue()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        var item = new AbstractPacemaker(game.world, Tile(game, 5, 5), game.GetNewID()) { hue = 0.5f };

        // The symbol data is hue × 1000, so a hue of 0.5 gives 500. Spawning from 500 gives hue
        // 0.5 at scale 1; spawning from 0 gives hue 0 at scale 1.2.
        int data = ItemSymbol.SymbolDataFromItem(item);
        Assert.Equal(500, data);
        Assert.Equal("icon_Pacemaker", ItemSymbol.SpriteNameForItem(PacemakerFisob.Pacemaker, data));
        Assert.Equal(Color.white, ItemSymbol.ColorForItem(PacemakerFisob.Pacemaker, data));

        AbstractPhysicalObject Spawn(int d) => SandboxGameSession.SpawnItem(game.world, PacemakerFisob.PacemakerUnlock, d, Tile(game, 5, 5), game.GetNewID());
        var (hue, _, scaleX, scaleY, _) = Fields(Spawn(data));
        Assert.Equal((0.5f, 1f, 1f), (hue, scaleX, scaleY));
        (hue, _, scaleX, scaleY, _) = Fields(Spawn(0));
        Assert.Equal((0f, 1.2f, 1.2f), (hue, scaleX, scaleY));
    }

    [Fact]
    public void PlayerCannotThrowIt_HoldsOneInOneHandButNoSecond_ScavengersScoreIt()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Player player = game.Player();
        Pacemaker first = Realize(game, 20, 2), second = Realize(game, 22, 2);

        // Throwing leaves the item in hand, and a second pacemaker cannot be taken into the other
        // hand. A scavenger scores it 20 to collect, and 20 as a weapon only when the flag is
        // true.
        Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(first));
        Assert.True(player.SlugcatGrab(first, 0));
        player.ThrowObject(0, false);
        Assert.Same(first, player.grasps[0]?.grabbed);
        Assert.False(player.SlugcatGrab(second, 1));
        Assert.Null(player.grasps[1]);

        var scavenger = new Scavenger(new AbstractCreature(game.world, Tile(game, 25, 2), game.GetNewID()), game.world);
        Assert.Equal(20, scavenger.AI.CollectScore(first, false));
        Assert.Equal(20, scavenger.AI.WeaponScore(first, true));
        Assert.Equal(0, scavenger.AI.WeaponScore(first, false));
    }

    [Fact]
    public void PlayerMayAlwaysSwallowIt()
    {
        // White is used, so swallowing is not limited to the porcupine.
        RainWorldGame game = TestGame.Story("SU_A01", 1, SlugcatStats.Name.White);
        Player player = game.Player();
        Pacemaker item = Realize(game, 20, 2);
        player.SlugcatGrab(item, 0);

        player.SwallowObject(0);

        Assert.Same(item.abstractPhysicalObject, player.objectInStomach);
    }

    [Fact]
    public void RealizedInARoomItFallsWithItsSoundsHitsTheFloorHardOnceAndSpinsOnIt()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Room room = game.Player().room;
        Pacemaker item = Realize(game, 20, 10);
        Assert.Equal(room.MiddleOfTile(new IntVector2(20, 10)), item.firstChunk.pos);
        Assert.Contains(item, room.updateList);

        // The item gets a sideways speed of 3, and the loop records its sound loop and spin for 40
        // frames. Before landing it has the air loop and no spin; on landing it has the floor-hit
        // loop and spins; by the end it has no loop.
        item.firstChunk.vel = new Vector2(3f, 0f);
        var frames = new List<(SoundID loop, float spin)>();
        for (int i = 0; i < 40; i++)
        {
            game.Update();
            frames.Add((item.soundLoop.sound, item.rotationSpeed));
        }

        int landing = frames.FindIndex(f => f.loop == SoundID.SS_AI_Marble_Hit_Floor);
        Assert.True(landing > 0);
        Assert.Equal((SoundID.Rock_Through_Air_LOOP, 0f), frames[landing - 1]);
        Assert.True(frames[landing].spin > 0f);
        Assert.Equal(SoundID.None, frames[^1].loop);
        // Only the first landing, faster than 10, plays the impact sound; the later bounce is softer.
        Assert.Equal(new[] { SoundID.SS_AI_Marble_Hit_Floor }, room.soundsPlayed);
    }

    [Fact]
    public void HeldItemHitByAWeaponPassesItsMomentumToTheHolderAndStops_WithSparksFlashAndSounds()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        Player player = game.Player();
        Room room = player.room;
        Pacemaker item = Realize(game, 20, 2);
        player.SlugcatGrab(item, 0);
        // A spear moving left at 20 meets the held item moving right at 10. HitByWeapon hands the
        // item's momentum to the holder's first chunk, adding 10 × itemMass / playerMass, and
        // stops the item.
        var spear = new Spear(new AbstractPhysicalObject(game.world, AbstractPhysicalObject.AbstractObjectType.Spear, null, Tile(game, 18, 2), game.GetNewID()), game.world);
        spear.firstChunk.vel = new Vector2(-20f, 0f);
        item.firstChunk.vel = new Vector2(10f, 0f);
        float holderVelX = player.firstChunk.vel.x;

        item.HitByWeapon(spear);

        Assert.Equal(holderVelX + 10f * item.firstChunk.mass / player.firstChunk.mass, player.firstChunk.vel.x, 4);
        Assert.Equal(Vector2.zero, item.firstChunk.vel);
        Assert.InRange(room.updateList.OfType<Spark>().Count(), 2, 4);
        Assert.Single(room.updateList.OfType<StationaryEffect>(), e => e.type == StationaryEffect.EffectType.FlashingOrb);

        // The room's sound list holds, in order, the pick-up from the grab, the floor-hit sound
        // that came between, and the throw.
        player.ReleaseGrasp(0);
        item.Thrown(player, player.firstChunk.pos, null, new IntVector2(1, 0), 1f, false);
        Assert.Equal(new[] { SoundID.Slugcat_Pick_Up_Rock, SoundID.SS_AI_Marble_Hit_Floor, SoundID.Slugcat_Throw_Rock }, room.soundsPlayed);
    }

    [Fact]
    public void ItsTwoSpritesSitInItemsAndFollowTheChunk_TheyGoWhenItIsDeletedOrTheCameraLeaves()
    {
        RainWorldGame game = TestGame.Story("SU_A01", 1);
        RoomCamera camera = game.cameras[0];
        Pacemaker deleted = Realize(game, 20, 10), kept = Realize(game, 30, 10);
        // Finds the camera's sprite leaser for an item, giving null once it has none.
        FSprite[] Sprites(Pacemaker item) => camera.spriteLeasers.SingleOrDefault(l => l.drawableObject == item)?.sprites;
        game.Run(5);

        FSprite[] keptSprites = Sprites(kept), deletedSprites = Sprites(deleted);
        Assert.Equal(2, keptSprites.Length);
        // Both sprites sit in the Items container at the chunk position minus the camera position.
        Assert.All(keptSprites, s =>
        {
            Assert.Same(camera.ReturnFContainer("Items"), s.container);
            Assert.Equal(kept.firstChunk.pos.x - camera.pos.x, s.x, 3);
            Assert.Equal(kept.firstChunk.pos.y - camera.pos.y, s.y, 3);
        });

        // One frame after Destroy the leaser is gone and its sprites have no container, while the
        // other item keeps its leaser.
        deleted.Destroy();
        game.Run(1);
        Assert.Null(Sprites(deleted));
        Assert.All(deletedSprites, s => Assert.Null(s.container));
        Assert.NotNull(Sprites(kept));

        // Moving the player to SU_A02 takes the camera away, so the kept item loses its leaser
        // too.
        game.world.ActivateRoom("SU_A02").AddObject(game.Player());
        game.Run(1);
        Assert.Null(Sprites(kept));
        Assert.All(keptSprites, s => Assert.Null(s.container));
    }
}
