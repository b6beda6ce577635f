/*
 * Computes performance results for a list of unit performances against one unit selection and
 * room, either on the caller's thread or on a background thread. The constructor only stores
 * inputs. Run starts Execute on a new thread or calls it directly. Execute converts the room and
 * selection to the standard measure system, builds one calculator, processes each performance into
 * results, then converts the inputs back to measureSystem. Callers watch running, error, results
 * and numProcessed, which Execute updates as it goes.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Aldenex.RalvaNo;

namespace Aldenex.RalvaNo
{
    public class PerformanceCalculatorRalvaNoException : Exception
    {
        public PerformanceCalculatorRalvaNoException()
        {
        }

        public PerformanceCalculatorRalvaNoException(string message) : base(message)
        {
        }

        public PerformanceCalculatorRalvaNoException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class PerformanceSelector
    {
        #region private variables

        private UnitSelection unitSelection;
        private EnvironmentSet room;
        private List<UnitPerformance> performances;
        /// <summary>
        /// Count of performances finished in the current Execute, reset to 0 at its start; compared
        /// with _numResults it gives progress, e.g. 3 of 10.
        /// </summary>
        private int _numProcessed = 0;
        /// <summary>
        /// Fixed at construction to the performance list's count, so it is the progress total.
        /// </summary>
        private int _numResults = 0;
        private double[,] coolCoefficients;
        private double[,] heatCoefficients;
        /// <summary>
        /// Stored only to be passed as the last argument to the calculator constructor.
        /// </summary>
        private SortedDictionary<double, Dictionary<double, double>> nrPointsIn;
        private Thread threadProcessor;
        private bool useThread;

        #endregion

        #region public variables

        /// <summary>
        /// Set true only when the calculator constructor throws; cleared again at the start of each
        /// Execute.
        /// </summary>
        public bool error;
        public List<PerformanceResults> results;
        public bool running;
        public int numProcessed
        {
            get
            {
                return _numProcessed;
            }
            set
            {
            }
        }
        public int numResults
        {
            get
            {
                return _numResults;
            }
            set
            {
            }
        }
        public MeasureSystem measureSystem;

        #endregion

        /// <summary>
        /// PeformanceSelector constructor, pass all the variables that are necessary to do the calcolation
        /// </summary>
        /// <param name="unitSelectionSet"></param>
        /// <param name="roomSet"></param>
        /// <param name="unitPerformancesSet">Pass all available unit performances to process</param>
        /// <param name="measureSystemSet"></param>
        /// <param name="useThreading"></param>
        public PerformanceSelector(UnitSelection unitSelectionSet,
                                   EnvironmentSet roomSet,
                                   List<UnitPerformance> unitPerformancesSet,
                                   double[,] coolCoefficientsSet,
                                   double[,] heatCoefficientsSet,
                                   SortedDictionary<double, Dictionary<double, double>> nrPoints,
                                   MeasureSystem measureSystemSet,
                                   bool useThreading = false)
        {
            measureSystem = measureSystemSet;
            unitSelection = unitSelectionSet;
            room = roomSet;
            performances = unitPerformancesSet;
            coolCoefficients = coolCoefficientsSet;
            heatCoefficients = heatCoefficientsSet;
            nrPointsIn = nrPoints;
            results = new List<PerformanceResults>();
            error = false;
            _numResults = performances.Count();
            running = false;
            useThread = useThreading;
        }

        /// <summary>
        /// Call this function to run the calcolation. If the PeformanceSelector has beend constructed with threading, this
        /// function will return inmediately and the user has to watch for the "running" variable to know when the calcolation
        /// is finished.
        /// </summary>
        public void Run()
        {
            if (useThread)
            {
                // Execute runs on the new thread, so Run returns before any results exist.
                threadProcessor = new Thread(Execute);
                // Set before Start so a caller polling right after Run returns sees true even if
                // the thread has not begun yet.
                running = true;
                threadProcessor.Start();
            }
            else
            {
                Execute();
            }
        }

        /// <summary>
        /// This function actually performs the calcolation
        /// </summary>
        private void Execute()
        {
            // Also covers the synchronous path, where Run never sets running itself.
            running = true;
            // Clearing here keeps a repeated Run from appending to the previous run's results.
            results.Clear();
            error = false;

            // processing start
            _numProcessed = 0;
            // Both inputs must be in the standard system before the calculator is built from them.
            room.ConvertToStandardMeasureSystem();
            unitSelection.ConvertToStandardMeasureSystem();

            PerformanceCalculator calculator;
            try
            {
                calculator = new PerformanceCalculator(unitSelection, room, coolCoefficients, heatCoefficients, nrPointsIn);
            }
            catch (Exception ex)
            {
                // On failure the message is printed, error is flagged and the method returns with
                // results empty and numProcessed at 0.
                Console.WriteLine(ex.Message);
                error = true;
                running = false;
                return;
            }

            for (int i = 0; i < performances.Count(); i++)
            {
                // One result per performance, added in list order, so results[i] belongs to
                // performances[i].
                PerformanceResults res = calculator.ProcessPerformance(performances[i]);
                // Each result is converted to the caller's measureSystem before it is stored.
                res.ConvertResultsToCustomMeasureSystem(measureSystem);
                results.Add(res);
                _numProcessed = _numProcessed + 1;
            }
            // Converting after the loop leaves room and selection in the caller's units again.
            room.ConvertToCustomMeasureSystem(measureSystem);
            unitSelection.ConvertToCustomMeasureSystem(measureSystem);
            // Cleared last, so a polling caller sees false only after every result is stored.
            running = false;
        }
    }
}
