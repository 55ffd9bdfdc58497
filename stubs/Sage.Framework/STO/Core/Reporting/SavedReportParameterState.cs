// Stand-in for Sage.STO.Core.Reporting.SavedReportParameterState (the maker's reporting core):
// a snapshot of a report's current parameter values that can be put back on a reloaded report.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.STO.Core.Reporting
{
    public class SavedReportParameterState
    {
        private readonly Dictionary<string, List<IParameterValue>> _values = new Dictionary<string, List<IParameterValue>>();

        public SavedReportParameterState(IReport report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            foreach (IParameterFieldDefinition definition in report.ParameterFieldDefinitions)
            {
                if (definition.HasCurrentValue)
                {
                    _values[definition.ParameterFieldName] = definition.CurrentValues.ToList();
                }
            }
        }

        /// <summary>Puts the saved values back on the parameters of the same name; a parameter whose values no longer fit keeps its own.</summary>
        public void RestoreParameterValues(IReport report)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            foreach (IParameterFieldDefinition definition in report.ParameterFieldDefinitions)
            {
                List<IParameterValue> values;
                if (!_values.TryGetValue(definition.ParameterFieldName, out values))
                {
                    continue;
                }
                try
                {
                    definition.ClearCurrentValues();
                    foreach (IParameterValue value in values)
                    {
                        IParameterRangeValue range = value.GetAsParameterRangeValue();
                        if (range != null)
                        {
                            definition.AddCurrentRangeValue(range.StartValue, range.EndValue);
                        }
                        else
                        {
                            definition.AddCurrentDiscreteValue(value.GetAsParameterDiscreteValue().DiscreteValue);
                        }
                    }
                    definition.ApplyCurrentValues();
                }
                catch (ArgumentException)
                {
                }
            }
        }
    }
}
