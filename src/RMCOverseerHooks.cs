namespace PorcupineCat;

/// <summary>
/// Overseer hooks for the RMC oracle; the plug-in only constructs this, and no hook is defined yet.
/// </summary>
public class RMCOverseerHooks
{
}
