/*
 * Lets a player start a flip by pressing the pick-up input. Each call to Update checks the
 * player's body mode, animation, jump counter, input and the tiles on either side of the body.
 * When all of them allow it, Update sets the Flip animation with a small upward push. The bodyMode
 * and isFlipping fields are set from here, while the canFlip field is shadowed by a local of the
 * same name inside Update.
 */
namespace PorcupineCat;

using UnityEngine;

public class FlippingUpdate : MonoBehaviour
{
    public Player self;
    // Players
    public Player.BodyModeIndex bodyMode;

    // Bools
    public bool isFlipping = false;
    public bool canFlip = false;

    public FlippingUpdate(Player player) : base()
    {
        self = player;
    }

    // Boolcheck
    public void Update()
    {
        bool isNotAnimating = self.animation == Player.AnimationIndex.None;
        // Flipping is barred in every listed mode, which covers standing, crawling, climbing,
        // swimming, zero gravity, stunned and dead; any mode not named here passes.
        bool isNotInNoFlipBodyMode = !(self.bodyMode == Player.BodyModeIndex.Crawl ||
            self.bodyMode == Player.BodyModeIndex.Stand ||
            self.bodyMode == Player.BodyModeIndex.CorridorClimb ||
            self.bodyMode == Player.BodyModeIndex.ClimbIntoShortCut ||
            self.bodyMode == Player.BodyModeIndex.WallClimb ||
            self.bodyMode == Player.BodyModeIndex.ClimbingOnBeam ||
            self.bodyMode == Player.BodyModeIndex.Swimming ||
            self.bodyMode == Player.BodyModeIndex.ZeroG ||
            self.bodyMode == Player.BodyModeIndex.Stunned ||
            self.bodyMode == Player.BodyModeIndex.Dead);
        bool canFlip = isNotInNoFlipBodyMode && isNotAnimating;
        // This needs canJump at or below zero, the pick-up input held on the current frame, a
        // room, and non-solid tiles 20 units to the right and left of the main body chunk.
        bool jumpFlip = self.canJump <= 0 && self.input[0].pckp && self.room != null && self.room.aimap.getAItile(self.mainBodyChunk.pos + new Vector2(20f, 0f)).acc != AItile.Accessibility.Solid && !(self.room.aimap.getAItile(self.mainBodyChunk.pos + new Vector2(-20f, 0f)).acc == AItile.Accessibility.Solid);

        //// Flipping Check

        if (canFlip)
        {
            if (jumpFlip)
            {
                if (!isFlipping)
                {
                    isFlipping = true;

                    if (isFlipping)
                    {
                        // Only an upward or level vertical velocity is replaced; a falling body
                        // keeps its speed. For example, vel.y of 2 becomes 6 on chunk 0 and 5 on
                        // chunk 1, while -3 stays -3.
                        if (self.bodyChunks[0].vel.y >= 0)
                        {
                            self.bodyChunks[0].vel.y = 6f;
                            self.bodyChunks[1].vel.y = 5f;
                        }
                        self.animation = Player.AnimationIndex.Flip;
                        self.bodyMode = null;
                    }
                }
            }
            // This runs whenever canFlip holds, whether or not a flip began, so isFlipping is
            // false again at the end of every such call.
            isFlipping = false;
        }
    }
}
