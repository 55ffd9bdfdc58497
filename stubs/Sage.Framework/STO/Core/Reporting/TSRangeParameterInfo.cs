// Stand-in for Sage.STO.Core.Reporting.TSRangeParameterInfo (the maker's reporting core):
// naming rules of the "tsRange" lookup parameters. The stand-in's rules: a lookup parameter is
// named "tsRange(<name>)"; its lookup criteria lie in the formula "tsRangeLookup(<name>)", whose
// text is a quoted string "<file extension>;<file id>;<id field>;<key number>;<description field>".
using System;

namespace Sage.STO.Core.Reporting
{
    public static class TSRangeParameterInfo
    {
        public static string TSRangeParameterNamePrefix
        {
            get { return "tsRange("; }
        }

        public static bool IsTSRangeParameterName(string parameterFieldName)
        {
            return parameterFieldName != null && parameterFieldName.StartsWith(TSRangeParameterNamePrefix, StringComparison.Ordinal);
        }

        public static bool GetTSRangeLookupCriteriaFormulaName(string parameterFieldName, ref string formulaName)
        {
            if (!IsTSRangeParameterName(parameterFieldName))
            {
                return false;
            }
            formulaName = "tsRangeLookup(" + parameterFieldName.Substring(TSRangeParameterNamePrefix.Length);
            return true;
        }

        public static bool GetTSRangeLookupCriteria(string formulaText, ref string filenameExtension, ref int fileID, ref string idFieldName, ref int keyNumber, ref string descriptionField)
        {
            if (formulaText == null)
            {
                return false;
            }
            string[] parts = formulaText.Trim().Trim('"').Split(';');
            int id, key;
            if (parts.Length != 5 || !int.TryParse(parts[1], out id) || !int.TryParse(parts[3], out key))
            {
                return false;
            }
            filenameExtension = parts[0].Trim();
            fileID = id;
            idFieldName = parts[2].Trim();
            keyNumber = key;
            descriptionField = parts[4].Trim();
            return true;
        }
    }
}
