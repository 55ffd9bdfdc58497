/*
 * Tests for the desktop task registrar: listing providers in full and by category, the audit trail
 * of additions and deletions after a timestamp, and a chained handler that cannot be created. Each
 * test gets the registrar from DesktopRegistrar.TaskRegistrar and starts in the empty folder that
 * the base class points SAGE_DESKTOP_ROOT at. The exact counts asserted below rely on that empty
 * start.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Sage.Desktop;
using Xunit;

namespace Sage.Tests
{
    public class RegistrationTaskTests : TempRootTestBase
    {
        /// <summary>
        /// Category identifiers. As the first test asserts, a provider registered with null or with
        /// an unrecognized category is reported under ThirdParty.
        /// </summary>
        private const string Suite = "F2647C1D-D95B-4725-A4D5-B21D2D14D554";
        private const string Product = "8CF4310B-E044-45d0-ADA3-98DDA1B0FB04";
        private const string ThirdParty = "A9A2758E-BD2E-404d-9889-2CFFFB725DBE";

        private static string[] Describe(ITaskInfoSet[] tasks)
        {
            // Flattens each entry to key, path and category joined by bars, then sorts the strings
            // so the comparison does not depend on the registrar's order.
            return tasks.Select(t => t.Key + "|" + t.Path + "|" + t.Category).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void TaskProviders_AreListedAllAndByCategory()
        {
            ITaskRegistrar registrar = DesktopRegistrar.TaskRegistrar;
            registrar.RegisterTasks("Suite1", @"C:\Suite", Suite);
            registrar.RegisterTasks("Prod1", @"C:\Prod", Product);
            registrar.RegisterTasks("Other2", @"C:\Other2", "not a category");
            registrar.RegisterTasks("Other1", @"C:\Other1", null);

            Assert.Equal(new[] { "Other1|C:\\Other1|" + ThirdParty, "Other2|C:\\Other2|" + ThirdParty, "Prod1|C:\\Prod|" + Product, "Suite1|C:\\Suite|" + Suite },
                Describe(registrar.GetRegisteredTaskInfo()));
            // Filtering by Product returns only the one provider registered with that category.
            Assert.Equal(new[] { "Prod1" }, registrar.GetRegisteredTaskInfoByCategory(Product).Select(t => t.Key));
            // Any unknown category asks for third-party providers, sorted by key.
            Assert.Equal(new[] { "Other1", "Other2" }, registrar.GetRegisteredTaskInfoByCategory("unknown").Select(t => t.Key));

            registrar.UnRegisterTasks("Prod1");
            // After Prod1 is removed, nothing is left in the Product category, and the full list
            // drops from four entries to three.
            Assert.Empty(registrar.GetRegisteredTaskInfoByCategory(Product));
            // Listing by category changed nothing stored.
            Assert.Equal(3, registrar.GetRegisteredTaskInfo().Length);
            // An empty key is rejected.
            Assert.Throws<ArgumentException>(() => registrar.RegisterTasks("", @"C:\Path", Suite));
        }

        [Fact]
        public void AuditTrail_ReportsAdditionsAndDeletionsAfterAStamp()
        {
            ITaskRegistrar registrar = DesktopRegistrar.TaskRegistrar;
            ITaskRegistrarAudit audit = (ITaskRegistrarAudit)registrar;
            registrar.RegisterTasks("Early", @"C:\Early", Suite);
            // The pause places Early's registration before the stamp, so the check right after it
            // sees no updates.
            Thread.Sleep(20);
            long stamp = audit.CurrentDateTimeStamp;
            Assert.False(audit.HaveUpdates(stamp));

            // The pause places the next three calls after the stamp.
            Thread.Sleep(20);
            registrar.RegisterTasks("Kept", @"C:\Kept", Suite);
            registrar.RegisterTasks("Dropped", @"C:\Dropped", Product);
            // A provider added and removed after the stamp appears only among the deletions, not
            // the additions.
            registrar.UnRegisterTasks("Dropped");

            Assert.True(audit.HaveAdditions(stamp));
            Assert.Equal(new[] { "Kept" }, audit.Additions(stamp).Select(t => t.Key));
            Assert.Equal(new[] { "Dropped" }, audit.Deletions(stamp));
            // Stamp 0 reports every addition still registered, Early and Kept. They are sorted
            // because the test does not assert an order.
            Assert.Equal(new[] { "Early", "Kept" }, audit.Additions(0).Select(t => t.Key).OrderBy(k => k));
            Thread.Sleep(20);
            // A fresh stamp, taken after another pause, sees none of the earlier changes.
            Assert.False(audit.HaveUpdates(audit.CurrentDateTimeStamp));
        }

        [Fact]
        public void ChainedHandler_ThatCannotBeCreatedIsLoggedAndSkipped()
        {
            ITaskRegistrar registrar = DesktopRegistrar.TaskRegistrar;
            // The handler is stored before it is created; creating it fails (no such COM class).
            Assert.ThrowsAny<Exception>(() => registrar.RegisterChainedHandler("Missing.TaskHandler"));

            // A handler that failed to be created does not stop later registrations.
            registrar.RegisterTasks("Tasks1", @"C:\Tasks1", Suite);

            Assert.Equal(new[] { "Tasks1" }, registrar.GetRegisteredTaskInfo().Select(t => t.Key));
            // The failure is written to Logs/EventLog.txt under the test's root folder.
            string log = File.ReadAllText(Path.Combine(Root, "Logs", "EventLog.txt"));
            Assert.Contains("Error creating chained handler for class 'Missing.TaskHandler'.", log);

            registrar.UnRegisterChainedHandler("Missing.TaskHandler");
            registrar.UnRegisterTasks("Tasks1");
            // Removing the handler and the tasks adds no log lines, so the creation error stays
            // the only one.
            Assert.Single(File.ReadAllLines(Path.Combine(Root, "Logs", "EventLog.txt")));
        }
    }
}
