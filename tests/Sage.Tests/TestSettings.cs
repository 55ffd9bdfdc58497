using System;
using System.IO;
using Xunit;

// The stand-ins read one root folder from an environment variable, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.Tests
{
    /// <summary>Points SAGE_DESKTOP_ROOT at a fresh temp folder for one test and restores it after.</summary>
    public abstract class TempRootTestBase : IDisposable
    {
        private readonly string _savedRoot = Environment.GetEnvironmentVariable("SAGE_DESKTOP_ROOT");
        protected readonly string Root;

        protected TempRootTestBase()
        {
            Root = Path.Combine(Path.GetTempPath(), GetType().Name + "-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SAGE_DESKTOP_ROOT", Root);
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("SAGE_DESKTOP_ROOT", _savedRoot);
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }
    }
}
