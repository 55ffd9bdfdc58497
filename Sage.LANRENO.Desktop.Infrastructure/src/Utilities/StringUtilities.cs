using System.Text.RegularExpressions;

namespace Sage.LANRENO.Desktop.Infrastructure.Utilities
{
    public static class StringUtilities
    {
        /// <summary>
        /// The tooltip without the product word "Solvinor" (and the spaces after it);
        /// null stays null.
        /// </summary>
        public static string StripSolvinorFromToolTip(string toolTip)
        {
            if (string.IsNullOrEmpty(toolTip))
            {
                return toolTip;
            }

            return Regex.Replace(toolTip, @"\bSolvinor\b\s*", string.Empty).Trim();
        }
    }
}
