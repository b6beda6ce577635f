/*
 * Placeholder selector: Init and UpdateOptions do nothing, and CalculateUnit always returns false
 * without touching the data it receives.
 */
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator;

namespace Selection.chilled_beam {
    internal class _Empty : _Base {
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code) { }
        public override bool CalculateUnit(ref zentaVio.Generic.sChilledBeam unitDS) {
            return false;
        }
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls) { }
    }
}
