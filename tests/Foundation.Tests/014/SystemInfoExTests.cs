using System;
using System.IO;
using torveNex.Contracts.Hardware;
using Xunit;

namespace Tests.Part014
{
    public class SystemInfoExTests
    {
        [Fact]
        public void FailedDownloadLeavesAnExistingTempFolderAlone()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string temp = dir + @"\temp";   // the folder HttpDownload uses beside the target
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory(temp);
            string kept = Path.Combine(temp, "kept.txt");
            File.WriteAllText(kept, "user data");
            try
            {
                // a local file URL is no HTTP request, so the download fails without any traffic
                Assert.False(SystemInfoEx.HttpDownload(new Uri(Path.Combine(dir, "none.exe")).AbsoluteUri, Path.Combine(dir, "vc.exe")));
                Assert.True(File.Exists(kept));
            }
            finally
            {
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
