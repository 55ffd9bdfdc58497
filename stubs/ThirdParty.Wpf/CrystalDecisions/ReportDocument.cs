// Stand-in for the Crystal Reports engine (CrystalDecisions.CrystalReports.Engine): a report
// document loaded from a report file with its tables, parameters and formulas.
// The stand-in's report file is XML:
//   <Report Version="2" Title="Trial Balance">
//     <Table Name="ACCOUNTS" Location="Accounts.acm"/>
//     <Parameter Name="As Of" Prompt="Enter the date" Type="Date" Kind="Discrete" Multiple="false"
//                Editable="true" InUse="true" ReportName="">
//       <Default Value="2024-12-31"/>   (a range default: <Default Start="..." End="..."/>)
//     </Parameter>
//     <Formula Name="tsLetterhead">"Y"</Formula>
//   </Report>
// Type is Boolean, Currency, Date, DateTime, Number, String or Time; Kind is Discrete or Range;
// values are written in the invariant culture. Current values are the defaults given with Current="true".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>
    /// Crystal's ReportDocument derives from Component and is released with Close or Dispose; this
    /// stub derives from object, holds no file open after Load, and has neither method.
    /// </summary>
    public class ReportDocument
    {
        public ReportDocument()
        {
            DataDefinition = new DataDefinition();
            Database = new Database();
            SummaryInfo = new SummaryInfo();
        }

        public DataDefinition DataDefinition { get; private set; }
        public Database Database { get; private set; }
        public SummaryInfo SummaryInfo { get; private set; }

        public void Load(string filename)
        {
            XElement root = XDocument.Load(filename).Root;
            if (root == null || root.Name.LocalName != "Report")
            {
                // A file whose root is not Report gives InvalidDataException here, and a file that
                // is not XML gives the XmlException from XDocument.Load; Crystal's Load reports a
                // bad report file with its own LoadSaveReportException instead.
                throw new InvalidDataException(string.Format("{0} is not a report file.", filename));
            }
            SummaryInfo.ReportTitle = (string)root.Attribute("Title") ?? Path.GetFileNameWithoutExtension(filename);
            Database.Tables.Clear();
            Database.Tables.AddRange(root.Elements("Table").Select(t => new Table((string)t.Attribute("Name"), (string)t.Attribute("Location"))));
            DataDefinition.FormulaFields.Clear();
            DataDefinition.FormulaFields.AddRange(root.Elements("Formula").Select(f => new FormulaFieldDefinition((string)f.Attribute("Name"), f.Value)));
            DataDefinition.ParameterFields.Clear();
            DataDefinition.ParameterFields.AddRange(root.Elements("Parameter").Select(ReadParameter));
        }

        private static ParameterFieldDefinition ReadParameter(XElement element)
        {
            var kind = (ParameterValueKind)Enum.Parse(typeof(ParameterValueKind), ((string)element.Attribute("Type") ?? "String") + "Parameter");
            var definition = new ParameterFieldDefinition
            {
                Name = (string)element.Attribute("Name"),
                PromptText = (string)element.Attribute("Prompt") ?? string.Empty,
                ReportName = (string)element.Attribute("ReportName") ?? string.Empty,
                ParameterValueKind = kind,
                DiscreteOrRangeKind = (string)element.Attribute("Kind") == "Range" ? DiscreteOrRangeKind.RangeValue : DiscreteOrRangeKind.DiscreteValue,
                EnableAllowMultipleValue = (bool?)element.Attribute("Multiple") ?? false,
                EnableAllowEditingDefaultValue = (bool?)element.Attribute("Editable") ?? true,
                InUse = (bool?)element.Attribute("InUse") ?? true
            };
            foreach (XElement value in element.Elements("Default"))
            {
                ParameterValue parsed = value.Attribute("Start") != null
                    ? new ParameterRangeValue { StartValue = Parse(kind, (string)value.Attribute("Start")), EndValue = Parse(kind, (string)value.Attribute("End")) }
                    : (ParameterValue)new ParameterDiscreteValue { Value = Parse(kind, (string)value.Attribute("Value")) };
                definition.DefaultValues.Add(parsed);
                if ((bool?)value.Attribute("Current") ?? false)
                {
                    definition.CurrentValues.Add(parsed);
                }
            }
            return definition;
        }

        private static object Parse(ParameterValueKind kind, string text)
        {
            switch (kind)
            {
                case ParameterValueKind.BooleanParameter:
                    return bool.Parse(text);
                case ParameterValueKind.CurrencyParameter:
                case ParameterValueKind.NumberParameter:
                    return double.Parse(text, CultureInfo.InvariantCulture);
                case ParameterValueKind.DateParameter:
                case ParameterValueKind.DateTimeParameter:
                case ParameterValueKind.TimeParameter:
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text ?? string.Empty;
            }
        }
    }

    public class SummaryInfo
    {
        public string ReportTitle { get; set; }
    }

    public class DataDefinition
    {
        public DataDefinition()
        {
            ParameterFields = new List<ParameterFieldDefinition>();
            FormulaFields = new List<FormulaFieldDefinition>();
        }

        public List<ParameterFieldDefinition> ParameterFields { get; private set; }
        public List<FormulaFieldDefinition> FormulaFields { get; private set; }
    }

    public class Database
    {
        public Database()
        {
            Tables = new List<Table>();
        }

        public List<Table> Tables { get; private set; }
    }

    public class Table
    {
        public Table(string name, string location)
        {
            Name = name;
            Location = location;
            LogOnInfo = new TableLogOnInfo();
        }

        public string Name { get; private set; }
        /// <summary>The file or table the report reads for this table.</summary>
        public string Location { get; set; }
        public TableLogOnInfo LogOnInfo { get; private set; }

        public void ApplyLogOnInfo(TableLogOnInfo logOnInfo)
        {
            LogOnInfo = logOnInfo;
        }
    }

    public class FormulaFieldDefinition
    {
        public FormulaFieldDefinition(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; private set; }
        public string Text { get; set; }
    }

    public class ParameterFieldDefinition
    {
        public ParameterFieldDefinition()
        {
            CurrentValues = new ParameterValues();
            DefaultValues = new ParameterValues();
        }

        public string Name { get; set; }

        public string ParameterFieldName
        {
            get { return Name; }
        }

        public string PromptText { get; set; }
        public string ReportName { get; set; }
        public ParameterValueKind ParameterValueKind { get; set; }
        public DiscreteOrRangeKind DiscreteOrRangeKind { get; set; }
        public bool EnableAllowMultipleValue { get; set; }
        public bool EnableAllowEditingDefaultValue { get; set; }
        public bool InUse { get; set; }
        public ParameterValues CurrentValues { get; private set; }
        public ParameterValues DefaultValues { get; private set; }

        public bool HasCurrentValue
        {
            get { return CurrentValues.Count > 0; }
        }

        /// <summary>Makes the given values the current ones.</summary>
        public void ApplyCurrentValues(ParameterValues values)
        {
            // This stub copies the given values in without checking their type or whether they are
            // discrete or range values, whereas Crystal's ApplyCurrentValues rejects values whose
            // type does not suit the parameter.
            if (ReferenceEquals(values, CurrentValues))
            {
                return;
            }
            List<ParameterValue> copy = values.ToList();
            CurrentValues.Clear();
            copy.ForEach(CurrentValues.Add);
        }
    }
}
