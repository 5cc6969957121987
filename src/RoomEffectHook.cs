namespace PorcupineCat;

/// <summary>
/// Room effect hooks; the plug-in applies both, and neither defines a hook yet.
/// </summary>
public class RoomEffectHook
{
    public void ILHook()
    {

    }

    public void Hook()
    {

    }
}
