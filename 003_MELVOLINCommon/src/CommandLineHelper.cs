using System.Diagnostics;

namespace MELVOLIN.Common
{
    public static class CommandLineHelper
    {
        public static string Execute(string processName, string arguments, string input = null)
        {
            string result = string.Empty;
            using (Process process = new Process())
            {
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = processName;
                process.StartInfo.Arguments = arguments;

                process.Start();

                // Input is closed only when some is given; with none, stdin stays open until the
                // process exits.
                if (!string.IsNullOrEmpty(input))
                {
                    process.StandardInput.Write(input);
                    process.StandardInput.Close();
                }

                // Output is read fully before WaitForExit so a child filling the pipe buffer
                // cannot deadlock both sides.
                result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            return result;
        }
    }
}
