using System;

namespace Structure
{
    /// <summary>
    /// A lamp maintenance factor, one row of the LampMF table.
    /// </summary>
    [Serializable]
    public class LampMF
    {
        public int ID { get; set; } = -1;

        public double BurningTime { get; set; }

        public double LumenMaintenanceFactor { get; set; }

        public double SurvivalFactor { get; set; }
    }
}
