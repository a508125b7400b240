/*
 * Collects the values a search can offer: name lists for grouping, lamp, light distribution and
 * other categories, minimum-to-maximum ranges for dimensions, power, flux, efficacy and colour
 * temperature, and labelled dictionaries for calculated light colour and emergency lighting. The
 * constructor fills every property with an empty list, an empty dictionary or a range of 0 to 0,
 * so a new instance can be enumerated without null checks. Callers then replace these values
 * through the public setters.
 */
using Dial.PlugIns.Models;
using Dial.PlugIns.Models.Enums;
using Dial.PlugIns.Models.Filter;
using System;
using System.Collections.Generic;

namespace Dial.PlugIns.Models.Queries
{
    public class SearchPossibilities
    {
        //Grouping
        public IEnumerable<string> Regions { get; set; }
        /// <summary>
        /// Twenty grouping levels, matching the twenty level display names in
        /// LocalizedConfiguration and RawConfiguration.
        /// </summary>
        public IEnumerable<string> Group1Names { get; set; }
        public IEnumerable<string> Group2Names { get; set; }
        public IEnumerable<string> Group3Names { get; set; }
        public IEnumerable<string> Group4Names { get; set; }
        public IEnumerable<string> Group5Names { get; set; }
        public IEnumerable<string> Group6Names { get; set; }
        public IEnumerable<string> Group7Names { get; set; }
        public IEnumerable<string> Group8Names { get; set; }
        public IEnumerable<string> Group9Names { get; set; }
        public IEnumerable<string> Group10Names { get; set; }
        public IEnumerable<string> Group11Names { get; set; }
        public IEnumerable<string> Group12Names { get; set; }
        public IEnumerable<string> Group13Names { get; set; }
        public IEnumerable<string> Group14Names { get; set; }
        public IEnumerable<string> Group15Names { get; set; }
        public IEnumerable<string> Group16Names { get; set; }
        public IEnumerable<string> Group17Names { get; set; }
        public IEnumerable<string> Group18Names { get; set; }
        public IEnumerable<string> Group19Names { get; set; }
        public IEnumerable<string> Group20Names { get; set; }
        public IEnumerable<string> ProductTypes { get; set; }
        public IEnumerable<string> Applications { get; set; }
        public IEnumerable<string> MountingTypes { get; set; }

        //Dimensions
        public Range<double> InstallationLength { get; set; }
        public Range<double> InstallationWidth { get; set; }
        public Range<double> InstallationDepth { get; set; }            

        //LampType
        public IEnumerable<string> LampTypes { get; set; }
        public IEnumerable<string> Sockets { get; set; }

        //Flux
        public Range<double> TotalPower { get; set; }
        public Range<double> LampPower { get; set; }
        public Range<double> TotalFlux { get; set; }
        public Range<double> LampFlux { get; set; }
        public Range<double> Efficacy { get; set; }

        //Colour
        public Dictionary<CalculatedLightColour, string> CalculatedLightColours { get; set; }
        public IEnumerable<string> LightColours { get; set; }
        public Range<int> ColorTemperatures { get; set; }
        /// <summary>
        /// A single value rather than a range like the other numeric properties; it starts at 0.
        /// </summary>
        public int ColorRenderingIndex { get; set; }

        //Light distribution
        public IEnumerable<string> LightDistributions { get; set; }
        public IEnumerable<string> LightDistributionTypes { get; set; }

        //Misc
        public IEnumerable<string> Shapes { get; set; }
        /// <summary>
        /// Separate from the InstallationLength, InstallationWidth and InstallationDepth ranges
        /// above.
        /// </summary>
        public Range<double> Length { get; set; }
        public Range<double> Width { get; set; }
        public Range<double> Height { get; set; }

        public IEnumerable<string> Ip { get; set; }
        public IEnumerable<string> Ik { get; set; }
        public IEnumerable<string> Labels { get; set; }

        /// <summary>
        /// Keyed by the enum value, so alias names such as Mixed and Combined, or NotEmergency and
        /// NoEmergency, reach the same entry; calling Add with both names of a pair throws
        /// ArgumentException, while the indexer overwrites.
        /// </summary>
        public Dictionary<EmergencyLightingProperty, string> EmergencyLighting { get; set; }
        public IEnumerable<string> EmergencyPowerSupplies { get; set; }

        /// <summary>
        /// Plain lists of values rather than Range objects, so minimum and maximum ambient
        /// temperatures are offered as two separate sets of values.
        /// </summary>
        public IEnumerable<double> AmbientTemperatureMin { get; set; }
        public IEnumerable<double> AmbientTemperatureMax { get; set; }


        /// <summary>
        /// Gives each property a non-null starting value; because the setters are public, a later
        /// assignment can still replace any of them.
        /// </summary>
        public SearchPossibilities()
        {
            Regions = new List<string>();
            Group1Names = new List<string>();
            Group2Names = new List<string>();
            Group3Names = new List<string>();
            Group4Names = new List<string>();
            Group5Names = new List<string>();
            Group6Names = new List<string>();
            Group7Names = new List<string>();
            Group8Names = new List<string>();
            Group9Names = new List<string>();
            Group10Names = new List<string>();
            Group11Names = new List<string>();
            Group12Names = new List<string>();
            Group13Names = new List<string>();
            Group14Names = new List<string>();
            Group15Names = new List<string>();
            Group16Names = new List<string>();
            Group17Names = new List<string>();
            Group18Names = new List<string>();
            Group19Names = new List<string>();
            Group20Names = new List<string>();
            ProductTypes = new List<string>();
            Applications = new List<string>();
            MountingTypes = new List<string>();

            // Each range starts with both bounds set to 0, not null, so Min.HasValue and
            // Max.HasValue are already true before a real range is assigned.
            InstallationLength = new Range<double>(0, 0);
            InstallationWidth = new Range<double>(0, 0);
            InstallationDepth = new Range<double>(0, 0);

            LampTypes = new List<string>();
            Sockets = new List<string>();


            TotalPower = new Range<double>(0,0); 
            LampPower = new Range<double>(0, 0);
            TotalFlux = new Range<double>(0, 0); 
            LampFlux = new Range<double>(0, 0);  
            Efficacy = new Range<double>(0, 0); 

            // The aliases in CalculatedLightColour share numbers, so warmwhite and WarmWhite are
            // one key here; calling Add with both throws.
            CalculatedLightColours = new Dictionary<CalculatedLightColour, string>();
            LightColours = new List<string>();
            ColorTemperatures = new Range<int>(0, 0);
            // Equal to the int default; it stays 0 until set.
            ColorRenderingIndex = 0;

            LightDistributionTypes = new List<string>();
            LightDistributions = new List<string>();

            Shapes = new List<string>();
            Length = new Range<double>(0, 0);
            Width = new Range<double>(0, 0);
            Height = new Range<double>(0, 0);
            Ip = new List<string>();
            Ik = new List<string>();
            Labels = new List<string>();

            EmergencyLighting = new Dictionary<EmergencyLightingProperty, string>();
            EmergencyPowerSupplies = new List<string>();
            AmbientTemperatureMin = new List<double>();
            AmbientTemperatureMax = new List<double>();
    }
    }
}
