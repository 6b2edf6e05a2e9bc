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

                // Input is closed once written, or at once when none is given, so a program that
                // reads it sees its end.
                if (!string.IsNullOrEmpty(input))
                {
                    process.StandardInput.Write(input);
                }
                process.StandardInput.Close();

                // Output is read fully before WaitForExit so a child filling the pipe buffer
                // cannot deadlock both sides.
                result = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            return result;
        }
    }
}
