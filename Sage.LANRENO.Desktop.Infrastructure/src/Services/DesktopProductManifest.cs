using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Sage.LANRENO.Desktop.Infrastructure.Interfaces.Service_Interfaces;
using Sage.Services;

namespace Sage.LANRENO.Desktop.Infrastructure.Services
{
    /// <summary>
    /// Object representing the product manifest
    /// </summary>
    public class DesktopProductManifest: IProductManifest, IDisposable
    {
        /// <summary>
        /// Created lazily on the first Suites read and released in Dispose; after Dispose, a later
        /// Suites read creates a new manifest.
        /// </summary>
        private volatile ProductManifest _manifest;
        private volatile int _disposeCount;

        /// <summary>
        /// Constructor
        /// </summary>
        public DesktopProductManifest()
        {
            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            CurrentVersion = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ver.Major, ver.Minor);
        }

        /// <summary>
        /// See <see cref="IProductManifest.Suites"/>
        /// </summary>
        public ArrayList Suites
        {
            get
            {
                // The check and the assignment are not atomic, so two threads reading at the same
                // moment can each create a manifest, and one of them is never disposed.
                // A manifest created after Dispose is released by the next Dispose call.
                if (_manifest == null) { _manifest = new ProductManifest(true); _disposeCount = 0; }
                return _manifest.Suites;
            }
        }
        /// <summary>
        /// See <see cref="IProductManifest.CurrentVersion"/>
        /// </summary>
        public string CurrentVersion { get; private set; }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <remarks>
        ///     Calling <see cref="Dispose()"/> to release the resources multiple
        ///     times does not result in further operations being performed.
        /// </remarks>
        public void Dispose()
        {
            // Only the first call sees a count of 1, so repeated or concurrent Dispose calls
            // release the manifest once.
            if (Interlocked.Increment(ref _disposeCount) == 1)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="bDisposing">
        ///     true to release both managed and unmanaged resources;
        ///     false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose (bool bDisposing) 
        {
            // On a finalizer path (false) the managed manifest is not touched.
            if (!bDisposing || _manifest == null)
            {
                return;
            }

            _manifest.Dispose();
            _manifest = null;
        }
    }
}
