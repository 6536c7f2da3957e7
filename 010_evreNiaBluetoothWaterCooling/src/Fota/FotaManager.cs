using System;
using System.Threading;
using System.Threading.Tasks;
using evreNia.Notebook.Contracts.Bluetooth.WaterCooling;
using evreNia.Notebook.Contracts.WaterCooling;

namespace evreNia.Bluetooth.WaterCooling.Fota
{
    /// <summary>
    /// Manages the OTA (over-the-air) firmware update workflow for a
    /// <see cref="IWaterCoolingProtocol"/> device.
    /// <para>
    /// The caller drives the workflow by:
    /// 1. Setting firmware data via <see cref="SetFirmware"/>.
    /// 2. Calling <see cref="PrepareToUpdateAsync"/> — checks if update is needed.
    /// 3. Calling <see cref="StartOtaAsync"/> — begins the block-send loop.
    /// OTA state notifications arrive through <see cref="IWaterCoolingProtocol.OtaStateNotified"/>.
    /// </para>
    /// </summary>
    public sealed class FotaManager : IDisposable
    {
        private const string Tag = "FotaManager";
        private const int RetryDelayMs = 300;

        private readonly IWaterCoolingProtocol _protocol;
        /// <summary>
        /// Serialises every state change; public calls and device notifications all run under it.
        /// SemaphoreSlim is not re-entrant, so no code holding it may await another method that
        /// takes it.
        /// </summary>
        private readonly SemaphoreSlim _stateLock = new SemaphoreSlim(1, 1);

        // ------------------------------------------------------------------
        // Firmware data
        // ------------------------------------------------------------------

        private byte[] _firmwareData;
        private byte[] _hashData = Array.Empty<byte>();
        private uint _firmwareVersion = OtaCommandCode.UndefinedFirmwareVersion;

        /// <summary>Maximum BLE payload MTU. Mirrors <see cref="IWaterCoolingProtocol.MaxPayloadMtu"/>.</summary>
        public int MaxPayloadMtu
        {
            get => _protocol.MaxPayloadMtu;
            set => _protocol.MaxPayloadMtu = value;
        }

        /// <summary>Firmware data length in bytes.</summary>
        public int FirmwareSize => _firmwareData?.Length ?? 0;

        /// <summary>MD5 hash in hex (first 8 chars).</summary>
        public string HashHex => _hashData.Length == 4
            ? BitConverter.ToString(_hashData).Replace("-", "")
            : "N/A";

        /// <summary>Whether the block-send loop is currently active.</summary>
        public bool IsUpdating => _isUpdating;

        // ------------------------------------------------------------------
        // Cursor / progress
        // ------------------------------------------------------------------

        private int _fileOffset;
        private int _blockOffset;
        private int _blockSize;

        // ------------------------------------------------------------------
        // Update flags
        // ------------------------------------------------------------------

        private bool _allowedUpdate;
        private bool _isUpdating;
        private bool _isUpdatePause;
        private int _retryCount;

        // ------------------------------------------------------------------
        // Timeout handling
        // ------------------------------------------------------------------

        private CancellationTokenSource _timeoutCts;
        private CancellationTokenSource _blockCts;  // cancels queued/active send loop

        // ------------------------------------------------------------------
        // Events
        // ------------------------------------------------------------------

        /// <summary>Raised when the device reports whether a firmware update is allowed.</summary>
        public event Action<bool> OnOtaAllowUpdate;

        /// <summary>Raised when the block-send loop starts.</summary>
        public event Action OnOtaStart;

        /// <summary>Raised periodically during the update with the completion percentage (0–100).</summary>
        public event Action<int> OnOtaProgress;

        /// <summary>Raised when the firmware upload completes successfully.</summary>
        public event Action OnOtaFinish;

        /// <summary>Raised when the update is paused.</summary>
        public event Action OnOtaPause;

        /// <summary>Raised when the update resumes after a pause.</summary>
        public event Action OnOtaContinue;

        /// <summary>Raised when the device reports an OTA error. Parameter is the raw error state byte.</summary>
        public event Action<byte> OnOtaError;

        /// <summary>Raised when the device reports the firmware is already up-to-date.</summary>
        public event Action OnOtaNoUpdateNeeded;

        // ------------------------------------------------------------------
        // Construction
        // ------------------------------------------------------------------

        public FotaManager(IWaterCoolingProtocol protocol)
        {
            // The subscription made here is removed only in Dispose, so an undisposed manager
            // keeps receiving OTA states.
            _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
            _protocol.OtaStateNotified += OnProtocolOtaStateNotified;
        }

