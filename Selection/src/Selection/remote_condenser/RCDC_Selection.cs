/*
 * Holds per-model remote condenser selectors that verify a unit and size its refrigerant
 * connections. Each VerifyUnit assigns unitDS to DS and clears its messages, may reject the unit
 * when an on-board accessory is not offered at the fan diameter, then passes itself into the
 * shared remote_condensers check and returns that result. The Customize overrides call the library
 * inlet and outlet sizing functions and fall back to them when DS is null. CMV scales capacity by
 * coil count and may split it over two collectors. CSE swaps R410A sizes for a feeder table, and
 * both of them write into DS results.
 */
using static PageDocument.Document;
using Selection.remote_condenser;

namespace Selection.remote_condenser {
    /// <summary>
    /// This model skips the local accessory pre-checks and goes straight to the shared unit check.
    /// Connections are sized from the single-coil capacity only; coilNumber is not used.
    /// </summary>
    class CDR : _Base {
        public override bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS) {
            DS = unitDS;
            // Messages from any earlier verification of this data are discarded before anything
            // runs, so the list holds only what this run adds.
            DS.Messages.Clear();
            // A local is needed because the check constructor takes a ref parameter, and this
            // cannot be passed by ref inside a class.
            _Base self = this;
            // The check is built on a reference to this selector, so it can call back into its
            // overrides, such as the connection sizing.
            var check = new Aldenex.RCDCSelector.remote_condensers(ref self);
            // The shared check's answer is returned unchanged, so this model adds no rejection of
            // its own.
            return check.checkUnit();
        }

        /// <summary>
        /// All three accessory answers are true at any diameter, so even if the shared check asks,
        /// no accessory rejects a unit of this model.
        /// </summary>
        public override bool HasAxiTop(int fanDiameter) {
            return true;
        }

        public override bool HasSpraySystem(int fanDiameter) {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter) {
            return true;
        }

