using System.Diagnostics;

namespace torveNex.Utils
{
    /// <summary>
    /// 运行命令行
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// 用 cmd /c 执行命令，等待结束，输出（标准输出和错误输出）经 output 返回
        /// </summary>
        public static void RunCmdCommand(string command, out string output)
        {
            var startInfo = new ProcessStartInfo("cmd.exe", "/c \"" + command + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
            }
        }
    }
}