        /// <summary>
        /// The handler returns at once, and the work runs on the returned task. Nothing observes
        /// that task, so an exception thrown there is not seen by the protocol raiser.
        /// </summary>
        private void OnProtocolOtaStateNotified(object sender, OtaStateNotifiedEventArgs e)
        {
            // Fire-and-forget
            _ = HandleOtaStateAsync(e.StateCode);
        }

        // ==================================================================
        // Public API
        // ==================================================================

        /// <summary>
        /// Prepare firmware data and checksum before the update loop starts.
        /// Must be called once before <see cref="PrepareToUpdateAsync"/>.
        /// </summary>
        public void SetFirmware(byte[] firmwareData)
        {
            _firmwareData = firmwareData ?? throw new ArgumentNullException(nameof(firmwareData));
            // Only the first 4 bytes of the MD5 are kept. They are sent in the OtaGetInfo request.
            _hashData = ComputeHash(firmwareData);
            // A new image restarts at offset 0 with an undefined block size of -1 until the device
            // answers OtaGetInfo.
            ResetDataCursor();
        }

        /// <summary>
        /// Set firmware version to report to the device.
        /// Defaults to <see cref="OtaCommandCode.UndefinedFirmwareVersion"/> (0xFFFFFFFF) if not set.
        /// </summary>
        public void SetFirmwareVersion(uint version) => _firmwareVersion = version;

        /// <summary>
        /// Check whether the device already has the exact same firmware checksum.
        /// Call before <see cref="PrepareToUpdateAsync"/> to short-circuit when no update is needed.
        /// </summary>
        public async Task<bool> CheckSameFirmwareAsync()
        {
            return await IsSameFirmwareAsDeviceAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Query the device for the current firmware checksum and compare with the local firmware.
        /// Returns true if checksums match.
        /// </summary>
        private async Task<bool> IsSameFirmwareAsDeviceAsync()
        {
            // Without firmware there is nothing to compare, so the result counts as "different".
            if (_firmwareData == null) return false;
            object result = await _protocol.GetDeviceStatusAsync(EnumNotifyType.FirmwareChecksum).ConfigureAwait(false);
            // Any non-uint reply, including null, is treated as a mismatch rather than an error.
            if (!(result is uint deviceChecksum)) return false;
            return FirmwareChecksumHelper.IsSameChecksum(deviceChecksum, _firmwareData);
        }

        /// <summary>
        /// Requests OTA info from the device
        /// (start address, block size, allow-update flag) based on the firmware checksum.
        /// After this call succeeds, invoke <see cref="StartOtaAsync"/> to begin sending.
        /// </summary>
        public async Task PrepareToUpdateAsync()
        {
            bool shouldSendNextBlock = false;

            await _stateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // The core may await device I/O while the lock is held. That keeps notifications
                // out until the reply is parsed.
                shouldSendNextBlock = await PrepareToUpdateCoreAsync().ConfigureAwait(false);
            }
            finally
            {
                _stateLock.Release();
            }

            // Sending starts only after the release, because SendNextBlockAsync may take the lock
            // itself and would deadlock otherwise.
            if (shouldSendNextBlock)
                await SendNextBlockAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Begin the block-send loop. Must be called after <see cref="PrepareToUpdateAsync"/>
        /// reports <c>OnOtaAllowUpdate(true)</c>.
        /// </summary>
        public async Task StartOtaAsync()
        {
            bool canStart = false;
            await _stateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Does nothing unless the last OtaGetInfo reply allowed the update.
                if (_allowedUpdate && _firmwareData != null)
                {
                    _isUpdating = true;
                    // A fresh cancellation source is created so that a stale send loop from an
                    // earlier attempt stops first.
                    BeginBlockSend();
                    OnOtaStart?.Invoke();
                    canStart = true;
                }
            }
            finally
            {
                _stateLock.Release();
            }

            if (canStart)
                await SendNextBlockAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reset all OTA state. Call when the app leaves the OTA screen or
        /// when the session is torn down without completing.
        /// </summary>
        public void Reset()
        {
            // This is a blocking wait, so calling it on a thread that a pending lock holder needs
            // can stall.
            _stateLock.Wait();
            try
            {
                CancelBlockSend();
                ResetFlags();
                _retryCount = 0;
            }
            finally
            {
                _stateLock.Release();
            }
        }

        /// <summary>
        /// Does nothing; OTA state arrives via <see cref="IWaterCoolingProtocol.OtaStateNotified"/>.
        /// </summary>
        [Obsolete("FOTA 状态由 WaterCoolingProtocol.OtaStateNotified 投递；请勿与 Protocol 重复解析 DataReceived。")]
        public void HandleNotification(byte[] rawFrame)
        {
            // no-op: OTA state arrives via protocol.OtaStateNotified
        }

        // ==================================================================
        // State machine
        // ==================================================================

        private async Task HandleOtaStateAsync(byte stateCode)
        {
            bool shouldSendNextBlock = false;
            bool shouldPrepareUpdate = false;
            bool shouldRetryAfterDelay = false;

            await _stateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Any state from the device counts as the answer to the current block, so the
                // pending timeout is dropped.
                CancelTimeout();

                switch (stateCode)
                {
                    case OtaStateCode.Ok:
                        // "Ok" while paused, or after the last byte, must not start another block.
                        if (_isUpdatePause || IsAllDataSent())
                            break;
                        // The device acknowledged the block, so the next one starts at the current
                        // _fileOffset.
                        BeginBlockSend();
                        shouldSendNextBlock = true;
                        break;

                    case OtaStateCode.Finish:
                        CancelBlockSend();
                        _isUpdating = false;
                        _retryCount = 0;
                        OnOtaFinish?.Invoke();
                        break;

                    case OtaStateCode.Pause:
                        // The running loop is cancelled and the update must be re-prepared.
                        // Continue does that through the resume path in PrepareToUpdateCoreAsync.
                        CancelBlockSend();
                        _allowedUpdate = false;
                        _isUpdating = false;
                        _isUpdatePause = true;
                        OnOtaPause?.Invoke();
                        break;

                    case OtaStateCode.Continue:
                        OnOtaContinue?.Invoke();
                        // _isUpdatePause is still true here. That makes the re-prepare skip the
                        // checksum comparison and resume at the device's start address.
                        shouldPrepareUpdate = true;
                        break;

                    case OtaStateCode.SameFirmware:
                        shouldRetryAfterDelay = HandleOtaErrorStateLocked(stateCode);
                        break;

                    default:
                        shouldRetryAfterDelay = HandleOtaErrorStateLocked(stateCode);
                        break;
                }
            }
            finally
            {
                _stateLock.Release();
            }

            // The retry waits RetryDelayMs (300 ms) and then re-asks the device where to start,
            // instead of resending from the local cursor.
            if (shouldRetryAfterDelay)
            {
                // Delay outside the lock so device-status queries can proceed.
                await Task.Delay(RetryDelayMs).ConfigureAwait(false);
                shouldPrepareUpdate = true;
            }

            // Both actions run only after the lock is released, for the same re-entrancy reason as
            // in PrepareToUpdateAsync.
            if (shouldSendNextBlock)
                await SendNextBlockAsync().ConfigureAwait(false);

            if (shouldPrepareUpdate)
                await PrepareToUpdateAsync().ConfigureAwait(false);
        }

