/*
 * Holds one CMDevice and raises Changed when the property setter stores a different value, letting
 * listeners react to replacements.
 */
using System;

namespace SolbeTro
{
    /// <summary>
    /// Wrapper on CMDevice to notify of changes
    /// </summary>
    public class DeviceItem
    {
        private CMDevice devicePoco;
        public event EventHandler Changed;

        public CMDevice DevicePOCO
        {
            get
            {
                return devicePoco;
            }
            set
            {
                // A value that is not unequal to the current one under CMDevice's != is ignored,
                // so no event fires.
                if (devicePoco != value)
                {
                    devicePoco = value;
                    OnChanged();
                }
            }
        }

        public DeviceItem( CMDevice devicePoco)
        {
            // Sets the field directly, so the initial value never raises Changed.
            this.devicePoco = devicePoco;
        }

        protected virtual void OnChanged()
        {
            // With no subscribers, nothing is invoked.
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
