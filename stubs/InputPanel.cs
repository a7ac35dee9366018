// Stand-in for the device's soft keyboard (Microsoft.WindowsCE.Forms.InputPanel on Windows Mobile).
// These machines have no soft keyboard: Enabled only records whether it would show, and
// EnabledChanged is raised when that changes.
namespace Microsoft.WindowsCE.Forms
{
    using System;

    public class InputPanel
    {
        private bool enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                if (this.enabled != value)
                {
                    this.enabled = value;
                    if (EnabledChanged != null)
                    {
                        EnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
