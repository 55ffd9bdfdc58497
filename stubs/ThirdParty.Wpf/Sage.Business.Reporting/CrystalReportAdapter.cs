// Stand-in for the maker's reporting core (Sage.STO.Core.Reporting) over a Crystal report
// document: the IReport a report viewer gives for its document. Parameter values are checked
// against the parameter's kind and multiple-value setting and turned into its type (text is parsed)
// when they are applied; the range check's message names the "begin value".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Sage.STO.Core.Reporting;

namespace Sage.Business.Reporting
{
    public class CrystalReportAdapter : IReport
    {
        private readonly ReportDocument _document;
        private readonly List<IParameterFieldDefinition> _parameters;

        public CrystalReportAdapter(ReportDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            _document = document;
            _parameters = document.DataDefinition.ParameterFields.Select(p => (IParameterFieldDefinition)new ParameterAdapter(p)).ToList();
        }

        public IEnumerable<IParameterFieldDefinition> ParameterFieldDefinitions
        {
            get { return _parameters; }
        }

        public IFormulaFieldDefinition GetFormulaFieldDefinition(string name)
        {
            FormulaFieldDefinition formula = _document.DataDefinition.FormulaFields.FirstOrDefault(f => f.Name == name);
            return formula == null ? null : new FormulaAdapter(formula);
        }

        public LetterheadType SelectedLetterheadType { get; set; }

        public string CustomLetterheadImageFilename { get; set; }

        /// <summary>Puts the custom letterhead image into the report (formula "tsLetterheadImage").</summary>
        public void InsertCustomLetterhead()
        {
            if (string.IsNullOrEmpty(CustomLetterheadImageFilename) || !File.Exists(CustomLetterheadImageFilename))
            {
                throw new FileNotFoundException(string.Format("The letterhead image {0} does not exist.", CustomLetterheadImageFilename));
            }
            string text = "\"" + CustomLetterheadImageFilename + "\"";
            FormulaFieldDefinition formula = _document.DataDefinition.FormulaFields.FirstOrDefault(f => f.Name == "tsLetterheadImage");
            if (formula == null)
            {
                _document.DataDefinition.FormulaFields.Add(new FormulaFieldDefinition("tsLetterheadImage", text));
            }
            else
            {
                formula.Text = text;
            }
        }

        public bool GetSQLConnectionInformation(string directory, ref string userName, ref string password)
        {
            return new ReportFactory().CreateReport().GetSQLConnectionInformation(directory, ref userName, ref password);
        }

        public bool DoesReportNeedUpgrade(string reportFilename)
        {
            return new ReportFactory().CreateReport().DoesReportNeedUpgrade(reportFilename);
        }

        private class FormulaAdapter : IFormulaFieldDefinition
        {
            private readonly FormulaFieldDefinition _formula;

            public FormulaAdapter(FormulaFieldDefinition formula)
            {
                _formula = formula;
            }

            public string Text
            {
                get { return _formula.Text; }
            }
        }

        private class ValueAdapter : IParameterValue, IParameterDiscreteValue, IParameterRangeValue
        {
            public ValueAdapter(ParameterValue value)
            {
                Value = value;
            }

            public ParameterValue Value { get; private set; }

            public object DiscreteValue
            {
                get { return ((ParameterDiscreteValue)Value).Value; }
            }

            public object StartValue
            {
                get { return ((ParameterRangeValue)Value).StartValue; }
            }

            public object EndValue
            {
                get { return ((ParameterRangeValue)Value).EndValue; }
            }

            public IParameterDiscreteValue GetAsParameterDiscreteValue()
            {
                return Value.IsRange ? null : this;
            }

            public IParameterRangeValue GetAsParameterRangeValue()
            {
                return Value.IsRange ? this : null;
            }
        }

        private class ParameterAdapter : IParameterFieldDefinition
        {
            private readonly ParameterFieldDefinition _parameter;
            private ParameterValues _pending = new ParameterValues();

            public ParameterAdapter(ParameterFieldDefinition parameter)
            {
                _parameter = parameter;
                foreach (ParameterValue value in parameter.CurrentValues)
                {
                    _pending.Add(value);
                }
            }

            public string Name
            {
                get { return _parameter.Name; }
            }

            public string ParameterFieldName
            {
                get { return _parameter.ParameterFieldName; }
            }

            public string PromptText
            {
                get { return _parameter.PromptText; }
            }

            public string ReportName
            {
                get { return _parameter.ReportName; }
            }

