/*
 * Wraps a PerformanceSelector. SetVariables, called by the full constructor or after the
 * parameterless one, copies selected water flows from the room into the unit selection and loads
 * performances. It then builds the selector with cool and heat conversion coefficients, NR points
 * and the measure system. Run starts the selector only once this setup is done, and the getters
 * read its progress.
 */
using System.Collections.Generic;

namespace Aldenex.RalvaNo
{
    public class ProcessorSelector
    {
        DBManager db;
        private UnitSelection unitSelection;
        private EnvironmentSet room;
        private List<UnitPerformance> performances;
        private bool processorSetted;
        private MeasureSystem measureSystem;

        private PerformanceSelector ps;
        /// <summary>
        /// Reads through to the selector's results and is null until SetVariables has built the
        /// selector.
        /// </summary>
        public List<PerformanceResults> results
        {
            get
            {
                if (ps != null)
                    return ps.results;
                else
                    return null;
            }
            set { }
        }

        public ProcessorSelector()
        {
            db = new DBManager();
            processorSetted = false;
        }

        public ProcessorSelector(UnitSelection us, EnvironmentSet r, MeasureSystem measureSystemSet = null, string unitID = "", string connectionDB = "")
        {
            if (measureSystemSet == null)
            {
                measureSystemSet = new MeasureSystem();
            }

            db = new DBManager(connectionDB);
            SetVariables(us, r, measureSystemSet, unitID);
        }

        public void SetVariables(UnitSelection us, EnvironmentSet r, MeasureSystem measureSystemSet, string unitID = "")
        {
            unitSelection = us;
            room = r;
            measureSystem = measureSystemSet;
            // Overwrites the caller's UnitSelection water flows whenever the room marks them
            // selected, before performances are queried with that selection.
            if (room.cool.waterFlowSelected)
            {
                unitSelection.cool.waterFlow = room.cool.waterFlow;
            }
            if (room.heat.waterFlowSelected)
            {
                unitSelection.heat.waterFlow = room.heat.waterFlow;
            }

            // An empty unitID selects performances by matching the selection and the room; any
            // other value loads that unit's performances for the selection's installation type.
            if (unitID == "")
                performances = db.GetUnitPerformances(unitSelection, room);
            else
                performances = db.GetUnitPerformance(null, unitSelection.installationType, unitID);

            results = new List<PerformanceResults>();
            ps = new PerformanceSelector(unitSelection, room, performances, db.GetCoefficientsConversion(EnvironmentType.Cool), db.GetCoefficientsConversion(EnvironmentType.Heat), db.GetNRPoints(), measureSystem);
            processorSetted = true;
        }

        public void Run()
        {
            if (processorSetted)
            {
                // running is set before Run so that IsRunning reports true from the start.
                ps.running = true;
                ps.Run();
            }
        }

        /// <summary>
        /// This getter and the ones below read ps directly, so SetVariables must have run first.
        /// </summary>
        public bool IsRunning()
        {
            return ps.running; ;
        }

        public bool ProcessError()
        {
            return ps.error;
        }

        public int GetNumTotalResults()
        {
            return ps.numResults;
        }

        public int GetNumProcessedResults()
        {
            return ps.numProcessed;
        }

        public bool IsSetted()
        {
            return processorSetted;
        }
    }
}
