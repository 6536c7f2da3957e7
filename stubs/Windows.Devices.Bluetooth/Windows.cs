// Stand-in for the Windows Runtime Bluetooth surface (Windows.Devices.Bluetooth*, Windows.Devices.Radios,
// Windows.Devices.Enumeration, Windows.Storage.Streams, Windows.Foundation) and for the WinRT task/buffer
// helpers of System.Runtime.WindowsRuntime, which net48 lacks here. It behaves as a machine without a
// Bluetooth adapter: no adapter, no devices, a watcher that finds nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> Task { get; }
    }

    internal sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        public AsyncOperation(TResult result) { Task = System.Threading.Tasks.Task.FromResult(result); }
        public Task<TResult> Task { get; }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source) => source.Task;
        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.Task.GetAwaiter();
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source) => new global::Windows.Storage.Streams.Buffer(source);
        public static byte[] ToArray(this IBuffer source) => (byte[])((global::Windows.Storage.Streams.Buffer)source).Data.Clone();
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class Buffer : IBuffer
    {
        public Buffer(byte[] data) { Data = data; }
        public byte[] Data { get; }
        public uint Length => (uint)Data.Length;
    }

    public sealed class DataReader : IDisposable
    {
        private readonly byte[] _data;
        private int _position;
        private DataReader(byte[] data) { _data = data; }
        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((Buffer)buffer).Data);
        public uint UnconsumedBufferLength => (uint)(_data.Length - _position);
        public void ReadBytes(byte[] value) { Array.Copy(_data, _position, value, 0, value.Length); _position += value.Length; }
        public void Dispose() { }
    }
}

namespace Windows.Devices.Radios
{
    public enum RadioState { Unknown, On, Off, Disabled }
    public enum RadioAccessStatus { Unspecified, Allowed, DeniedByUser, DeniedBySystem }

    public sealed class Radio
    {
        public RadioState State { get; private set; }
        public event TypedEventHandler<Radio, object> StateChanged;
        public static IAsyncOperation<RadioAccessStatus> RequestAccessAsync() => new AsyncOperation<RadioAccessStatus>(RadioAccessStatus.Allowed);
    }
}

namespace Windows.Devices.Enumeration
{
    public sealed class DeviceInformationPairing
    {
        public bool IsPaired { get; }
    }

    public sealed class DeviceInformation
    {
        public DeviceInformationPairing Pairing { get; } = new DeviceInformationPairing();
    }
}

namespace Windows.Devices.Bluetooth
{
    using Windows.Devices.Bluetooth.GenericAttributeProfile;
    using Windows.Devices.Bluetooth.Rfcomm;
    using Windows.Devices.Radios;

    public enum BluetoothCacheMode { Cached, Uncached }
    public enum BluetoothConnectionStatus { Disconnected, Connected }
    public enum BluetoothError { Success, OtherError }

    public sealed class BluetoothAdapter
    {
        public static IAsyncOperation<BluetoothAdapter> GetDefaultAsync() => new AsyncOperation<BluetoothAdapter>(null);
        public IAsyncOperation<Radio> GetRadioAsync() => new AsyncOperation<Radio>(null);
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        public BluetoothConnectionStatus ConnectionStatus { get; }
        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;
        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress) => new AsyncOperation<BluetoothLEDevice>(null);
        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid, BluetoothCacheMode cacheMode) => new AsyncOperation<GattDeviceServicesResult>(new GattDeviceServicesResult());
        public void Dispose() { }
    }

    public sealed class BluetoothDevice : IDisposable
    {
        public Windows.Devices.Enumeration.DeviceInformation DeviceInformation { get; } = new Windows.Devices.Enumeration.DeviceInformation();
        public static IAsyncOperation<BluetoothDevice> FromBluetoothAddressAsync(ulong address) => new AsyncOperation<BluetoothDevice>(null);
        public IAsyncOperation<RfcommDeviceServicesResult> GetRfcommServicesAsync(BluetoothCacheMode cacheMode) => new AsyncOperation<RfcommDeviceServicesResult>(null);
        public void Dispose() { }
    }
}

namespace Windows.Devices.Bluetooth.Rfcomm
{
    public sealed class RfcommDeviceServicesResult
    {
        public BluetoothError Error { get; } = BluetoothError.OtherError;
        public IReadOnlyList<RfcommDeviceService> Services { get; } = new RfcommDeviceService[0];
    }

    public sealed class RfcommDeviceService
    {
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable, ProtocolError, AccessDenied }
    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify, Indicate }
    public enum GattWriteOption { WriteWithResponse, WriteWithoutResponse }

    [Flags]
    public enum GattCharacteristicProperties : uint { None = 0, Read = 2, WriteWithoutResponse = 4, Write = 8, Notify = 16 }

    public sealed class GattDeviceServicesResult
    {
        public GattCommunicationStatus Status { get; } = GattCommunicationStatus.Unreachable;
        public IReadOnlyList<GattDeviceService> Services { get; } = new GattDeviceService[0];
    }

    public sealed class GattCharacteristicsResult
    {
        public GattCommunicationStatus Status { get; } = GattCommunicationStatus.Unreachable;
        public IReadOnlyList<GattCharacteristic> Characteristics { get; } = new GattCharacteristic[0];
    }

    public sealed class GattDeviceService : IDisposable
    {
        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid, BluetoothCacheMode cacheMode) => new AsyncOperation<GattCharacteristicsResult>(new GattCharacteristicsResult());
        public void Dispose() { }
    }

    public sealed class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; }
    }

    public sealed class GattCharacteristic
    {
        public GattCharacteristicProperties CharacteristicProperties { get; }
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;
        public IAsyncOperation<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue value) => new AsyncOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);
        public IAsyncOperation<GattCommunicationStatus> WriteValueAsync(IBuffer value, GattWriteOption writeOption) => new AsyncOperation<GattCommunicationStatus>(GattCommunicationStatus.Unreachable);
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public sealed class BluetoothLEManufacturerData
    {
        public ushort CompanyId { get; set; }
        public IBuffer Data { get; set; }
    }

    public sealed class BluetoothLEAdvertisement
    {
        public string LocalName { get; set; }
        public IList<BluetoothLEManufacturerData> ManufacturerData { get; } = new List<BluetoothLEManufacturerData>();
    }

    public sealed class BluetoothLEAdvertisementFilter
    {
        public BluetoothLEAdvertisement Advertisement { get; set; } = new BluetoothLEAdvertisement();
    }

    public sealed class BluetoothLEAdvertisementReceivedEventArgs
    {
        public BluetoothLEAdvertisement Advertisement { get; }
        public ulong BluetoothAddress { get; }
        public short RawSignalStrengthInDBm { get; }
    }

    public sealed class BluetoothLEAdvertisementWatcherStoppedEventArgs
    {
    }

    public enum BluetoothLEScanningMode { Passive, Active }

    public sealed class BluetoothLEAdvertisementWatcher
    {
        public BluetoothLEScanningMode ScanningMode { get; set; }
        public BluetoothLEAdvertisementFilter AdvertisementFilter { get; set; } = new BluetoothLEAdvertisementFilter();
        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;
        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementWatcherStoppedEventArgs> Stopped;
        public void Start() { }
        public void Stop() => Stopped?.Invoke(this, new BluetoothLEAdvertisementWatcherStoppedEventArgs());
    }
}
