namespace PorcupineCat;

/// <summary>
/// The RMC oracle's graphics, made from the oracle object by RMCOracleRegister.
/// </summary>
public class RMCOracleGraphics : OracleGraphics
{
    public RMCOracleGraphics(PhysicalObject ow) : base(ow)
    {
    }
}

/// <summary>
/// The CAM oracle's graphics, made from the oracle object by CAMOracleRegister.
/// </summary>
public class CAMOracleGraphics : OracleGraphics
{
    public CAMOracleGraphics(PhysicalObject ow) : base(ow)
    {
    }
}
