/*
 * Models a chiller water pump. LoadPumpData reads one pump_data row into electrical ratings, flow
 * limits, glycol limits and head and power polynomial coefficients. Calculate then evaluates head,
 * absorbed power and input current at the actual flow UnitFlow * FlowRate, plus a sampled head
 * curve over the allowed flow range. UnitVoltage must be set before LoadPumpData for the maximum
 * current to be remapped, and UnitFlow before Calculate. Both methods report through ErrorType and
 * return true only when it stays None; ResetValues clears results and the error between runs.
 */
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace Aldenex.ChillerSelector
{
    public class pumpData
    {
        /// <summary>
        /// Ascending coefficients in flow: entry i multiplies (UnitFlow·FlowRate)^i.
        /// </summary>
        private List<double> headsPoly;
        private List<double> powerPoly;
        /// <summary>
        /// Glycol percentages above these thresholds set ChangeSealRings in Calculate.
        /// </summary>
        private int maxEthylenicGlycolForRingsChange;
        private int maxPropylenicGlycolForRingsChange;
        /// <summary>
        /// Hard glycol limits; -1 means no limit is checked.
        /// </summary>
        private int maxAllowedEthylenicGlycol;
        private int maxAllowedPropylenicGlycol;
        public pumpData()
        {
            headsPoly = new List<double>();
            powerPoly = new List<double>();
            this.FullName = string.Empty;
            this.SimplifiedName = string.Empty;
            // With FlowRate 1, the actual flow equals UnitFlow until LoadPumpData supplies the
            // real rate.
            this.FlowRate = 1d;
            this.InModuleNumber = 1;
            this.ErrorType = eCalcMessages.None;
        }

        public string FullName { get; private set; }
        public string SimplifiedName { get; private set; }
        /// <summary>
        /// Flow unit of selected pump. This has to be multiplied by this.FlowRate to get real flow.
        /// </summary>
        public int UnitFlow { get; set; }
        public double FlowRate { get; private set; }
        public int UnitVoltage { get; set; }
        public int Voltage { get; private set; }
        public int InModuleNumber { get; private set; }
        public int Frequency { get; private set; }
        public int Phase { get; private set; }
        public int Poles { get; private set; }
        public double Efficiency { get; private set; }
        public string MotorName { get; private set; }
        public int NominalPower { get; private set; }
        public double CosPhi { get; private set; }
        public double AvailableHeads { get; private set; }
        public int AbsorbedPower { get; private set; }
        public double InputCurrent { get; private set; }
        public bool IsCirculator { get; private set; }
        public bool IsIntegrated { get; private set; }
        public int MinimumFlow { get; private set; }
        public bool ChangeSealRings { get; private set; }
        public bool ChangeMotor { get; private set; }
        public int MaximumFlow { get; private set; }
        public int MaximumAbsorbedPower { get; private set; }
        public double MaximumInputCurrent { get; private set; }
        public double[] RangeFlows { get; private set; }
        public double[] RangeHeads { get; private set; }
        public double Weight { get; private set; }
        public eCalcMessages ErrorType { get; private set; }

        public void ResetValues()
        {
            this.UnitFlow = 0;
            this.AvailableHeads = 0d;
            this.AbsorbedPower = 0;
            this.InputCurrent = 0d;
            this.ChangeMotor = false;
            this.ChangeSealRings = false;
            // Clearing ErrorType here re-enables Calculate for non-superusers after an earlier
            // failure.
            this.ErrorType = eCalcMessages.None;
        }
        public bool Calculate(glycolData.GlycolType glycolType, int glycolPercentage, double waterInTemp, bool SkipPumpChangesByExcessiveGlycol = false)
        {
            List<double> flows = new List<double>();
            List<double> heads = new List<double>();
            glycolData gly = new glycolData();

            // A DataLoading error always blocks the calculation. Any other error left over from a
            // previous call blocks it too, unless the session is a superuser, because Calculate
            // itself never resets ErrorType.
            if (this.ErrorType == eCalcMessages.DataLoading)
            {
                return false;
            }
            else if (this.ErrorType != eCalcMessages.None && !MySession.Current.SuperUser)
            {
                return false;
            }

            this.AvailableHeads = 0d;
            this.AbsorbedPower = 0;
            this.RangeFlows = new double[] { };
            this.RangeHeads = new double[] { };
            this.ChangeMotor = false;
            this.ChangeSealRings = false;

            // Validation order matters: each later failing check overwrites ErrorType, so the
            // reported error is the last one found, e.g. an excessive flow hides an excessive
            // glycol.
            gly.Glycol = glycolType;
            gly.GlycolPercentage = glycolPercentage;
            if (glycolType == glycolData.GlycolType.Ethylene)
            {
                if (this.maxAllowedEthylenicGlycol != -1 && glycolPercentage > this.maxAllowedEthylenicGlycol)
                {
                    this.ErrorType = eCalcMessages.ExcessiveGlycol_Pump;
                }
            }
            else
            {
                if (this.maxAllowedPropylenicGlycol != -1 && glycolPercentage > this.maxAllowedPropylenicGlycol)
                {
                    this.ErrorType = eCalcMessages.ExcessiveGlycol_Pump;
                }
            }

            // Both limits apply to UnitFlow·FlowRate, the actual flow, not to UnitFlow alone.
            if (this.UnitFlow * this.FlowRate < this.MinimumFlow)
            {
                this.ErrorType = eCalcMessages.MinWaterFlow_Pump;
            }
            if (this.UnitFlow * this.FlowRate > this.MaximumFlow)
            {
                this.ErrorType = eCalcMessages.MaxWaterFlow_Pump;
            }

            for (int i = 0; i < headsPoly.Count; i++)
            {
                // Example: headsPoly { 10, -0.001 } at flow 3000 gives 10 - 3 = 7 head, rounded to
                // three decimals below.
                this.AvailableHeads += headsPoly[i] * Math.Pow(this.UnitFlow * this.FlowRate, i);
            }
            this.AvailableHeads = Math.Round(this.AvailableHeads, 3);

            if (this.AvailableHeads < 0d)
            {
                this.ErrorType = eCalcMessages.EffectivePressure_Pump;
            }

            // Samples the head curve every 1000 flow units from MinimumFlow up to MaximumFlow
            // inclusive, e.g. 2000..5000 gives four points. Flows are divided by FlowRate so
            // RangeFlows is in UnitFlow terms, matching the input.
            for (double i = this.MinimumFlow; i <= this.MaximumFlow; i += 1000d)
            {
                double tmpHeads = 0d;
                for (int j = 0; j < headsPoly.Count; j++)
                {
                    tmpHeads += headsPoly[j] * Math.Pow(i, j);
                }
                flows.Add(Math.Round(i / this.FlowRate, 3));
                heads.Add(Math.Round(tmpHeads, 3));
            }
            RangeFlows = flows.ToArray();
            RangeHeads = heads.ToArray();

            // Integrated pumps, those whose power coefficients sum to zero, get no power, current
            // or motor checks.
            if (!this.IsIntegrated)
            {
                double power = 0d;
                for (int i = 0; i < powerPoly.Count; i++)
                {
                    power += this.powerPoly[i] * Math.Pow(this.UnitFlow * this.FlowRate, i);
                }
                // Multiplied by 1000 to match MaximumAbsorbedPower, which LoadPumpData scales the
                // same way.
                this.AbsorbedPower = (int)Math.Round(power * 1000);

                if (Phase == 1)
                {
                    // The COS_PHI equation is wrong: i.e. a pump with a single phase has not a 3*Math.Sqrt factor but a simple factor if it's considered with the sum of phases.
                    // Has been decided to get real values in order to calculate right input current for each installation.
                    // The problem is that each motor has a different voltage and the maximum input current calculated in the database is related to the hypotetic highest voltage.
                    this.CosPhi = (double)this.MaximumAbsorbedPower / this.Voltage / MaximumInputCurrent;
                    // Example: MaximumAbsorbedPower 920, Voltage 230, MaximumInputCurrent 5 gives
                    // CosPhi 0.8. Absorbed power 460 then gives 460 / 230 / 0.8 = 2.5.
                    this.InputCurrent = this.AbsorbedPower / 230d / this.CosPhi;
                }
                else
                {
                    // Three-phase form P / (√3·V·I); the current then uses UnitVoltage, whereas
                    // CosPhi uses the pump's own Voltage.
                    this.CosPhi = this.MaximumAbsorbedPower / Math.Sqrt(3d) / this.Voltage / this.MaximumInputCurrent;
                    this.InputCurrent = this.AbsorbedPower / Math.Sqrt(3d) / this.UnitVoltage / CosPhi;
                }
                this.InputCurrent = Math.Round(this.InputCurrent, 2);

                if (this.AbsorbedPower <= 0) this.ErrorType = eCalcMessages.AbsorbedPower_Pump;
                // A power of zero or less, or one above the motor maximum, both report
                // AbsorbedPower_Pump.
                if (this.AbsorbedPower > this.MaximumAbsorbedPower) this.ErrorType = eCalcMessages.AbsorbedPower_Pump;

                if (glycolPercentage > 0 && SkipPumpChangesByExcessiveGlycol == false)
                {
                    // The threshold is chosen by glycol type; any percentage strictly above it
                    // requires seal ring replacement.
                    this.ChangeSealRings = glycolPercentage > (glycolType == glycolData.GlycolType.Ethylene ? this.maxEthylenicGlycolForRingsChange : this.maxPropylenicGlycolForRingsChange);
                    double[] c = new double[] { 0.957120764794998, -0.000822009712233591, 0.00192774195635631, -0.00000471654054287765, 0.0000121768753355752, 0.0000107448821308783, -0.00000331074729668144, 0.00000118878364902227, -0.000000892607839727385, -0.0000000160011957241018 };
                    // Absorbed power is scaled by a glycol factor from
                    // Calculator.CalculatePolynomial, using inlet water temperature, glycol
                    // percentage and coefficients c. The motor must be changed if the rounded
                    // result exceeds MaximumAbsorbedPower.
                    this.ChangeMotor = Math.Round(this.AbsorbedPower * Calculator.CalculatePolynomial(waterInTemp, glycolPercentage, c), 0) > this.MaximumAbsorbedPower;
                }
            }

            return this.ErrorType == eCalcMessages.None;
        }

        public bool LoadPumpData(string pumpName, double pumpFlowRate, int pumpInModule)
        {
            // Polynomial lists are rebuilt below, so loading another pump never mixes coefficients
            // with the previous one.
            SQLiteConnection SC = new SQLiteConnection(Generic.DB_CHILLER);

            this.ErrorType = eCalcMessages.None;
            headsPoly = new List<double>();
            powerPoly = new List<double>();
            this.SimplifiedName = pumpName;
            this.FlowRate = pumpFlowRate;
            this.InModuleNumber = pumpInModule;

            try
            {
                SC.Open();
                SQLiteCommand c = SC.CreateCommand();
                // The name is bound as a parameter; only the first matching row is read.
                c.CommandText = "select * from pump_data where simplifiedName = @pump;";
                c.Parameters.AddWithValue("@pump", pumpName);
                SQLiteDataReader reader = c.ExecuteReader();
                reader.Read();
                this.FullName = reader.GetString(reader.GetOrdinal("fullName"));
                this.Voltage = reader.GetInt32(reader.GetOrdinal("volt"));
                this.Frequency = reader.GetInt32(reader.GetOrdinal("frequency"));
                this.Phase = reader.GetInt32(reader.GetOrdinal("phase"));
                this.Poles = reader.GetInt32(reader.GetOrdinal("poles"));
                this.Efficiency = reader.GetDouble(reader.GetOrdinal("efficiency"));
                // A null motor name becomes an empty string; the other columns are read without
                // null checks, and any exception is caught below.
                this.MotorName = Convert.IsDBNull(reader["motorName"]) ? "" : reader["motorName"].ToString();
                this.NominalPower = (int)(reader.GetDouble(reader.GetOrdinal("nominalPower")) * 1000);
                this.MinimumFlow = reader.GetInt32(reader.GetOrdinal("minFlow"));
                this.MaximumFlow = reader.GetInt32(reader.GetOrdinal("maxFlow"));
                this.MaximumAbsorbedPower = (int)(reader.GetDouble(reader.GetOrdinal("maxPower")) * 1000);
                this.MaximumInputCurrent = reader.GetDouble(reader.GetOrdinal("maxCurrent"));
                this.maxEthylenicGlycolForRingsChange = reader.GetInt32(reader.GetOrdinal("maxEthGlyRings"));
                this.maxPropylenicGlycolForRingsChange = reader.GetInt32(reader.GetOrdinal("maxPropGlyRings"));
                this.maxAllowedEthylenicGlycol = reader.GetInt32(reader.GetOrdinal("maxEthGlyAllowed"));
                this.maxAllowedPropylenicGlycol = reader.GetInt32(reader.GetOrdinal("maxPropGlyAllowed"));
                this.IsCirculator = reader.GetBoolean(reader.GetOrdinal("isCirculator"));
                this.Weight = reader.GetDouble(reader.GetOrdinal("weight"));
                // Columns head_0..head_9 and power_0..power_9 are read in order. Null cells turn
                // into empty strings via ToString and are skipped, so only non-null coefficients
                // enter the lists.
                for (int i = 0; i <= 9; i++)
                {
                    if (!string.IsNullOrEmpty(reader[reader.GetOrdinal("head_" + i.ToString())].ToString()))
                        headsPoly.Add(reader.GetDouble(reader.GetOrdinal("head_" + i.ToString())));
                    if (!string.IsNullOrEmpty(reader[reader.GetOrdinal("power_" + i.ToString())].ToString()))
                        powerPoly.Add(reader.GetDouble(reader.GetOrdinal("power_" + i.ToString())));
                }

                // A zero power sum marks the pump as integrated; its electrical ratings are
                // zeroed, which also stops the current remap below.
                this.IsIntegrated = powerPoly.Sum() == 0d;
                if (this.IsIntegrated)
                {
                    this.Voltage = 0;
                    this.Frequency = 0;
                    this.Phase = 0;
                    this.Poles = 0;
                    this.NominalPower = 0;
                    this.MaximumAbsorbedPower = 0;
                    this.MaximumInputCurrent = 0d;
                }

                // Missing head or power coefficients count as a load failure: the exception is
                // turned into PumpDataLoading by the catch.
                if (headsPoly.Count == 0 | powerPoly.Count == 0)
                {
                    throw new Exception();
                }

                // Current is scaled accordingly to the right voltage.
                if (this.UnitVoltage > 0 && this.Voltage > 0)
                {
                    // We can do this because current is linear vs voltage, in the same conditions (flow, head).
                    // We need to do this because the selection tables are refered to only one value of voltage and current, that is for the highest values between all quotable motors.
                    // For eaxample input current value is related to the voltage 2ph/400V and the minimum value of 1ph/230V.
                    this.MaximumInputCurrent = Calculator.RemapCurrent(this.MaximumInputCurrent, this.Voltage, this.UnitVoltage);
                }
            }
            catch (Exception ex)
            {
                // Any failure leaves ErrorType set, and Calculate then returns false for
                // non-superusers until a later load succeeds or ResetValues runs.
                this.ErrorType = eCalcMessages.PumpDataLoading;
                Magellano.Logger.WriteLine("pumpData: LoadPumpData error. " + ex.Message, true);
            }
            finally 
            { 
                // The connection is closed whether the load succeeded or failed.
                SC.Close(); 
            }

            return this.ErrorType == eCalcMessages.None;
        }
    }
}
