/*
 * Adapts an ordinary settings form to the host's IChildPanel contract by moving that form's first
 * control into a borderless panel that the host sizes and focuses. The host sends sizes in twips
 * through SetSize. SetSize converts them with the screen DPI, then checks them against the client
 * area of the parent window, read through user32. OnResize keeps the moved control filling the
 * panel. Save passes through to the wrapped form when that form implements ISettingsSave.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using S50cBL22;
using stdole;

namespace BravaVan.Sage50c.Forms.Settings
{
    /// <summary>
    /// Hosts the first control of a settings form inside a borderless child panel.
    /// The original form stays hidden and is disposed together with this panel.
    /// </summary>
    public class SettingsPanel : Form, S50cBL22.IChildPanel
    {
        private readonly string _title;
        private Form _inner;
        /// <summary>
        /// The moved control, or null when the wrapped form is null or has no controls; every
        /// member checks it before use.
        /// </summary>
        private Control _page;

        /// <summary>
        /// GetParent and GetClientRect are used only by SetSize to read the host window's client
        /// size in pixels.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetParent(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hwnd, out RECT rect);

        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public SettingsPanel(string title, Form inner)
        {
            _title = title ?? string.Empty;
            Text = _title;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;

            _inner = inner;
            // With no form or no controls, the panel stays empty and later calls fall back to the
            // panel itself.
            if (_inner == null || _inner.Controls.Count == 0)
                return;

            // Only the first control moves; any other controls stay on the hidden form.
            _page = _inner.Controls[0];
            _inner.Controls.Remove(_page);

            _page.Dock = DockStyle.Fill;
            _page.Margin = Padding.Empty;
            Controls.Add(_page);

            // The hidden form never appears on screen or in the taskbar.
            _inner.ShowInTaskbar = false;
            _inner.Visible = false;
        }

        /// <summary>
        /// The moved control now belongs to this panel's Controls and is disposed by base.Dispose;
        /// the hidden form is disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _inner != null)
            {
                _inner.Dispose();
                _inner = null;
            }

            base.Dispose(disposing);
        }

        public int Handler => Handle.ToInt32();
        public StdPicture Picture => null;
        public string Title => _title;
        public string Description => _title;

        public void SetSize(float width, float height)
        {
            try
            {
                // Coordinates arrive in twips (1440 per inch).
                var dpiX = 96;
                var dpiY = 96;
                if (IsHandleCreated)
                    using (var g = CreateGraphics())
                    {
                        dpiX = (int)g.DpiX;
                        dpiY = (int)g.DpiY;
                    }

                // For example, at 96 DPI, 15000 twips is 15000 * 96 / 1440 = 1000 pixels.
                var pixelWidth = (int)Math.Round(width * dpiX / 1440.0);
                var pixelHeight = (int)Math.Round(height * dpiY / 1440.0);

                var parent = IsHandleCreated ? GetParent(Handle) : IntPtr.Zero;
                if (parent != IntPtr.Zero && GetClientRect(parent, out var host))
                {
                    // Width example: with an estimate of 1000, a host width of 1200 is used. A
                    // host width of 2000 or more, or one not above 1000, keeps 1000.
                    var hostW = host.Right - host.Left;
                    var hostH = host.Bottom - host.Top;
                    // Prefer pixels from the host window over oversized twip->pixel estimates.
                    if (hostW > pixelWidth && hostW < pixelWidth * 2)
                        pixelWidth = hostW;
                    // Height takes the host height minus 2, but never less than the twip estimate.
                    // For an estimate of 480, a host height of 600 gives 598, while a host height
                    // of 960 or more is ignored and 480 is kept.
                    if (hostH > pixelHeight && hostH < pixelHeight * 2)
                        pixelHeight = Math.Max(pixelHeight, hostH - 2);
                }

                // Sizes of 2 pixels or less skip SetBounds, but the panel is still shown.
                if (pixelWidth > 2 && pixelHeight > 2)
                    SetBounds(0, 0, pixelWidth, pixelHeight);

                Visible = true;
                if (_page != null)
                {
                    _page.Visible = true;
                    _page.Bounds = ClientRectangle;
                }
            }
            catch
            {
                // Layout only — never propagate host callback failures.
            }
        }

        public void SetFocus()
        {
            try
            {
                Visible = true;
                if (_page != null)
                {
                    _page.Visible = true;
                    _page.Focus();
                }
                else
                {
                    Focus();
                }
            }
            catch
            {
                // Focus is cosmetic.
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A zero client size, as when the panel is minimized, leaves the page bounds
            // unchanged.
            if (_page != null && ClientSize.Width > 0 && ClientSize.Height > 0)
                _page.Bounds = ClientRectangle;
        }

        public bool OnMenuItem(string menuItemId)
        {
            return false;
        }

        public bool CheckIDValue(string value)
        {
            return true;
        }

        public void SetBackcolor(int value)
        {
        }

        public bool BeforeOk()
        {
            return true;
        }

        public bool BeforeCancel()
        {
            return true;
        }

        public void Save()
        {
            // Forwards only when the wrapped form implements ISettingsSave. FormConfig does, and
            // its SaveFromHost calls Save without the save button's checks.
            if (_inner is ISettingsSave savable)
                savable.SaveFromHost();
        }
    }
}
