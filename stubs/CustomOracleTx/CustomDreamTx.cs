// Small working replacement for the CustomDreamTx library, written from the mod's calls: at the
// end of a cycle each registry of the save's character decides a dream with the save's dream
// counters; a chosen dream that is performed turns the next game into a dream game built from its
// parameters, and ending the dream goes on to the story's next cycle.
using System.Collections.Generic;
using RWCustom;

namespace CustomDreamTx
{
    public abstract class CustomNormalDreamTx
    {
        public SlugcatStats.Name focusSlugcat;
        public DreamsState.DreamID activateDreamID;
        public bool currentDreamActivate, dreamFinished;

        protected CustomNormalDreamTx(SlugcatStats.Name focusSlugcat) { this.focusSlugcat = focusSlugcat; }

        public abstract bool IsPerformDream { get; }
        public virtual void ActivateThisDream(DreamsState.DreamID dreamID) { }

        public virtual void CleanUpThisDream()
        {
            activateDreamID = null;
            currentDreamActivate = false;
        }

        public virtual void EndDream(RainWorldGame game) => CustomDreamRx.EndDream(this, game);

        public abstract void DecideDreamID(SaveState saveState, string currentRegion, string denPosition,
            ref int cyclesSinceLastDream, ref int cyclesSinceLastFamilyDream, ref int cyclesSinceLastGuideDream,
            ref int inGWOrSHCounter, ref DreamsState.DreamID upcomingDream, ref DreamsState.DreamID eventDream,
            ref bool everSleptInSB, ref bool everSleptInSB_S01, ref bool guideHasShownHimselfToPlayer, ref int guideThread, ref bool guideHasShownMoonThisRound, ref int familyThread);

        public virtual CustomDreamRx.BuildDreamWorldParams GetBuildDreamWorldParams() => null;
        public virtual Menu.MenuScene.SceneID SceneFromDream(DreamsState.DreamID dreamID) => null;
    }

    public static class CustomDreamRx
    {
        public class BuildDreamWorldParams
        {
            public string firstRoom;
            public bool singleRoomWorld;
            public SlugcatStats.Name playAs;
            public IntVector2? overridePlayerPos;
        }

        public static CustomNormalDreamTx currentActivateNormalDream;
        private static readonly List<CustomNormalDreamTx> treatments = new List<CustomNormalDreamTx>();
        /// <summary>The story save that waits while its dream is played.</summary>
        private static SaveState storySave;

        public static void ApplyTreatment(CustomNormalDreamTx tx)
        {
            if (treatments.Count == 0)
            {
                On.DreamsState.EndOfCycleProgress += DreamsState_EndOfCycleProgress;
                On.RainWorldGame.ctor += RainWorldGame_ctor;
            }
            treatments.Add(tx);
        }

        private static void DreamsState_EndOfCycleProgress(On.DreamsState.orig_EndOfCycleProgress orig, DreamsState self, SaveState saveState, string currentRegion, string denPosition)
        {
            orig(self, saveState, currentRegion, denPosition);
            foreach (CustomNormalDreamTx tx in treatments)
            {
                if (tx.focusSlugcat != saveState.saveStateNumber) continue;
                tx.DecideDreamID(saveState, currentRegion, denPosition, ref self.cyclesSinceLastDream, ref self.cyclesSinceLastFamilyDream, ref self.cyclesSinceLastGuideDream,
                    ref self.inGWOrSHCounter, ref self.upcomingDream, ref self.eventDream, ref self.everSleptInSB, ref self.everSleptInSB_S01,
                    ref self.guideHasShownHimselfToPlayer, ref self.guideThread, ref self.guideHasShownMoonThisRound, ref self.familyThread);
                if (self.upcomingDream != null)
                {
                    tx.ActivateThisDream(self.upcomingDream);
                    break;
                }
            }
        }

        private static void RainWorldGame_ctor(On.RainWorldGame.orig_ctor orig, RainWorldGame self, RainWorld rainWorld, SaveState saveState, string startRoom, IntVector2? playerTile)
        {
            CustomNormalDreamTx dream = currentActivateNormalDream;
            if (dream != null && storySave == null && dream.IsPerformDream && dream.GetBuildDreamWorldParams() is BuildDreamWorldParams p)
            {
                storySave = saveState;
                orig(self, rainWorld, new SaveState(p.playAs), p.firstRoom, p.overridePlayerPos);
                return;
            }
            if (dream != null && storySave == null)
            {
                dream.CleanUpThisDream();
                currentActivateNormalDream = null;
            }
            orig(self, rainWorld, saveState, startRoom, playerTile);
        }

        internal static void EndDream(CustomNormalDreamTx dream, RainWorldGame game)
        {
            if (storySave == null) return;
            SaveState save = storySave;
            storySave = null;
            dream.CleanUpThisDream();
            currentActivateNormalDream = null;
            game.rainWorld.currentGame = new RainWorldGame(game.rainWorld, save, save.denPosition, null);
        }
    }
}
