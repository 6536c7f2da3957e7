using System;
using System.Threading;
using System.Threading.Tasks;
using WallpaperAPI.NamedPipes;

namespace WallpaperAPI
{
    /// <summary>
    /// The app's handle on the renderer pipe hub: starts it and closes or feeds screens.
    /// </summary>
    public class WallpaperControlCenter
    {
        private readonly WallpaperPipeManager manager = new WallpaperPipeManager();

        public bool IsRunThread => manager.IsRunning;

        public void Init()
        {
            manager.Start();
        }

        public Task SendDataAsync<T>(int screenNumber, string action, T payload, CancellationToken cancellationToken)
        {
            return manager.SendDataAsync(screenNumber, action, payload, cancellationToken);
        }

        /// <summary>
        /// Closes the renderer now registered for the screen, if any.
        /// </summary>
        public void CloseScreen(int screenNumber)
        {
            if (manager.HasWorker(screenNumber))
            {
                _ = manager.CloseAsync(screenNumber, "Wallpaper closed", CancellationToken.None);
            }
        }

        /// <summary>
        /// Also closes a renderer that is still starting, once it registers.
        /// </summary>
        public void CloseScreenWhenReady(int screenNumber)
        {
            _ = CloseScreenWhenReadyAsync(screenNumber, "Wallpaper closed", TimeSpan.FromSeconds(10), CancellationToken.None);
        }

        public async Task CloseScreenWhenReadyAsync(int screenNumber, string reason, TimeSpan timeout, CancellationToken cancellationToken)
        {
            DateTime end = DateTime.Now + timeout;
            while (!manager.HasWorker(screenNumber) && DateTime.Now < end)
            {
                await Task.Delay(100, cancellationToken).ConfigureAwait(false);
            }
            if (manager.HasWorker(screenNumber))
            {
                await manager.CloseAsync(screenNumber, reason, cancellationToken).ConfigureAwait(false);
            }
        }

        public Task CloseAsync(CancellationToken cancellationToken)
        {
            return manager.CloseAllAsync("Wallpaper closed", cancellationToken);
        }

        public Task StopAsync()
        {
            return manager.StopAsync();
        }
    }
}
