/*
 * Finds a unit performance result by matching five trimmed item strings, and uses index 0 when
 * nothing matches. It also reads the product version of the assembly that holds
 * PerformanceCalculator. SoundPressureParameters holds room settings with defaults, plus three
 * seven-entry silencer arrays. Each array's active flag is true when it has any nonzero entry. The
 * room values convert to an EnvironmentSetRoomParams.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Aldenex.RalvaNo
{
    public static class Extensions
    {
        /// <summary>
        /// Passing the unit list and unit_items, return the index of the matching unit.
        /// If no match found, then it returns 0.
        /// </summary>
        /// <param name="unit_list"></param>
        /// <param name="unit_items"></param>
        /// <returns></returns>
        public static int GetIndexOfUnitPerformanceResults(List<UnitPerformanceResult> unit_list, string[] unit_items)
        {
            for (int unit_index = 0; unit_index < unit_list.Count; unit_index++)
            {
                // The non-short-circuit & evaluates all five comparisons, so unit_items needs at
                // least five entries, and a null item string throws on Trim. Both sides are
                // trimmed, so " A " matches "A". With duplicate entries, the first one wins.
                if ((unit_list[unit_index].unit.item.Trim() == unit_items[0].Trim()) & (unit_list[unit_index].unit.item_2.Trim() == unit_items[1].Trim()) & (unit_list[unit_index].unit.item_3.Trim() == unit_items[2].Trim()) & (unit_list[unit_index].unit.item_4.Trim() == unit_items[3].Trim()) & (unit_list[unit_index].unit.item_5.Trim() == unit_items[4].Trim())) return unit_index;
            }
            // Index 0 is also the result when the first entry matches, so a 0 cannot tell a match
            // from no match.
            return 0;
        }

        /// <summary>
        /// Passing the unit list and unit_items, return that unit.
        /// If no match found, then it return the first item target unit.
        /// </summary>
        /// <param name="unit_list"></param>
        /// <param name="unit_items"></param>
        /// <returns></returns>
        public static UnitPerformanceResult GetUnitPerformanceResults(List<UnitPerformanceResult> unit_list, string[] unit_items)
        {
            // An empty list makes the fallback index 0 invalid, so the indexer throws
            // ArgumentOutOfRangeException.
            return unit_list[GetIndexOfUnitPerformanceResults(unit_list, unit_items)];
        }

        public static string GetRalvaNoVersion()
        {
            // Reads the version resource of the file at the assembly's load location, not the
            // assembly's own version attribute.
            return FileVersionInfo.GetVersionInfo(Assembly.GetAssembly(typeof(PerformanceCalculator)).Location).ProductVersion;
        }

        public class SoundPressureParameters
        {
            private double[] inlet_silencer;
            private double[] discharge_silencer;
            private double[] total_silencer;
            private double volume, height, distance, reverb;
            private int q;

            /// <summary>
            /// The silencer arrays start as seven zeros, so each IsActive flag is false until a
            /// nonzero value is stored.
            /// </summary>
            public SoundPressureParameters()
            {
                volume = 85.0;
                height = 2.7;
                distance = 2.5;
                reverb = 0.5;
                q = 2;
                inlet_silencer = new double[7];
                discharge_silencer = new double[7];
                total_silencer = new double[7];
            }

            /// <summary>
            /// Room volume in cbm
            /// </summary>
            public double RoomVolume { get { return volume; } set { volume = value; } }

            /// <summary>
            /// Room height in meters
            /// </summary>
            public double RoomHeight { get { return height; } set { height = value; } }

            /// <summary>
            /// Distance from the unit
            /// </summary>
            public double DistanceFrom { get { return distance; } set { distance = value; } }

            /// <summary>
            /// Reverberation time in seconds
            /// </summary>
            public double ReverberationTime { get { return reverb; } set { reverb = value; } }

            /// <summary>
            /// Direction factor
            /// </summary>
            public int DirectionFactor { get { return q; } set { q = value; } }

            /// <summary>
            /// The setter swaps the array reference without checking its length. Setting it to null
            /// makes IsActiveInletSilencer throw when read.
            /// </summary>
            public double[] InletSilencer { get { return inlet_silencer; } set { inlet_silencer = value; } }

            public bool IsActiveInletSilencer
            {
                get
                {
                    // For example, {0,0,3,0,0,0,0} gives true. NaN also counts as nonzero here.
                    return (inlet_silencer.Where(el => el != 0).Count() != 0);
                }
            }
            public double[] DischargeSilencer { get { return discharge_silencer; } set { discharge_silencer = value; } }

            public bool IsActiveDischargeSilencer
            {
                get
                {
                    return (discharge_silencer.Where(el => el != 0).Count() != 0);
                }
            }

            public double[] TotalSilencer { get { return total_silencer; } set { total_silencer = value; } }

            public bool IsActiveTotalSilencer
            {
                get
                {
                    return (total_silencer.Where(el => el != 0).Count() != 0);
                }
            }

            /// <summary>
            /// Only height, reverberation time and volume are copied. Distance, direction factor
            /// and silencers are left out, and each call returns a new object.
            /// </summary>
            public EnvironmentSet.EnvironmentSetRoomParams ToEnvironmentSetRoomParams()
            {
                return new EnvironmentSet.EnvironmentSetRoomParams()
                {
                    height = height,
                    reverberTime = reverb,
                    volume = volume,
                };
            }
        }
    }
}
