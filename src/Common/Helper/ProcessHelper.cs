using System;
using System.Diagnostics;

namespace Common.Helper
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Runs a batch file and waits for it to end. True when it ends with exit code 0; a batch
        /// that cannot be started or that fails is logged and gives false. An empty working folder
        /// leaves the current one.
        /// </summary>
        public static bool ExecuteBatch(string path, string workingDirectory = "")
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(path)
                {
                    WorkingDirectory = workingDirectory ?? "",
                    UseShellExecute = false,
                };
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, path);
                return false;
            }
        }
    }
}
