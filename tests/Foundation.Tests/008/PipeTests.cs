using System;
using System.Threading;
using System.Threading.Tasks;
using iGCActive;
using Xunit;

namespace Tests.Part008
{
    public class PipeTests
    {
        [Fact]
        public void SendDataReachesTheWaitingServer()
        {
            var name = "test-" + Guid.NewGuid().ToString("N");
            var got = new TaskCompletionSource<string>();
            var server = new Thread(() => { try { new Pipe(name).WaitData(m => got.TrySetResult(m)); } catch { } }) { IsBackground = true };
            server.Start();
            // Mono has no WaitForPipeDrain: the bytes are written and the pipe closed before it throws.
            try { new Pipe(name).SendData("ActiveMainWindow", 5000); } catch (PlatformNotSupportedException) { }
            Assert.True(got.Task.Wait(5000));
            Assert.Equal("ActiveMainWindow", got.Task.Result);
        }
    }
}
