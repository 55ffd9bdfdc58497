/*
 * Writes a small report file to a temp path, loads it into a ReportDocument, and wraps its single
 * parameter definition through CrystalReportAdapter in a ParameterFieldViewModel. The test checks
 * what the view model reports for a multi-valued Time parameter whose name starts with tsRange.
 */
using System;
using System.IO;
using System.Linq;
using CrystalDecisions.CrystalReports.Engine;
using Sage.Business.Reporting;
using Sage.LANRENO.Shell.ViewModels;
using Xunit;

namespace Sage.Tests
{
    // Mono's Dispatcher lacks BeginInvoke(Delegate, object[]), through which ParameterFieldViewModel writes
    // every value; only what it does without the dispatcher runs here.
    public class ShellParameterFieldTests : IDisposable
    {
        /// <summary>
        /// The name is unique per test instance, and Dispose deletes the file after each test.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), "ShellParameterFieldTests-" + Guid.NewGuid().ToString("N") + ".rpt");

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void TimeLookupParameter_WithoutValue_ReadsNoValue_AndItsDefaultAsTimeOfDay()
        {
            // No current value is given, only a default. The view model reads that default text
            // "13:30:00" as a TimeSpan of 13 h 30 min.
            File.WriteAllText(_file, "<Report Version=\"2\"><Parameter Name=\"tsRange(Shifts)\" Type=\"Time\" Multiple=\"true\"><Default Value=\"13:30:00\" /></Parameter></Report>");
            var document = new ReportDocument();
            document.Load(_file);
            var parameter = new ParameterFieldViewModel(new CrystalReportAdapter(document).ParameterFieldDefinitions.Single());

            Assert.True(parameter.IsTSRange);
            Assert.Null(parameter.Value);
            Assert.Equal(new TimeSpan(13, 30, 0), parameter.DefaultValues.Single());
        }
    }
}
