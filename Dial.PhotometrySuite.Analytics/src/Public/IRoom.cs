/*
 * Room model used by the analytics. Geometry, heights and surface reflectances are read-only
 * properties changed only through the Set methods, while the illuminance values and the
 * effective-reflectance flag can be set directly. GetSuspensionRatio and GetCie52RoomIndex return
 * derived values, and NeedToBeRecalculated notifies subscribers with a boolean payload.
 */
using System;
using Dial.PhotometrySuite.Core.Infrastructure;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IRoom
    {
        double Length { get; }
        double Width { get; }
        double Height { get; }
        double BorderAreaLength { get; }
        double BorderAreaWidth { get; }
        double Area { get; }
        Point3D Origin { get; }
        double WorkplaneHeight { get; }
        double SuspensionHeight { get; }
        double HeightBetweenWpAndSuspension { get; }
        double ReflectionCeiling { get; }
        double ReflectionWalls { get; }
        double ReflectionFrieze { get; }
        double ReflectionWorkplane { get; }
        /// <summary>
        /// This flag and the two illuminance properties are the only members writable without a Set
        /// method.
        /// </summary>
        bool UseRhoEffectiveForWorkplane { get; set; }
        double ExistingIlluminanceNew { get; set; }
        double ExisitingIlluminanceMaintenance { get; set; }
        void SetSuspensionHeight(double suspensionHeight);
        void SetRoomLength(double roomLength);
        void SetRoomWidth(double roomWidth);
        void SetRoomHeight(double roomHeight);
        void SetBorderAreaLength(double borderAreaLength);
        void SetBorderAreaWidth(double borderAreaWidth);
        double GetSuspensionRatio();
        double GetCie52RoomIndex();
        void SetReflectionWorkplane(double value);
        /// <summary>
        /// Sets three reflectances in one call, while the workplane reflectance has its own setter
        /// above.
        /// </summary>
        void SetReflectionValues(double reflectionCeiling, double reflectionWalls, double reflectionFloor);
        event EventHandler<ValueEventArgs<bool>> NeedToBeRecalculated;
    }
}
