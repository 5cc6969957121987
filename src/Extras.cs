using System;

internal static class Extras
{
    private static bool _initialized;

    /// Wraps your mod's LoadResources function, adding initialization checks so it's only loaded once and never if OnModsInit doesn't run.
    /// <param name="loadResources">Your mod's LoadResources</param>
    public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
    {
        return (orig, self) =>
        {
            // The original OnModsInit runs first, so the game's own mods are initialised before
            // resources load; an exception there propagates before the flag is set.
            orig(self);
            try
            {
                if (!_initialized)
                {
                    // The flag is set before loading, so a loader that throws is not retried on
                    // the next OnModsInit call.
                    _initialized = true;
                    loadResources(self);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        };
    }
}
