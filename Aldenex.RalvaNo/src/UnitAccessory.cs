/*
 * Pairs one Unit with one Accessory, the flags required, selected and settable, and a rate with
 * its type. The two static helpers turn a list of these pairs back into a list of accessories:
 * either all of them, or only the selected ones.
 */
using System;
using System.Collections.Generic;

namespace Aldenex.RalvaNo
{
    /// <summary>
    /// Class temporary: merge UnitSet (contains info unit as family, size) and an Accessory for description
    /// </summary>
    [Serializable]
    public class UnitAccessory
    {
        public Accessory accessory { get; set; }
        public double rate { get; set; }
        public ProductRateType rateType { get; set; }
        public Unit unit { get; set; }
        public bool required { get; set; }
        public bool selected { get; set; }
        public bool settable { get; set; }

        /// <summary>
        /// Creates new Unit and Accessory objects. No constructor sets rate or rateType, so they
        /// keep their default values.
        /// </summary>
        public UnitAccessory()
        {
            accessory = new Accessory();
            unit = new Unit();
            required = false;
            selected = false;
            settable = true;
        }

        /// <summary>
        /// Stores the given references as they are, with no null check on either argument.
        /// </summary>
        public UnitAccessory(Unit unitIn, Accessory accessoryIn)
        {
            accessory = accessoryIn;
            unit = unitIn;
            required = false;
            selected = false;
            settable = true;
        }

        public UnitAccessory(Unit unitIn, Accessory accessoryIn, bool requiredIn)
        {
            accessory = accessoryIn;
            unit = unitIn;
            required = requiredIn;
            selected = false;
            settable = true;
        }

        /// <summary>
        /// Keeps list order and duplicates. An empty list gives an empty result, and a null list
        /// throws NullReferenceException at Count.
        /// </summary>
        public static List<Accessory> GetListAccessory(List<UnitAccessory> listUnitAccessory)
        {
            List<Accessory> listAccessory = new List<Accessory>();
            for (int i = 0; i < listUnitAccessory.Count; i++)
            {
                listAccessory.Add(listUnitAccessory[i].accessory);
            }
            return listAccessory;
        }

        /// <summary>
        /// Same walk, but adds only entries whose selected flag is true. An entry marked required
        /// is left out unless it is also selected.
        /// </summary>
        public static List<Accessory> GetListAccessorySelected(List<UnitAccessory> listUnitAccessory)
        {
            List<Accessory> listAccessory = new List<Accessory>();
            for (int i = 0; i < listUnitAccessory.Count; i++)
            {
                if (listUnitAccessory[i].selected)
                {
                    listAccessory.Add(listUnitAccessory[i].accessory);
                }
            }
            return listAccessory;
        }
    }
}
