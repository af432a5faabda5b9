/*
 * Holds the shared current choice of data model, surf spot and swell definition. Setting the spot
 * or swell to a different value raises Changed, so listeners refresh once per real change.
 */
using System;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
    public class SuperSelection
    {
        public event Action Changed;

        /// <summary>
        /// Plain auto-property: assigning it never raises Changed.
        /// </summary>
        public DataModel SelectedDataModel { get; set; }

        private SurfSpot _SelectedSurfSpot;
        private ReefExplorer.SwellDefinition _SelectedSwellDefinition;


        public SuperSelection()
        {
            // Starts with a zero swell and an empty angle, so SelectedSwellDefinition is non-null
            // before any assignment.
            _SelectedSwellDefinition = new SwellDefinition(0, 0, Angle.Empty);
        }

        public SwellDefinition SelectedSwellDefinition
        {
            get => _SelectedSwellDefinition;
            set
            {
                // Comparison uses the type's != operator, so reassigning an equal value raises
                // nothing.
                if (_SelectedSwellDefinition != value)
                {
                    _SelectedSwellDefinition = value;
                    Changed?.Invoke();
                }
            }
        }

        public SurfSpot SelectedSurfSpot
        {
            get => _SelectedSurfSpot;
            set
            {
                if (_SelectedSurfSpot != value)
                {
                    _SelectedSurfSpot = value;
                    Changed?.Invoke();
                }
            }
        }
    }
}
