/*
 * Declares a static Hook field and an empty HookOn method.
 */
using MonoMod.RuntimeDetour;

namespace PorcupineCat;

public class ModFixHooks
{
    public static Hook hook;
    public static void HookOn()
    {

    }
}
