/*
 * Reads the default Bluetooth adapter's radio and reports its state as an EnumBTState value,
 * either once or continuously through a callback. Both paths stop at the first missing piece
 * (adapter, then radio) and report Unknown. The watching path first asks for radio access and, if
 * it is denied, returns a no-op disposable without ever invoking the callback. When a radio is
 * found, a BluetoothRadioWatcher subscribes to its StateChanged event and pushes the current state
 * at once, so the caller sees a value before any change happens.
 */
using System;
using System.Threading.Tasks;
using evreNia.Notebook.Contracts.Bluetooth;
using Windows.Devices.Bluetooth;
using Windows.Devices.Radios;

namespace evreNia.Bluetooth.WinRT
{
    public partial class BluetoothHelper
    {
        public static async Task<EnumBTState> IsBluetoothEnabledAsync()
        {
            BluetoothAdapter adapter = await BluetoothAdapter.GetDefaultAsync();
            if (adapter == null) return EnumBTState.Unknown;

            Radio bluetoothRadio = await adapter.GetRadioAsync();

            // 有蓝牙适配器但没有射频对象
            if (bluetoothRadio == null) return EnumBTState.Unknown;

            // The radio state is converted by its numeric value, with no mapping between the two
            // enums.
            return (EnumBTState)bluetoothRadio.State;
        }

        public static async Task<IDisposable> WatchBluetoothStateAsync(Action<int> onStateChanged)
        {
            if (onStateChanged == null) throw new ArgumentNullException(nameof(onStateChanged));

            var accessStatus = await Radio.RequestAccessAsync();
            if (accessStatus != RadioAccessStatus.Allowed)
            {
                return EmptyDisposable.Instance;
            }

            BluetoothAdapter adapter = await BluetoothAdapter.GetDefaultAsync();
            if (adapter == null)
            {
                onStateChanged((int)EnumBTState.Unknown);
                return EmptyDisposable.Instance;
            }

            Radio radio = await adapter.GetRadioAsync();
            if (radio == null)
            {
                onStateChanged((int)EnumBTState.Unknown);
                return EmptyDisposable.Instance;
            }

            return new BluetoothRadioWatcher(radio, onStateChanged);
        }

        private sealed partial class BluetoothRadioWatcher : IDisposable
        {
            private readonly Radio _radio;
            private readonly Action<int> _onStateChanged;
            /// <summary>
            /// Holds the same delegate instance that was attached to StateChanged, so it can be
            /// detached by reference.
            /// </summary>
            private readonly Windows.Foundation.TypedEventHandler<Radio, object> _handler;
            private bool _disposed;

            public BluetoothRadioWatcher(Radio radio, Action<int> onStateChanged)
            {
                _radio = radio;
                _onStateChanged = onStateChanged;
                _handler = new Windows.Foundation.TypedEventHandler<Radio, object>(OnRadioStateChanged);
                _radio.StateChanged += _handler;
                // Reports the state at subscription time, so the callback runs once even if the
                // radio never changes.
                _onStateChanged((int)_radio.State);
            }

            private void OnRadioStateChanged(Radio sender, object args)
            {
                // Once _disposed is set, late events are dropped instead of reaching the callback.
                if (_disposed) return;
                _onStateChanged((int)sender.State);
            }
        }

        private sealed class EmptyDisposable : IDisposable
        {
            /// <summary>
            /// One shared no-op instance is returned on every early exit, so callers can always
            /// dispose the result without a null check.
            /// </summary>
            public static readonly EmptyDisposable Instance = new EmptyDisposable();

            public void Dispose()
            {
            }
        }
    }
}
