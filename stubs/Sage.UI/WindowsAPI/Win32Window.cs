// Stand-in for the window wrapper of the maker's UI library (Sage.UI.WindowsAPI): acts on the
// WinForms control a window handle belongs to in this process (a handle of another process, or
// none, is a null window on which the actions do nothing).
using System;
using System.Windows.Forms;

namespace Sage.UI.WindowsAPI
{
    public static class Win32Const
    {
        public const int SW_RESTORE = 9;
    }

    public class Win32Window
    {
        private readonly Control _control;

        public Win32Window(IntPtr handle)
        {
            _control = handle == IntPtr.Zero ? null : Control.FromHandle(handle);
        }

        private Win32Window(Control control)
        {
            _control = control;
        }

        public bool IsNull
        {
            get { return _control == null; }
        }

        public bool Minimized
        {
            get
            {
                Form form = _control as Form;
                return form != null && form.WindowState == FormWindowState.Minimized;
            }
        }

        public bool IsWindowEnabled()
        {
            return _control != null && _control.Enabled;
        }

        public void EnableWindow(bool enable)
        {
            if (_control != null)
            {
                _control.Enabled = enable;
            }
        }

        /// <summary>The first enabled form the window owns; a null window when there is none.</summary>
        public Win32Window GetEnabledPopup()
        {
            Form form = _control as Form;
            if (form != null)
            {
                foreach (Form owned in form.OwnedForms)
                {
                    if (owned.Enabled && owned.Visible)
                    {
                        return new Win32Window(owned);
                    }
                }
            }
            return new Win32Window((Control)null);
        }

        /// <summary>Only SW_RESTORE is acted on: a minimized form is restored and shown.</summary>
        public void ShowWindow(int command)
        {
            Form form = _control as Form;
            if (form != null && command == Win32Const.SW_RESTORE)
            {
                form.WindowState = FormWindowState.Normal;
                form.Show();
            }
        }

        public void BringWindowToTop()
        {
            if (_control != null)
            {
                _control.BringToFront();
            }
        }

        public void ClearWindowRegion()
        {
            if (_control != null)
            {
                _control.Region = null;
            }
        }

        public void SetWindowRectangularRegion(int x, int y, int width, int height)
        {
            if (_control != null)
            {
                _control.Region = new System.Drawing.Region(new System.Drawing.Rectangle(x, y, width, height));
            }
        }
    }
}
