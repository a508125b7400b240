/*
 * Base for utilization charts holding a room, grid result, photometry and light distribution for
 * subclasses; its constructor first folds any border area into the room size and shifts the
 * luminaires to match.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Charts
{
    internal abstract class UtilizationChart : Chart
    {
        protected UtilizationChart(IRoom room, IUtilizationGridResult gridResult, IPhotometryData photometry, ISettings settings) : base(photometry.MsgHandler, settings)
        {
            if (room.BorderAreaLength != 0 || room.BorderAreaWidth != 0)
            {
                // Changes the caller's room in place: length 10 with border length 2 becomes 12,
                // and luminaires move 1 along x.
                room.SetRoomLength(room.Length + room.BorderAreaLength);
                room.SetRoomWidth(room.Width + room.BorderAreaWidth);
                ((IArrangement)gridResult.Arrangement).MoveLuminairePositions(new Vector3D(room.BorderAreaLength / 2, room.BorderAreaWidth / 2, 0));
                // Zeroing the border keeps a later call with this room from growing it again.
                room.SetBorderAreaLength(0);
                room.SetBorderAreaWidth(0);
            }

            Room = room;
            UtilizationGridResult = gridResult;
            Data = photometry;
            LightDistribution = Data.ReadModel.Leos[0].Photometry.LightDistribution;
        }

        protected IRoom Room { get; }
        protected IPhotometryData Data { get; }
        protected ILightDistribution LightDistribution { get; }
        protected IUtilizationGridResult UtilizationGridResult { get; }
    }
}