        /// <returns>True when the device should re-run PrepareToUpdate after a short delay.</returns>
        private bool HandleOtaErrorStateLocked(byte stateCode)
        {
            _isUpdating = false;
            CancelBlockSend();
            CancelTimeout();

            // Only sequence and data-length errors are retried, at most MaxRetryCount (10) times.
            // The 11th such error in a row is reported through OnOtaError.
            if (OtaStateCode.IsRetryable(stateCode) && _retryCount < OtaCommandCode.MaxRetryCount)
            {
                // The counter is cleared only by Finish, a non-retryable outcome or Reset. A
                // successful block does not clear it.
                _retryCount++;
                _allowedUpdate = false;
                return true;
            }

            ResetFlags();
            _retryCount = 0;
            if (stateCode == OtaStateCode.SameFirmware)
            {
                OnOtaNoUpdateNeeded?.Invoke();
                return false;
            }

            OnOtaError?.Invoke(stateCode);
            return false;
        }

        /// <returns> True when the block-send loop should start after this preparation. </returns>
        private async Task<bool> PrepareToUpdateCoreAsync()
        {
            if (_firmwareData == null)
                throw new InvalidOperationException("Call SetFirmware() before PrepareToUpdateAsync().");

            // The checksum comparison runs only on a fresh start. Resume and retry go straight to
            // OtaGetInfo.
            if (!_isUpdating && !_isUpdatePause && !IsRetrying())
            {
                if (await IsSameFirmwareAsDeviceAsync().ConfigureAwait(false))
                {
                    _allowedUpdate = false;
                    OnOtaNoUpdateNeeded?.Invoke();
                    return false;
                }
            }

            // Build OtaGetInfo payload: [ver:4][hash:4][fileSize:4]
            var payload = new System.Collections.Generic.List<byte>(12);
            payload.AddRange(BitConverter.GetBytes(_firmwareVersion));
            // A missing hash is sent as four 0xFF bytes.
            payload.AddRange(_hashData.Length == 4 ? _hashData : new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
            payload.AddRange(BitConverter.GetBytes(_firmwareData.Length));

            byte[] response = await _protocol.RequestOtaGetInfoAsync(payload.ToArray()).ConfigureAwait(false);
            // A missing reply or a reply of the wrong length refuses the update without throwing.
            if (response == null || response.Length != 9)
            {
                OnOtaAllowUpdate?.Invoke(false);
                return false;
            }

            OtaInfo info;
            try
            {
                info = new OtaInfo(response);
            }
            catch (Exception)
            {
                OnOtaAllowUpdate?.Invoke(false);
                return false;
            }

            // The device picks the resume point, so local progress before this call is replaced.
            // For example, StartAddress 8192 skips the first 8 KB.
            _fileOffset = info.StartAddress;
            _blockSize = info.BlockSize;
            _allowedUpdate = info.AllowUpdate;

            // On resume or retry the loop restarts here, and the caller gets no OnOtaAllowUpdate.
            if (_isUpdating || _isUpdatePause || IsRetrying())
            {
                _isUpdatePause = false;
                if (info.AllowUpdate)
                {
                    _isUpdating = true;
                    BeginBlockSend();
                    return true;
                }

                return false;
            }

            // On a fresh start the caller decides, and must call StartOtaAsync to send.
            OnOtaAllowUpdate?.Invoke(info.AllowUpdate);
            return false;
        }

        // ==================================================================
        // Block-send loop
        // ==================================================================

        private async Task SendNextBlockAsync()
        {
            // The source is created if missing and its token is read under the lock, so a
            // concurrent cancel cannot remove it in between.
            CancellationToken token;
            await _stateLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (_blockCts == null)
                    BeginBlockSend();
                token = _blockCts.Token;
            }
            finally
            {
                _stateLock.Release();
            }
            try
            {
                await SendBlockAsync(token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // sequence cancelled — expected path
            }
        }

        private async Task SendBlockAsync(CancellationToken token)
        {
            await SendOtaStartInternalAsync(token).ConfigureAwait(false);
            await DoSendDataAsync(token).ConfigureAwait(false);
        }

        /// <summary>
        /// OtaStart payload:
        /// [StartAddress:4][BlockSize:4][FirstDataBlock:N ≤ MaxPayloadMtu-5-8]
        /// MaxPayloadMtu includes a 5-byte frame overhead.
        /// </summary>
        private async Task SendOtaStartInternalAsync(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            int addr = _fileOffset;
            int blockSize = GetCurrentBlockLength();
            // The 5 bytes are frame overhead and the 8 bytes are the address and size header. For
            // example, an MTU of 244 leaves 231 data bytes in OtaStart.
            int maxPayload = MaxPayloadMtu - 5 - OtaCommandCode.OtaStartHeaderSize;
            int payloadSize = Math.Min(maxPayload, blockSize);
            // If the MTU is 13 or less, OtaStart carries only the header and all data goes in
            // OtaSendData frames.
            payloadSize = Math.Max(0, payloadSize);

            var payload = new System.Collections.Generic.List<byte>(
                OtaCommandCode.OtaStartHeaderSize + payloadSize);
            payload.AddRange(BitConverter.GetBytes(addr));
            // With an undefined block size this is the whole remainder of the file.
            payload.AddRange(BitConverter.GetBytes(blockSize));

            if (payloadSize > 0)
            {
                payload.AddRange(new ArraySegment<byte>(_firmwareData, _fileOffset, payloadSize));
                // The cursor moves only past bytes already packed into this frame.
                _fileOffset += payloadSize;
            }

            await _protocol.SendOtaStartAsync(payload.ToArray()).ConfigureAwait(false);
            ReportProgress();
        }

        /// <summary>Send remaining data in this block in MaxPayloadMtu-5 chunks.</summary>
        private async Task DoSendDataAsync(CancellationToken token)
        {
            while (!IsBlockSentFinish())
            {
                token.ThrowIfCancellationRequested();

                // For example, an MTU of 244 gives chunks of up to 239 bytes, capped by what is
                // left in the file.
                int chunk = Math.Min(
                    MaxPayloadMtu - 5,                        // max payload per OtaSendData frame
                    _firmwareData.Length - _fileOffset);

                // With a block size of -1 there is no block limit, and the file end alone bounds
                // the chunk.
                if (_blockSize != -1)
                {
                    int remaining = _blockSize - (_fileOffset - _blockOffset);
                    chunk = Math.Min(chunk, remaining);
                }

                // This guards against a StartAddress at or beyond the file end, or a block already
                // full.
                if (chunk <= 0) break;

                byte[] sendData = new byte[chunk];
                Array.Copy(_firmwareData, _fileOffset, sendData, 0, chunk);
                _fileOffset += chunk;

                await _protocol.SendOtaSendDataAsync(sendData).ConfigureAwait(false);
                ReportProgress();

                // Small inter-frame delay to yield BLE bandwidth
                await Task.Delay(20, token).ConfigureAwait(false);
            }

            // After a full block the loop stops and waits for a device state, Ok or an error,
            // before sending more.
            if (!token.IsCancellationRequested)
                StartTimeoutTimer();
        }

        /// <summary>
        /// This has a side effect: for sized blocks it marks _blockOffset as the start of the new
        /// block. It must run before any data of that block is sent.
        /// </summary>
        private int GetCurrentBlockLength()
        {
            if (_blockSize == -1)
                return _firmwareData.Length - _fileOffset;        // rest of file

            _blockOffset = _fileOffset;
            // The last block may be shorter. For example, with 10000 bytes, a block size of 4096
            // and an offset of 8192, it is 1808 bytes.
            return Math.Min(_blockSize, _firmwareData.Length - _fileOffset);
        }

        private bool IsBlockSentFinish()
        {
            if (_blockSize == -1)
                return IsAllDataSent();
            return (_fileOffset - _blockOffset) >= _blockSize || IsAllDataSent();
        }

        private bool IsAllDataSent()
        {
            // Without firmware this is never true.
            return _firmwareData != null && _fileOffset >= _firmwareData.Length;
        }

        private bool IsRetrying() => _retryCount > 0;

        private void ResetDataCursor()
        {
            _fileOffset = 0;
            _blockOffset = 0;
            _blockSize = -1;
        }

        private void ResetFlags()
        {
            _allowedUpdate = false;
            _isUpdating = false;
            _isUpdatePause = false;
            CancelTimeout();
        }

        // ==================================================================
        // Block cts
        // ==================================================================

        private void BeginBlockSend()
        {
            CancelBlockSend();
            _blockCts = new CancellationTokenSource();
        }

        private void CancelBlockSend()
        {
            // Cancelling stops the loop at its next token check or delay. A frame already being
            // sent is not interrupted.
            _blockCts?.Cancel();
            _blockCts?.Dispose();
            _blockCts = null;
        }

        // ==================================================================
        // Progress
        // ==================================================================

        private void ReportProgress()
        {
            // This avoids division by zero for an empty image.
            if (_firmwareData == null || _firmwareData.Length == 0) return;
            // Integer division truncates. For example, 1500 of 4096 bytes reports 36.
            int percent = _fileOffset * 100 / _firmwareData.Length;
            OnOtaProgress?.Invoke(percent);
        }

        // ==================================================================
        // Timeout — 10 s
        // ==================================================================

        private void StartTimeoutTimer()
        {
            CancelTimeout();
            _timeoutCts = new CancellationTokenSource();

            CancellationToken token = _timeoutCts.Token;

            Task.Delay(OtaCommandCode.NotifyTimeoutMs, token)
                .ContinueWith(t =>
                {
                    if (t.IsCanceled) return;
                });
        }

        private void CancelTimeout()
        {
            _timeoutCts?.Cancel();
            _timeoutCts = null;
        }

        // ==================================================================
        // MD5 checksum (first 4 bytes only)
        // ==================================================================

        private static byte[] ComputeHash(byte[] data)
        {
            try
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                {
                    byte[] full = md5.ComputeHash(data);
                    // Only 4 bytes of the 16-byte digest are kept, matching the 4-byte hash field
                    // of OtaGetInfo.
                    return new[] { full[0], full[1], full[2], full[3] };
                }
            }
            catch
            {
                // If hashing fails, the result is the same all-0xFF value that
                // PrepareToUpdateCoreAsync sends for a missing hash.
                return new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            }
        }

        // ==================================================================
        // Disposal
        // ==================================================================

        public void Dispose()
        {
            // The send loop is cancelled before the lock is disposed. A notification already in
            // flight may still reach the lock after this point.
            CancelBlockSend();
            _stateLock.Dispose();
            _protocol.OtaStateNotified -= OnProtocolOtaStateNotified;
        }
    }
}
