// Stand-in for the report contracts of the maker's reporting core (Sage.STO.Core.Reporting):
// a loaded report (IReport), its parameter and formula definitions and parameter values, with
// the enums they use. The implementation over a report document lies with the Crystal stand-in
// (ThirdParty.Wpf, Sage.Business.Reporting.CrystalReportAdapter); ReportFactory gives a report
// that works on report files only.
using System.Collections.Generic;

namespace Sage.STO.Core.Reporting
{
    public enum FieldValueType
    {
        BooleanFieldType,
        StringFieldType,
        CurrencyFieldType,
        NumberFieldType,
        DateFieldType,
        DateTimeFieldType,
        TimeFieldType
    }

    public enum ParameterDiscreteOrRangeKind
    {
        Discrete,
        Range
    }

    public enum LetterheadType
    {
        None,
        Stationary,
        Custom
    }

    public interface IReport
    {
        IEnumerable<IParameterFieldDefinition> ParameterFieldDefinitions { get; }
        /// <summary>The formula of that name, or null when the report has none.</summary>
        IFormulaFieldDefinition GetFormulaFieldDefinition(string name);
        LetterheadType SelectedLetterheadType { get; set; }
        string CustomLetterheadImageFilename { get; set; }
        void InsertCustomLetterhead();
        /// <summary>The SQL credentials for the company in that folder; false when there are none.</summary>
        bool GetSQLConnectionInformation(string directory, ref string userName, ref string password);
        bool DoesReportNeedUpgrade(string reportFilename);
    }

    public interface IFormulaFieldDefinition
    {
        /// <summary>The formula text as written in the report, string literals with their quotes.</summary>
        string Text { get; }
    }

    public interface IParameterFieldDefinition
    {
        string Name { get; }
        string ParameterFieldName { get; }
        string PromptText { get; }
        string ReportName { get; }
        FieldValueType ValueType { get; }
        ParameterDiscreteOrRangeKind DiscreteOrRangeKind { get; }
        bool HasCurrentValue { get; }
        IList<IParameterValue> CurrentValues { get; }
        IParameterValue[] DefaultValues { get; }
        bool EnableAllowEditingDefaultValue { get; }
        bool EnableAllowMultipleValue { get; }
        bool InUse { get; }
        /// <summary>Sets and applies one discrete value; throws with a message when it does not fit.</summary>
        object CurrentValue { set; }
        void ClearCurrentValues();
        void AddCurrentRangeValue(object startValue, object endValue);
        void AddCurrentDiscreteValue(object value);
        /// <summary>Checks the values added since the last clear and makes them current; throws with a message when one does not fit.</summary>
        void ApplyCurrentValues();
    }

    public interface IParameterValue
    {
        /// <summary>Null when the value is a range.</summary>
        IParameterDiscreteValue GetAsParameterDiscreteValue();
        /// <summary>Null when the value is discrete.</summary>
        IParameterRangeValue GetAsParameterRangeValue();
    }

    public interface IParameterDiscreteValue
    {
        object DiscreteValue { get; }
    }

    public interface IParameterRangeValue
    {
        object StartValue { get; }
        object EndValue { get; }
    }
}
