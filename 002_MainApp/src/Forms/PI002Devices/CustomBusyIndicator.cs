/*
 * A BusyIndicator that keeps the toolkit's default look and raises a plain IsBusyChanged event, so
 * forms can react when busy work ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MainApp.Forms.ModbusDevices;
using Modbus;
using OxyPlot;
using Xceed.Wpf.Toolkit;

namespace MainApp.Forms.PI002Devices
{
    class CustomBusyIndicator : BusyIndicator
    {
        public event EventHandler IsBusyChanged;
        public CustomBusyIndicator() : base()
        {
            // Points Style at the resource keyed by the base BusyIndicator type, because a
            // subclass would otherwise look for a style keyed by its own type.
            base.SetResourceReference(StyleProperty, typeof(BusyIndicator));
        }

        protected override void OnIsBusyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsBusyChanged(e);
            // Raised after the base handling, on each IsBusy change in either direction.
            IsBusyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