        public override int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity);

        /// <summary>
        /// The outlet uses the outlet library function with the same single-coil capacity, so inlet
        /// and outlet sizes are looked up separately.
        /// </summary>
        public override int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity);
    }

    /// <summary>
    /// Rejects the unit before the shared check when an accessory is on board that this model does
    /// not offer at the fan diameter. In this model any accessory support not overridden here comes
    /// from the base class.
    /// </summary>
    class CGA : _Base {
        public override bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS) {
            DS = unitDS;
            DS.Messages.Clear();
            // DS must be stored before these checks because the connection overrides called later
            // by the shared check read it.
            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter)) {
                return false;
            }
            // The shared check runs only after all three on-board accessory checks have passed.
            _Base self = this;
            var check = new Aldenex.RCDCSelector.remote_condensers(ref self);
            return check.checkUnit();
        }

        /// <summary>
        /// Spray system and OxyVap are offered at every diameter here, so of the three pre-checks
        /// only the AxiTop one can reject a unit of this model.
        /// </summary>
        public override bool HasSpraySystem(int fanDiameter) {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter) {
            return true;
        }

        public override int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity);

        public override int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity);

    }

    /// <summary>
    /// Connections are sized for the total capacity of all coils.
    /// </summary>
    class CMV : _Base {
        public override bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS) {
            DS = unitDS;
            DS.Messages.Clear();
            // AxiTop always passes here because of the override below. Only the OxyVap and spray
            // system answers, taken from _Base, can stop the unit before the shared check.
            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter)) {
                return false;
            }
            _Base self = this;
            var check = new Aldenex.RCDCSelector.remote_condensers(ref self);
            return check.checkUnit();
        }

        public override bool HasAxiTop(int fanDiameter) {
            return true;
        }

        /// <summary>
        /// With more than 9 fans the flow is split over two collectors, so each connection is sized
        /// for half the total. For example, capacity 100 with 4 coils sizes for 400, or for 200
        /// each with two collectors. The integer division drops the remainder when the total is
        /// odd.
        /// </summary>
        public override int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity) {
            // The total is capacity times coilNumber in int arithmetic, which wraps silently on
            // overflow in an unchecked context. A coilNumber of 0 sizes for a capacity of 0.
            var ret = Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity * coilNumber);
            // Without verified unit data there is no fan count, so the single-collector size is
            // returned.
            if (DS == null) {
                return ret;
            }
            // This is a side effect: the collector count is written into the results while the
            // connection is being sized.
            if (DS.Fans.Number > 9) {
                DS.Results.Exchangers.Collectors = 2;
                // For example, 3 coils of 33 give 99, and with 10 fans the connection is sized for
                // 99 / 2 = 49.
                ret = Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity * coilNumber / 2);
            }
            return ret;
        }

        /// <summary>
        /// This mirrors the inlet logic with the outlet library function, so calling either method
        /// with more than 9 fans sets Collectors to 2.
        /// </summary>
        public override int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity) {
            var ret = Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity * coilNumber);
            if (DS == null) {
                return ret;
            }
            if (DS.Fans.Number > 9) {
                DS.Results.Exchangers.Collectors = 2;
                ret = Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity * coilNumber / 2);
            }
            return ret;
        }

    }

    /// <summary>
    /// Axitop is offered only with 800 fans. Vertical installation is refused for 500 fans when
    /// there are more than 4 fans.
    /// </summary>
    class CSE : _Base {
        public override bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS) {
            DS = unitDS;
            DS.Messages.Clear();
            // Because HasAxiTop is true only at 800, an on-board AxiTop on a 350, 500 or 1000 fan
            // makes VerifyUnit return false before the shared check.
            if (DS.Results.AxiTop.isOnBoard && !HasAxiTop(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.OxyVap.isOnBoard && !HasOxyVap(DS.Fans.Diameter)) {
                return false;
            }
            if (DS.Results.SpraySystem.isOnBoard && !HasSpraySystem(DS.Fans.Diameter)) {
                return false;
            }
            _Base self = this;
            var check = new Aldenex.RCDCSelector.remote_condensers(ref self);
            return check.checkUnit();
        }

        /// <summary>
        /// For example, 500 with 4 fans is installable and 500 with 5 is not. Every other diameter
        /// is installable at any fan count.
        /// </summary>
        public override bool IsVerticallyInstallable(int fanDiameter, int fanNumber)
            => !(fanDiameter == 500 && fanNumber > 4);

        public override bool HasAxiTop(int fanDiameter) => fanDiameter == 800;

        /// <summary>
        /// Only for R410A with unit data, the library size is replaced by a table chosen by fan
        /// diameter, fan count and coil rows. Each step rounds the current feeder count up to the
        /// next standard feeder count for that layout and picks the matching connection size. For
        /// example, with 350 fans and 3 or more fans, 5 feeders become 6 with size 12, and 7 become
        /// 9 with size 16. Feeders is both read and overwritten, so a second call starts from the
        /// rounded value and returns the same result. Diameters or fan counts missing from the
        /// table keep the library size and leave the feeders unchanged.
        /// </summary>
        public override int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity) {
            // Unlike CMV, capacity is passed without multiplying by coilNumber, so the library
            // size here is the single-coil one.
            int ret = Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity);
            // For any other refrigerant, or when DS is null, Feeders is never read or written.
            if (DS == null || refrigerant != Aldenex.RCDCSelector.Calculator.RefrigerantTypes.R410A) {
                return ret;
            }

            // The switch keys on the exact diameters 350, 500, 800 and 1000, so any other diameter
            // skips every case.
            switch (DS.Fans.Diameter) {
                case 350:
                    // Two fans of 350 use a fixed 4 feeders whatever the current count.
                    if (DS.Fans.Number == 2) {
                        DS.Results.Exchangers.Feeders = 4;
                        ret = 12;
                    }
                    else {
                        // Any fan count other than 2 takes this path. Only the upper bound is
                        // tested, so a count of 0 or below also becomes 6.
                        if (DS.Results.Exchangers.Feeders <= 6) {
                            DS.Results.Exchangers.Feeders = 6;
                            ret = 12;
                        }
                        else {
                            DS.Results.Exchangers.Feeders = 9;
                            ret = 16;
                        }
                    }
                    break;
                case 500:
                    // One fan of 500 is fixed at 6 feeders and size 12, whatever the current count
                    // or coil rows.
                    if (DS.Fans.Number == 1) {
                        DS.Results.Exchangers.Feeders = 6;
                        ret = 12;
                    }
                    else if (DS.Fans.Number == 2) {
                        // A two-row coil with two fans of 500 is fixed at 6 feeders, size 16.
                        if (DS.Exchangers.CoilRows == 2) {
                            DS.Results.Exchangers.Feeders = 6;
                            ret = 16;
                        }
                        else {
                            // Any coil row count other than 2 uses these steps. Up to 9 feeders
                            // gives 9 and 18, and more gives 15 and 22, so 12 becomes 15.
                            if (DS.Results.Exchangers.Feeders <= 9) {
                                DS.Results.Exchangers.Feeders = 9;
                                ret = 18;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                        }
                    }
                    else {
                        // Every fan count other than 1 and 2, including 0, rounds up to 15 with
                        // size 18 or to 20 with size 22.
                        if (DS.Results.Exchangers.Feeders <= 15) {
                            DS.Results.Exchangers.Feeders = 15;
                            ret = 18;
                        }
                        else {
                            DS.Results.Exchangers.Feeders = 20;
                            ret = 22;
                        }
                    }
                    break;
                case 800:
                    // For example, 8 feeders on one 800 fan become 9 with size 18, and 12 become
                    // 15 with size 22.
                    if (DS.Fans.Number == 1) {
                        if (DS.Results.Exchangers.Feeders <= 9) {
                            DS.Results.Exchangers.Feeders = 9;
                            ret = 18;
                        }
                        else {
                            DS.Results.Exchangers.Feeders = 15;
                            ret = 22;
                        }
                    }
                    else if (DS.Fans.Number == 2) {
                        // With 3 coil rows any count above 15 is set to 25, so 27 feeders drop to
                        // 25 rather than moving up. Other row counts have a third step of 30 at
                        // size 35.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 15) {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 25;
                                ret = 28;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 15) {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 25) {
                                DS.Results.Exchangers.Feeders = 25;
                                ret = 28;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 30;
                                ret = 35;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 3) {
                        // For example, 28 feeders on three 800 fans become 30 with size 35, and 31
                        // become 40, still with size 35.
                        if (DS.Results.Exchangers.Feeders <= 25) {
                            DS.Results.Exchangers.Feeders = 25;
                            ret = 28;
                        }
                        else if (DS.Results.Exchangers.Feeders <= 30) {
                            DS.Results.Exchangers.Feeders = 30;
                            ret = 35;
                        }
                        else {
                            // The highest feeder step keeps size 35, the same as the step below
                            // it. The same holds for 48 feeders at size 42 and 85 at size 54 in
                            // the branches that follow.
                            DS.Results.Exchangers.Feeders = 40;
                            ret = 35;
                        }
                    }
                    else if (DS.Fans.Number == 4) {
                        // Four fans of 800 use exactly the same steps as two fans, in both the
                        // 3-row and other-row branches.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 15) {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 25;
                                ret = 28;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 15) {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 25) {
                                DS.Results.Exchangers.Feeders = 25;
                                ret = 28;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 30;
                                ret = 35;
                            }
                        }
                    }
                    else {
                        // Any fan count not handled above, including 0 and counts above 4, uses
                        // the same steps as three fans.
                        if (DS.Results.Exchangers.Feeders <= 25) {
                            DS.Results.Exchangers.Feeders = 25;
                            ret = 28;
                        }
                        else if (DS.Results.Exchangers.Feeders <= 30) {
                            DS.Results.Exchangers.Feeders = 30;
                            ret = 35;
                        }
                        else {
                            DS.Results.Exchangers.Feeders = 40;
                            ret = 35;
                        }
                    }
                    break;
                // For 1000 fans, counts other than 1, 2, 3, 4, 6 and 8 fall through with the
                // library size.
                case 1000:
                    if (DS.Fans.Number == 1) {
                        // One 1000 fan with 3 coil rows is fixed at 15 feeders and size 22
                        // whatever the current count. Other row counts step to 15 or 25.
                        if (DS.Exchangers.CoilRows == 3) {
                            DS.Results.Exchangers.Feeders = 15;
                            ret = 22;
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 15) {
                                DS.Results.Exchangers.Feeders = 15;
                                ret = 22;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 25;
                                ret = 28;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 2) {
                        // Both steps in each branch share one size, 35 for 3 rows and 42
                        // otherwise. With two 1000 fans the current count therefore changes only
                        // Feeders, not the returned size.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 30) {
                                DS.Results.Exchangers.Feeders = 30;
                                ret = 35;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 40;
                                ret = 35;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 35) {
                                DS.Results.Exchangers.Feeders = 35;
                                ret = 42;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 3) {
                        // For example, 45 feeders with 3 rows become 48 with size 42. With other
                        // rows, 55 become 60 with size 48.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 40) {
                                DS.Results.Exchangers.Feeders = 40;
                                ret = 35;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 48) {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 75;
                                ret = 54;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 4) {
                        // Four fans with 3 rows use the same steps as three fans with other rows:
                        // 48 and 42, 60 and 48, 75 and 54.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 48) {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 75;
                                ret = 54;
                            }
                        }
                        else {
                            // For example, 65 feeders become 70 with size 54. Anything above 70
                            // becomes 85, also with size 54.
                            if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 70) {
                                DS.Results.Exchangers.Feeders = 70;
                                ret = 54;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 85;
                                ret = 54;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 6) {
                        // Six fans repeat the three-fan steps exactly, for both row branches.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 40) {
                                DS.Results.Exchangers.Feeders = 40;
                                ret = 35;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 48) {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 75;
                                ret = 54;
                            }
                        }
                    }
                    else if (DS.Fans.Number == 8) {
                        // Eight fans repeat the four-fan steps exactly, for both row branches.
                        if (DS.Exchangers.CoilRows == 3) {
                            if (DS.Results.Exchangers.Feeders <= 48) {
                                DS.Results.Exchangers.Feeders = 48;
                                ret = 42;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 75;
                                ret = 54;
                            }
                        }
                        else {
                            if (DS.Results.Exchangers.Feeders <= 60) {
                                DS.Results.Exchangers.Feeders = 60;
                                ret = 48;
                            }
                            else if (DS.Results.Exchangers.Feeders <= 70) {
                                DS.Results.Exchangers.Feeders = 70;
                                ret = 54;
                            }
                            else {
                                DS.Results.Exchangers.Feeders = 85;
                                ret = 54;
                            }
                        }
                    }
                    break;
            }
            // ret is either a table size or the library value computed on entry, when no table
            // branch matched.
            return ret;
        }
        /// <summary>
        /// For R410A the outlet uses the same table as the inlet, so both connections match and the
        /// feeder count is set by whichever runs first. Other refrigerants use the library outlet
        /// size.
        /// </summary>
        public override int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity) {
            // Going through the inlet method means an outlet call also rewrites Feeders. When DS
            // is null the R410A outlet still returns the inlet library size, not the outlet one.
            if (refrigerant == Aldenex.RCDCSelector.Calculator.RefrigerantTypes.R410A) {
                return CustomizeInletConnections(refrigerant, coilCode, coilNumber, capacity);
            }
            else {
                return Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity);
            }
        }
    }

    /// <summary>
    /// This model runs only the shared check and reports every accessory as available at any fan
    /// diameter.
    /// </summary>
    class CVR : _Base {
        public override bool VerifyUnit(ref Aldenex.RCDCSelector.Calculator.sRCDC unitDS) {
            DS = unitDS;
            // Messages is cleared here as in the other models, and the shared check is then the
            // only gate.
            DS.Messages.Clear();
            _Base self = this;
            var check = new Aldenex.RCDCSelector.remote_condensers(ref self);
            return check.checkUnit();
        }

        public override bool HasAxiTop(int fanDiameter) {
            return true;
        }

        public override bool HasSpraySystem(int fanDiameter) {
            return true;
        }

        public override bool HasOxyVap(int fanDiameter) {
            return true;
        }

        public override int CustomizeInletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(refrigerant, coilCode, capacity);

        /// <summary>
        /// The outlet is sized from the single-coil capacity with coilNumber unused, as in CDR and
        /// CGA.
        /// </summary>
        public override int CustomizeOutletConnections(Aldenex.RCDCSelector.Calculator.RefrigerantTypes refrigerant, string coilCode, int coilNumber, int capacity)
            => Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(refrigerant, coilCode, capacity);
    }
}
