using System;

namespace evreNia.Bluetooth.WinRT
{
    public partial class BluetoothHelper
    {
        private sealed partial class BluetoothRadioWatcher
        {
            public void Dispose()
            {
                _disposed = true;
                _radio.StateChanged -= _handler;
            }
        }
    }
}
