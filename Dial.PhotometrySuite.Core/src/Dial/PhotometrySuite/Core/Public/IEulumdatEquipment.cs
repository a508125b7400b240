/*
 * Read-only fields of one equipment line in an Eulumdat record, with units noted per member.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface IEulumdatEquipment
{
    public int Count { get; } // >= 1
    public string LampName { get; }
    public double LuminousFlux { get; } // in lm
    public string CCT { get; }
    public int CRI { get; }
    public double ConnectedLoad { get; } // in W
}
