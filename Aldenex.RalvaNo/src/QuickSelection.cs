/*
 * Holds one saved selection: its identity, owner, room, unit selection, results, accessories, and
 * the measure systems for values and results. Setting measureSystemValues hands the new system to
 * both room and unitSelection, then raises PropertyChanged. The two Convert methods forward to the
 * same two children, room first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Aldenex.Utilities;
namespace Aldenex.RalvaNo
{
    [Serializable]
    public class QuickSelection : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string name { get; set; }
        public string rate { get; set; }
        public long? idUser { get; set; }
        public EnvironmentSet room { get; set; }
        public UnitSelection unitSelection { get; set; }
        public PerformanceResults results { get; set; }
        public List<Accessory> accessories { get; set; }
        public MeasureSystem measureSystemResults { get; set; }
        /// <summary>
        /// Backing field. The constructor assigns it directly, so no conversion or change
        /// notification runs while the object is being built.
        /// </summary>
        private MeasureSystem _measureSystemValues;
        public MeasureSystem measureSystemValues
        {
            get => _measureSystemValues;
            set
            {
                _measureSystemValues = value;
                ConvertToMeasureSystem(_measureSystemValues);
                // Listeners receive "quickSelection" as the property name, not
                // "measureSystemValues".
                NotifyPropertyChanged("quickSelection");
            }
        }
        public bool standardMeasureSystemsValues { get; set; }
        public Language languageResults { get; set; }
        public DateTime dateTimeAdd { get; set; }
        public DateTime dateTimeModify { get; set; }

        /// <summary>
        /// rate, results and accessories are not assigned here and stay null.
        /// standardMeasureSystemsValues starts true.
        /// </summary>
        public QuickSelection()
        {
            id = "";
            name = "";
            idUser = null;
            room = new EnvironmentSet();
            unitSelection = new UnitSelection();
            measureSystemResults = new MeasureSystem();
            languageResults = new Language();
            dateTimeAdd = new DateTime();
            dateTimeModify = new DateTime();
            _measureSystemValues = new MeasureSystem();
            standardMeasureSystemsValues = true;
        }

        /// <summary>
        /// Assigns the same instance to both children. On unitSelection, that setter converts its
        /// stored values from its previous system to destinationMS.
        /// </summary>
        private void ConvertToMeasureSystem(MeasureSystem destinationMS)
        {
            room.measureSystemValues = destinationMS;
            unitSelection.measureSystemValues = destinationMS;
        }

        /// <summary>
        /// Delegates to room and then unitSelection. This object's own measure-system fields are
        /// left as they are.
        /// </summary>
        public void ConvertToCustomMeasureSystem(MeasureSystem customMS)
        {
            room.ConvertToCustomMeasureSystem(customMS);
            unitSelection.ConvertToCustomMeasureSystem(customMS);
        }

        public void ConvertToStandardMeasureSystem()
        {
            room.ConvertToStandardMeasureSystem();
            unitSelection.ConvertToStandardMeasureSystem();
        }

        // ---------------------------------------------------------------
        // For INotifyPropertyChanged
        // ---------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        // ---------------------------------------------------------------
    }
}