            public FieldValueType ValueType
            {
                get
                {
                    switch (_parameter.ParameterValueKind)
                    {
                        case ParameterValueKind.BooleanParameter: return FieldValueType.BooleanFieldType;
                        case ParameterValueKind.CurrencyParameter: return FieldValueType.CurrencyFieldType;
                        case ParameterValueKind.NumberParameter: return FieldValueType.NumberFieldType;
                        case ParameterValueKind.DateParameter: return FieldValueType.DateFieldType;
                        case ParameterValueKind.DateTimeParameter: return FieldValueType.DateTimeFieldType;
                        case ParameterValueKind.TimeParameter: return FieldValueType.TimeFieldType;
                        default: return FieldValueType.StringFieldType;
                    }
                }
            }

            public ParameterDiscreteOrRangeKind DiscreteOrRangeKind
            {
                get { return _parameter.DiscreteOrRangeKind == CrystalDecisions.Shared.DiscreteOrRangeKind.RangeValue ? ParameterDiscreteOrRangeKind.Range : ParameterDiscreteOrRangeKind.Discrete; }
            }

            public bool HasCurrentValue
            {
                get { return _parameter.HasCurrentValue; }
            }

            public IList<IParameterValue> CurrentValues
            {
                get { return _parameter.CurrentValues.Select(v => (IParameterValue)new ValueAdapter(v)).ToList(); }
            }

            public IParameterValue[] DefaultValues
            {
                get { return _parameter.DefaultValues.Select(v => (IParameterValue)new ValueAdapter(v)).ToArray(); }
            }

            public bool EnableAllowEditingDefaultValue
            {
                get { return _parameter.EnableAllowEditingDefaultValue; }
            }

            public bool EnableAllowMultipleValue
            {
                get { return _parameter.EnableAllowMultipleValue; }
            }

            public bool InUse
            {
                get { return _parameter.InUse; }
            }

            public object CurrentValue
            {
                set
                {
                    ClearCurrentValues();
                    AddCurrentDiscreteValue(value);
                    ApplyCurrentValues();
                }
            }

            public void ClearCurrentValues()
            {
                _pending = new ParameterValues();
            }

            public void AddCurrentRangeValue(object startValue, object endValue)
            {
                _pending.Add(new ParameterRangeValue { StartValue = startValue, EndValue = endValue });
            }

            public void AddCurrentDiscreteValue(object value)
            {
                _pending.AddValue(value);
            }

            public void ApplyCurrentValues()
            {
                if (_pending.Count > 1 && !_parameter.EnableAllowMultipleValue)
                {
                    throw new ArgumentException(string.Format("{0} takes only one value.", Name));
                }
                var values = new ParameterValues();
                foreach (ParameterValue value in _pending)
                {
                    var range = value as ParameterRangeValue;
                    if ((range != null) != (DiscreteOrRangeKind == ParameterDiscreteOrRangeKind.Range))
                    {
                        throw new ArgumentException(string.Format("{0} does not take {1} values.", Name, range != null ? "range" : "discrete"));
                    }
                    if (range == null)
                    {
                        values.AddValue(Coerce(((ParameterDiscreteValue)value).Value));
                        continue;
                    }
                    var coerced = new ParameterRangeValue { StartValue = Coerce(range.StartValue), EndValue = Coerce(range.EndValue) };
                    if (Comparer.Default.Compare(coerced.StartValue, coerced.EndValue) > 0)
                    {
                        throw new ArgumentException("The begin value of the range is after its end value.");
                    }
                    values.Add(coerced);
                }
                _parameter.ApplyCurrentValues(values);
            }

            // The value as the parameter's type; text is read in the current culture.
            private object Coerce(object value)
            {
                try
                {
                    switch (ValueType)
                    {
                        case FieldValueType.StringFieldType:
                            return (string)value;
                        case FieldValueType.BooleanFieldType:
                            return value is string ? bool.Parse((string)value) : (bool)value;
                        case FieldValueType.CurrencyFieldType:
                        case FieldValueType.NumberFieldType:
                            return value is string ? double.Parse((string)value, CultureInfo.CurrentCulture) : (double)value;
                        default:
                            return value is string ? DateTime.Parse((string)value, CultureInfo.CurrentCulture) : (DateTime)value;
                    }
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is NullReferenceException)
                {
                    throw new ArgumentException(string.Format("'{0}' is not a valid value for {1}.", value, Name));
                }
            }
        }
    }
}
