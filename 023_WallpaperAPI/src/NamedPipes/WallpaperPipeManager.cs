/*
 * Runs a named-pipe server that accepts worker connections, keeps at most one connection per
 * positive screen number, and sends commands, data and close messages to them. Start launches an
 * accept loop that opens a new server pipe instance for each client and hands every connected pipe
 * to its own receive loop. A register message fills in the connection's identity and stores it in
 * the workers map, closing any earlier connection for that screen; status messages are raised as
 * events. When a receive loop ends, the connection is removed only if it is still the one mapped
 * to its screen. StopAsync sends close messages to all workers before cancelling the shared token
 * and waiting for the accept loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WallpaperAPI.NamedPipes
{
    public sealed class WallpaperPipeManager : IDisposable
    {
        /// <summary>
        /// Keyed by the screen number a worker reports at registration. A pipe that has not
        /// registered, or registered with a screen of zero or below, is held only by its own
        /// receive loop.
        /// </summary>
        private readonly ConcurrentDictionary<int, WallpaperPipeConnection> workers = new ConcurrentDictionary<int, WallpaperPipeConnection>();
        /// <summary>
        /// Shared by the accept loop and every receive loop: cancelling it ends both, and IsRunning
        /// reads it. Each Start after a stop creates a new one.
        /// </summary>
        private CancellationTokenSource shutdown;
        private Task acceptTask;

        public event EventHandler<WallpaperWorkerEventArgs> WorkerRegistered;
        public event EventHandler<WallpaperWorkerEventArgs> WorkerDisconnected;
        public event EventHandler<WallpaperStatusEventArgs> StatusReceived;

        public bool IsRunning => shutdown != null && !shutdown.IsCancellationRequested;

        public WallpaperPipeConnection[] Workers
        {
            get
            {
                // Returns a snapshot sorted by screen number, so broadcasts walk a fixed array
                // even while registrations change.
                return workers.Values.OrderBy(x => x.ScreenNumber).ToArray();
            }
        }

        public bool HasWorker(int screenNumber)
        {
            // Non-positive screen numbers are never stored, so they return false without a lookup.
            return screenNumber > 0 && workers.ContainsKey(screenNumber);
        }

        public void Start()
        {
            if (IsRunning) return;

            shutdown = new CancellationTokenSource();
            // The loop runs on the thread pool, so Start returns without waiting for a client.
            acceptTask = Task.Run(() => AcceptLoopAsync(shutdown.Token));
        }

        public async Task StopAsync()
        {
            if (shutdown == null) return;

            // Close messages go out while the pipes are still open, before cancellation ends the
            // receive loops. CloseConnectionAsync swallows send errors, so one dead worker cannot
            // stop the others from being told.
            await CloseAllAsync("Wallpaper manager stopped", CancellationToken.None).ConfigureAwait(false);
            shutdown.Cancel();
            if (acceptTask != null)
            {
                // The accept loop can end by throwing, for example when cancellation hits its
                // retry delay; SafeAwaitAsync keeps that out of StopAsync.
                await SafeAwaitAsync(acceptTask).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            if (shutdown != null)
            {
                shutdown.Cancel();
                shutdown.Dispose();
                shutdown = null;
            }
        }

        public Task SendCommandAsync<T>(int screenNumber, string action, T payload, CancellationToken cancellationToken)
        {
            return SendAsync(screenNumber, WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Command, screenNumber, action, payload), cancellationToken);
        }

        public Task BroadcastCommandAsync<T>(string action, T payload, CancellationToken cancellationToken)
        {
            // Each send looks up the screen again. A worker removed after the snapshot makes its
            // send throw InvalidOperationException, which faults the whole WhenAll.
            return Task.WhenAll(Workers.Select(worker => SendCommandAsync(worker.ScreenNumber, action, payload, cancellationToken)));
        }

        public Task SendDataAsync<T>(int screenNumber, string action, T payload, CancellationToken cancellationToken)
        {
            return SendAsync(screenNumber, WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Data, screenNumber, action, payload), cancellationToken);
        }

        public Task BroadcastDataAsync<T>(string action, T payload, CancellationToken cancellationToken)
        {
            return Task.WhenAll(Workers.Select(worker => SendDataAsync(worker.ScreenNumber, action, payload, cancellationToken)));
        }

        public Task CloseAsync(int screenNumber, string reason, CancellationToken cancellationToken)
        {
            // Unlike CloseAllAsync, this goes through SendAsync, so an unknown screen throws and
            // send failures reach the caller. The entry stays in the map until the worker
            // disconnects.
            return SendAsync(screenNumber, WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Close, screenNumber, WallpaperPipeMessageTypes.Close, new WallpaperWorkerStatus
            {
                ScreenNumber = screenNumber,
                State = "Close",
                Detail = reason,
                ReportedAt = DateTime.Now
            }), cancellationToken);
        }

        public Task CloseAllAsync(string reason, CancellationToken cancellationToken)
        {
            // The caller's token is not used here; each close is sent with CancellationToken.None,
            // and its errors are swallowed.
            return Task.WhenAll(Workers.Select(worker => CloseConnectionAsync(worker, reason)));
        }

        private async Task SendAsync(int screenNumber, WallpaperPipeMessage message, CancellationToken cancellationToken)
        {
            if (!workers.TryGetValue(screenNumber, out WallpaperPipeConnection connection))
            {
                throw new InvalidOperationException("Wallpaper worker not found for screen " + screenNumber);
            }

            await connection.Channel.SendAsync(message, cancellationToken).ConfigureAwait(false);
        }

        private async Task AcceptLoopAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A fresh instance is created on every pass. MaxAllowedServerInstances lets
                // several workers stay connected on the same pipe name at once.
                NamedPipeServerStream pipe = new NamedPipeServerStream(
                    WallpaperPipeNames.ManagerPipe,
                    PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                try
                {
                    await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                    // Handling is fire-and-forget, so the loop can open the next instance straight
                    // away. The token only stops the task from starting if cancellation has
                    // already happened.
                    _ = Task.Run(() => HandleConnectionAsync(pipe), cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    pipe.Dispose();
                    break;
                }
                catch
                {
                    // Any other failure drops the instance and waits 500 ms before retrying, so a
                    // lasting error cannot spin the loop. Cancellation during that delay throws
                    // out of the loop.
                    pipe.Dispose();
                    await Task.Delay(500, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private async Task HandleConnectionAsync(NamedPipeServerStream pipe)
        {
            WallpaperPipeConnection connection = new WallpaperPipeConnection(pipe);

            try
            {
                // The loop also stops between messages once shutdown is cancelled, and the same
                // token cancels a pending receive.
                while (IsRunning)
                {
                    WallpaperPipeMessage message = await connection.Channel.ReceiveAsync(shutdown.Token).ConfigureAwait(false);
                    if (message == null) break;

                    HandleMessage(connection, message);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Runs on every exit path, including exceptions, so a failed pipe never keeps its
                // slot.
                Remove(connection);
                pipe.Dispose();
            }
        }

        private void HandleMessage(WallpaperPipeConnection connection, WallpaperPipeMessage message)
        {
            if (message.MessageType == WallpaperPipeMessageTypes.Register)
            {
                WallpaperWorkerHello hello = message.GetPayload<WallpaperWorkerHello>();
                connection.ScreenNumber = hello.ScreenNumber;
                connection.ProcessId = hello.ProcessId;
                connection.MachineName = hello.MachineName;
                connection.StartedAt = hello.StartedAt;

                // Screen numbers of zero or below never take a slot, matching HasWorker and Remove.
                if (connection.ScreenNumber <= 0) return;

                // The ReferenceEquals check keeps a connection that registers twice from closing
                // itself. A replaced connection is closed in the background; when its own loop
                // then calls Remove, nothing is removed, because the key now maps to the new
                // connection.
                if (workers.TryGetValue(connection.ScreenNumber, out WallpaperPipeConnection oldConnection) && !ReferenceEquals(oldConnection, connection))
                {
                    _ = Task.Run(() => CloseConnectionAsync(oldConnection, "same screen wallpaper replaced"));
                }

                // The indexer overwrites, so the last registration for a screen wins.
                workers[connection.ScreenNumber] = connection;
                WorkerRegistered?.Invoke(this, new WallpaperWorkerEventArgs(connection));
                return;
            }

            if (message.MessageType == WallpaperPipeMessageTypes.Status)
            {
                WallpaperWorkerStatus status = message.GetPayload<WallpaperWorkerStatus>();
                StatusReceived?.Invoke(this, new WallpaperStatusEventArgs(connection, status));
            }
        }

        private void Remove(WallpaperPipeConnection connection)
        {
            if (connection.ScreenNumber <= 0) return;

            // The cast exposes the key-and-value Remove, so removal needs both to match. Example:
            // connection B re-registers screen 2, then the old connection A exits; the pair (2, A)
            // is not present, so B stays and no disconnect event fires.
            if (((ICollection<KeyValuePair<int, WallpaperPipeConnection>>)workers).Remove(new KeyValuePair<int, WallpaperPipeConnection>(connection.ScreenNumber, connection)))
            {
                WorkerDisconnected?.Invoke(this, new WallpaperWorkerEventArgs(connection));
            }
        }

        private async Task CloseConnectionAsync(WallpaperPipeConnection connection, string reason)
        {
            try
            {
                await connection.Channel.SendAsync(WallpaperPipeMessage.Create(WallpaperPipeMessageTypes.Close, connection.ScreenNumber, WallpaperPipeMessageTypes.Close, new WallpaperWorkerStatus
                {
                    ScreenNumber = connection.ScreenNumber,
                    State = "Close",
                    Detail = reason,
                    ReportedAt = DateTime.Now
                }), CancellationToken.None).ConfigureAwait(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Waits for a task and drops any exception it ends with.
        /// </summary>
        private static async Task SafeAwaitAsync(Task task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch
            {
            }
        }
    }
}
