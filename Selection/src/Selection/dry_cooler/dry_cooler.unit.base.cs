/*
 * Defines the dry cooler model classes, each filling in the _Base hooks with its own feeder lists,
 * option support and connection sizing. VerifyUnit stores the given unit in DS and clears its
 * messages. Most models then reject options they cannot carry. Each model then builds a
 * dry_coolers checker from its feeder list and returns the result of checkUnit.
 * CustomizeConnections starts from Common.DiametroAttacchiDryCoolers and, once DS is set, may
 * override the size or switch the collector to double connections, so it depends on VerifyUnit
 * having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Aldenex.RCDCSelector.Calculator;
using Aldenex.RCDCSelector;
using static zentaVio.Generic;
using UnitsConversion;
using static PageDocument.Document;


namespace Selection.dry_cooler
{

    internal class WDR : _Base
    {
        /// <summary>
        /// Skips the option checks the other models do, consistent with HasAxiTop, HasSpraySystem
        /// and HasOxyVap all returning true here; only the checker decides.
        /// </summary>
        public override bool VerifyUnit(ref sRCDC unitDS)
        {
            // DS has to be set here, because CustomizeConnections reads the unit through it and
            // returns only the shared size while it is null.
            DS = unitDS;
            DS.Messages.Clear();
            // The checker constructor takes its model by ref, and this cannot be passed by ref
            // inside a class, so it is copied into a local first.
            _Base u = this;
            // The feeder list comes from the unit's fan diameter, fan count and coil rows; the
            // last argument is null here, whereas WTR passes MaxRangeFeeders.
            dry_coolers v = new dry_coolers(ref u, AvailableFeeders(DS.Fans.Diameter, DS.Fans.Number, DS.Exchangers.CoilRows), null);
            return v.checkUnit();
        }

        /// <summary>
        /// Returns every feeder count from 0 to 118 inclusive, 119 values, whatever the fan size or
        /// coil rows.
        /// </summary>
        public override int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            List<int> fs = new List<int>();
            for (int i = 0; i <= 118; i++)
            {
                fs.Add(i);
            }

            return fs.ToArray();
        }

        public override bool HasAxiTop(int fanDiameter)
        {
            return true;
        }

        public override bool HasSpraySystem(int fanDiameter)
        {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter)
        {
            return true;
        }

        public override string CustomizeConnections(int coilFlow)
        {
            // Starts from the shared size for the flow; without a verified unit no model rule can
            // apply, so that size is returned unchanged.
            string diam = Common.DiametroAttacchiDryCoolers(coilFlow);
            if (DS is null)
                return diam;
            // Example: a flow of 40000 with 800 fans gives 3"; the same flow with 1000 fans keeps
            // the shared size.
            if (coilFlow > 34600 && DS.Fans.Diameter != 1000)
            {
                diam = "3\"";
            }

            return diam;
        }
    }


    internal class WGA : _Base
    {
        public override bool VerifyUnit(ref sRCDC unitDS)
        {
            DS = unitDS;
            DS.Messages.Clear();

            // Each on-board option must be supported for this fan diameter, and the first
            // unsupported one returns false before the checker is built. HasAxiTop is not
            // overridden here, so any unit with AxiTop on board fails.
            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter))
            {
                return false;
            }
            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter))
            {
                return false;
            }

            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter))
            {
                return false;
            }

            _Base u = this;
            // The restricted-feeder flag is computed from the fan count and handed to the checker
            // along with the feeder list.
            dry_coolers v = new dry_coolers(ref u, AvailableFeeders(DS.Fans.Diameter, DS.Fans.Number, DS.Exchangers.CoilRows), null)
            {
                UnitWithRestrictedFeeders = UnitWithRestrictedFeeders(DS.Fans.Diameter, DS.Fans.Number)
            };
            return v.checkUnit();
        }

        /// <summary>
        /// Gives 0 to 156 inclusive plus one extra top value: 195 for three coil rows and 260 for
        /// any other row count, so 158 values in all.
        /// </summary>
        public override int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            List<int> fs = new List<int>();
            for (int i = 0; i <= 156; i++)
            {
                fs.Add(i);
            }

            if (coilRows == 3)
            {
                fs.Add(195);
            }

            else
            {
                fs.Add(260);
            }

            return fs.ToArray();
        }

        /// <summary>
        /// Example: 8 or more fans gives true, and 7 gives false.
        /// </summary>
        public override bool UnitWithRestrictedFeeders(int fanDiameter, int fanNumber)
        {
            return fanNumber > 7;
        }

        public override bool HasSpraySystem(int fanDiameter)
        {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter)
        {
            return true;
        }

        public override string CustomizeConnections(int coilFlow)
        {
            string diam = Common.DiametroAttacchiDryCoolers(coilFlow);
            if (DS is null)
                return diam;
            // Above 34600 the flow is split over two connections. The size is looked up again for
            // half the flow, and the collector is set to double. Example: 40000 is sized as 20000.
            // Integer division drops the remainder, so 34601 is sized as 17300.
            if (coilFlow > 34600)
            {
                coilFlow = coilFlow / 2;
                diam = Common.DiametroAttacchiDryCoolers(coilFlow);
                DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
            }

            return diam;
        }
    }


    internal class WMV : _Base
    {
        /// <summary>
        /// HasOxyVap and HasSpraySystem keep the base false here, so a unit carrying either option
        /// is rejected; only AxiTop is accepted.
        /// </summary>
        public override bool VerifyUnit(ref sRCDC unitDS)
        {
            DS = unitDS;
            DS.Messages.Clear();

            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter))
            {
                return false;
            }

            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter))
            {
                return false;
            }

            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter))
            {
                return false;
            }

            _Base u = this;
            // Of these models only this one sets DeltaP_UnitCoefficient on the checker, to 2.5.
            dry_coolers v = new dry_coolers(ref u, AvailableFeeders(DS.Fans.Diameter, DS.Fans.Number, DS.Exchangers.CoilRows), null)
            {
                DeltaP_UnitCoefficient = 2.5
            };
            return v.checkUnit();
        }

        /// <summary>
        /// Only the coil row count matters: three rows give 0, 11, 21, 31, and any other count
        /// gives 0, 15, 31, 42.
        /// </summary>
        public override int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            if (coilRows == 3)
            {
                return new[] { 0, 11, 21, 31 };
            }

            return new[] { 0, 15, 31, 42 };
        }

        public override bool HasAxiTop(int fanDiameter)
        {
            return true;
        }

        public override string CustomizeConnections(int coilFlow)
        {
            string diam = Common.DiametroAttacchiDryCoolers(coilFlow);
            if (DS is null)
                return diam;
            // The size depends on fan count alone and replaces the shared size for every count. 4
            // fans give 3", 8 give 4", 12 give 4" with double collector connections, and any other
            // count gives 5" with double connections. Example: 6 fans fall to the default and get
            // 5".
            switch (DS.Fans.Number)
            {
                case 4:
                    {
                        diam = "3\"";
                        break;
                    }

                case 8:
                    {
                        diam = "4\"";
                        break;
                    }

                case 12:
                    {
                        diam = "4\"";
                        DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
                        break;
                    }

                default:
                    {
                        diam = "5\"";
                        DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
                        break;
                    }
            }

            return diam;
        }
    }


    internal class WTE : _Base
    {
        public override bool VerifyUnit(ref sRCDC unitDS)
        {
            DS = unitDS;
            DS.Messages.Clear();

            // Only AxiTop can pass, and only on 800 fans; OxyVap or the spray system on board
            // always fails, since those checks keep the base false.
            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter))
            {
                return false;
            }

            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter))
            {
                return false;
            }

            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter))
            {
                return false;
            }

            _Base u = this;
            dry_coolers v = new dry_coolers(ref u, AvailableFeeders(DS.Fans.Diameter, DS.Fans.Number, DS.Exchangers.CoilRows), null)
            {
                UnitWithRestrictedFeeders = UnitWithRestrictedFeeders(DS.Fans.Diameter, DS.Fans.Number)
            };
            return v.checkUnit();
        }

        /// <summary>
        /// The 800 diameter list stops at 75; every other diameter also allows 96.
        /// </summary>
        public override int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            if (fanDiameter == 800)
            {
                return new[] { 0, 4, 9, 15, 20, 30, 40, 48, 60, 75 };
            }

            return new[] { 0, 4, 9, 15, 20, 30, 40, 48, 60, 75, 96 };
        }

        /// <summary>
        /// Example: 1000 diameter with 3 fans is restricted; 1000 with 2 fans, or 800 with any
        /// count, is not.
        /// </summary>
        public override bool UnitWithRestrictedFeeders(int fanDiameter, int fanNumber)
        {
            return fanDiameter == 1000 && fanNumber > 2;
        }

        /// <summary>
        /// Only 500 fans with more than four units are ruled out; any other combination, including
        /// diameters not listed, returns true.
        /// </summary>
        public override bool IsVerticallyInstallable(int fanDiameter, int fanNumber)
        {
            if (fanDiameter == 500 && fanNumber > 4)
            {
                return false;
            }

            return true;
        }

        public override bool HasAxiTop(int fanDiameter)
        {
            return fanDiameter == 800;
        }

        public override string CustomizeConnections(int coilFlow)
        {
            string diam = Common.DiametroAttacchiDryCoolers(coilFlow);
            if (DS is null)
                return diam;
            // Diameters other than 500, 800 and 1000 keep the shared size. Within each diameter
            // the result depends on DS.Results.Exchangers.Feeders, so that value must already be
            // filled in before this is called.
            switch (DS.Fans.Diameter)
            {
                case 500:
                    {
                        // For 500 fans, below 20 feeders gives 1"1/4. From 20 to 39 it depends on
                        // flow: 1"1/4 up to 9000 and 2"1/2 above. At 40 or more the size is always
                        // 2"1/2.
                        if (DS.Results.Exchangers.Feeders < 20)
                        {
                            diam = "1\"1/4";
                        }

                        else if (DS.Results.Exchangers.Feeders < 40)
                        {
                            if (coilFlow <= 9000)
                            {
                                diam = "1\"1/4";
                            }
                            else
                            {
                                diam = "2\"1/2";
                            }
                        }
                        else
                        {
                            diam = "2\"1/2";
                        }

                        break;
                    }

                case 800:
                    {
                        // Same pattern as for 500 fans, with the middle band widened to 20 through
                        // 47 feeders.
                        if (DS.Results.Exchangers.Feeders < 20)
                        {
                            diam = "1\"1/4";
                        }

                        else if (DS.Results.Exchangers.Feeders < 48)
                        {
                            if (coilFlow <= 9000)
                            {
                                diam = "1\"1/4";
                            }
                            else
                            {
                                diam = "2\"1/2";
                            }
                        }
                        else
                        {
                            diam = "2\"1/2";
                        }

                        break;
                    }

                // For 1000 fans, a flow above 24500 in any feeder band gives 2"1/2 with double
                // collector connections. Example: 30 feeders and flow 30000 give 2"1/2 with double
                // connections; 30 feeders and flow 8000 give 1"1/4.
                case 1000:
                    {
                        if (DS.Results.Exchangers.Feeders < 20)
                        {
                            if (coilFlow <= 24500)
                            {
                                diam = "1\"1/4";
                            }
                            else
                            {
                                diam = "2\"1/2";
                                DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
                            }
                        }
                        else if (DS.Results.Exchangers.Feeders < 48)
                        {
                            if (coilFlow <= 9000)
                            {
                                diam = "1\"1/4";
                            }

                            else if (coilFlow <= 24500)
                            {
                                diam = "2\"1/2";
                            }
                            else
                            {
                                diam = "2\"1/2";
                                DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
                            }
                        }
                        else if (coilFlow <= 24500)
                        {
                            diam = "2\"1/2";
                        }
                        else
                        {
                            diam = "2\"1/2";
                            DS.Results.Exchangers.ConnectionsPerCollector = ConnectionsPerCollectors.Double;
                        }

                        break;
                    }
            }

            return diam;
        }
    }


    internal class WTR : _Base
    {
        public override bool VerifyUnit(ref sRCDC unitDS)
        {
            DS = unitDS;
            DS.Messages.Clear();
            _Base u = this;
            // MaxRangeFeeders is read after AvailableFeeders runs, because C# evaluates arguments
            // left to right. The checker therefore gets the range array that call just set for
            // this fan and row count.
            dry_coolers v = new dry_coolers(ref u, AvailableFeeders(DS.Fans.Diameter, DS.Fans.Number, DS.Exchangers.CoilRows), MaxRangeFeeders);
            return v.checkUnit();
        }

        /// <summary>
        /// A note is produced only for warning requests, and only when a CK accessory and at least
        /// one accessory whose code starts with Q both have a nonzero quantity. Otherwise the list
        /// is empty, as it is before any unit is verified.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> l = new List<baseElement>();
            if (DS is null)
                return l;
            if (warningOnly)
            {
                if (DS.Accessories.Where(o => o.code == "CK" && o.quantity != 0).Count() > 0)
                {
                    if (DS.Accessories.Where(o => o.code.StartsWith("Q") && o.quantity != 0).Count() > 0)
                    {
                        l.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_WithConnKitElectricBoxOnOppositeSide", language)));
                    }
                }
            }

            return l;
        }

        /// <summary>
        /// Sets MaxRangeFeeders as a side effect, paired by index with the returned list, so both
        /// arrays always have equal length. Example: 7 fans with 4 coil rows give seven feeder
        /// values up to 78 with ranges 0, 4, 3, 3, 3, 2, 2; 7 fans with 3 rows match the 6-fan
        /// lists.
        /// </summary>
        public override int[] AvailableFeeders(int fanDiameter, int fanNumber, int coilRows)
        {
            if (fanNumber == 6)
            {
                MaxRangeFeeders = new[] { 0, 4, 3, 3, 3 };
                return new[] { 0, 26, 37, 47, 57 };
            }
            else if (fanNumber == 7)
            {
                if (coilRows == 3)
                {
                    MaxRangeFeeders = new[] { 0, 4, 3, 3, 3 };
                    return new[] { 0, 26, 37, 47, 57 };
                }
                else
                {
                    MaxRangeFeeders = new[] { 0, 4, 3, 3, 3, 2, 2 };
                    return new[] { 0, 26, 37, 47, 57, 70, 78 };
                }
            }
            else
            {
                // Every fan count other than 6 or 7 uses this list, which starts at 18 and stops
                // at 70.
                MaxRangeFeeders = new[] { 0, 2, 4, 3, 3, 3, 2 };
                return new[] { 0, 18, 26, 37, 47, 57, 70 };
            }
        }

        public override bool HasAxiTop(int fanDiameter)
        {
            return true;
        }

        public override bool HasSpraySystem(int fanDiameter)
        {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter)
        {
            return true;
        }

        public override string CustomizeConnections(int coilFlow)
        {
            string diam = Common.DiametroAttacchiDryCoolers(coilFlow);
            if (DS is null)
                return diam;
            // Thresholds step by fan count, and counts outside 2 to 7 keep the shared size.
            // Example: 5 fans and 35 feeders give 2"1/2, while 4 fans and 35 feeders give 2".
            switch (DS.Fans.Number)
            {
                case 2:
                case 3:
                case 4:
                    {
                        if (DS.Results.Exchangers.Feeders < 21)
                        {
                            diam = "1\"1/4";
                        }

                        else if (DS.Results.Exchangers.Feeders < 41)
                        {
                            diam = "2\"";
                        }

                        else if (DS.Results.Exchangers.Feeders < 51)
                        {
                            diam = "2\"1/2";
                        }
                        else
                        {
                            diam = "3\"";
                        }

                        break;
                    }

                case 5:
                    {
                        if (DS.Results.Exchangers.Feeders < 21)
                        {
                            diam = "1\"1/4";
                        }

                        else if (DS.Results.Exchangers.Feeders < 31)
                        {
                            diam = "2\"";
                        }

                        else if (DS.Results.Exchangers.Feeders < 51)
                        {
                            diam = "2\"1/2";
                        }
                        else
                        {
                            diam = "3\"";
                        }

                        break;
                    }

                // For 6 and 7 fans the smallest size is 2", so a low feeder count never returns
                // 1"1/4.
                case 6:
                    {
                        if (DS.Results.Exchangers.Feeders < 31)
                        {
                            diam = "2\"";
                        }

                        else if (DS.Results.Exchangers.Feeders < 41)
                        {
                            diam = "2\"1/2";
                        }
                        else
                        {
                            diam = "3\"";
                        }

                        break;
                    }

                case 7:
                    {
                        if (DS.Exchangers.CoilRows == 3)
                        {
                            if (DS.Results.Exchangers.Feeders < 31)
                            {
                                diam = "2\"";
                            }

                            else if (DS.Results.Exchangers.Feeders < 41)
                            {
                                diam = "2\"1/2";
                            }
                            else
                            {
                                diam = "3\"";
                            }
                        }

                        else if (DS.Results.Exchangers.Feeders < 31)
                        {
                            diam = "2\"";
                        }

                        else if (DS.Results.Exchangers.Feeders < 41)
                        {
                            diam = "2\"1/2";
                        }

                        else
                        {
                            diam = "3\"";
                        }

                        break;
                    }
            }

            return diam;
        }
    }
}
