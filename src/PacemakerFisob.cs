/*
 * Registers the Pacemaker object type and its sandbox unlock with Fisobs. Parse turns saved data
 * back into an AbstractPacemaker by splitting the five semicolon-separated fields, with a fallback
 * value for each field that is missing or unreadable. A sandbox unlock then sets the hue from the
 * icon data.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using static MultiplayerUnlocks;
using System;

namespace PorcupineCat;

public class PacemakerFisob : Fisob {
    public static readonly AbstractPhysicalObject.AbstractObjectType Pacemaker = new("Pacemaker", true);
    public static readonly SandboxUnlockID PacemakerUnlock = new("PacemakerUnlock", true);
    public PacemakerFisob() : base(Pacemaker)
    {
        SandboxPerformanceCost = new(0.35f, 0f);
        RegisterUnlock(PacemakerUnlock);
        Icon = new PacemakerIcon();
    }
    private static readonly PacemakerProperties properties = new();
        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock? unlock)
        {
            string[] p = saveData.CustomData.Split(new[] { ';' });
            // Data with fewer than five fields becomes five nulls, so every TryParse fails and all
            // defaults apply: hue 0, saturation 1, scales 1, damage 0. These replace the
            // constructor's values.
            if (p.Length < 5) { p = new string[5]; }
        AbstractPacemaker apo = new(world, saveData.Pos, saveData.ID)
            {
                hue = float.TryParse(p[0], out float h) ? h : 0,
                saturation = float.TryParse(p[1], out float s) ? s : 1,
                scaleX = float.TryParse(p[2], out float sx) ? sx : 1,
                scaleY = float.TryParse(p[3], out float sy) ? sy : 1,
                damage = float.TryParse(p[4], out float dmg) ? dmg : 0
            };
            if (unlock is SandboxUnlock su)
            {
                // The unlock data is the hue times 1000 from PacemakerIcon.Data, so 500 gives hue
                // 0.5. Data 0 also enlarges both scales by 0.2, for example from 1 to 1.2.
                apo.hue = su.Data / 1000f;
                if (su.Data == 0)
                {
                    apo.scaleX += 0.2f;
                    apo.scaleY += 0.2f;
                }

            }
            return apo;
        }
    public override ItemProperties Properties(PhysicalObject forObject)
    {
        return properties;
    }
}
