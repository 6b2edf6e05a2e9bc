/*
 * Runs the updater as a child of the application being updated: it first waits for the parent
 * process to exit so the parent's files can be replaced, then reads a product name, product id and
 * product alias from the command line and shows the update form built on that context. Any failure
 * while finding or waiting for the parent is ignored and the update goes ahead.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;

namespace MELVOLIN.Common.Update
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Errors here are swallowed: if the parent has already exited, GetProcessById throws,
            // and a null result from GetParentProcess fails at parent.Id, so either case just
            // skips the wait.
            try
            {
                using (var parent = GetParentProcess())
                {
                    Console.WriteLine("Waiting for parent process (pid:{0}) to exit...", parent.Id);
                    parent.WaitForExit();
                    Console.WriteLine("Parent Process Has exited. Condition code cannot be determined");
                }
            }
            catch (Exception)
            {
            }

            int productId = 0;
            int productAlias = 0;

            // Fewer than three arguments, an empty product name, or a non-numeric id or alias ends
            // the process without showing any window.
            if (args != null && args.Length >= 3)
            {
                if (string.IsNullOrEmpty(args[0]) || !int.TryParse(args[1], out productId) || !int.TryParse(args[2], out productAlias))
                    return;

                var context = new UpdateContext(args[0], productId, productAlias);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FrmUpdate(context));
            }
        }

        /// <summary>
        /// Asks WMI for this process's Win32_Process row and reads its ParentProcessId. Returns
        /// null when the query finds no row, and throws when it finds more than one.
        /// </summary>
        private static Process GetParentProcess()
        {
            Process parentProcess = null;

            using (var currentProcess = Process.GetCurrentProcess())
            {
                string query = string.Format("ProcessId={0}", currentProcess.Id);
                SelectQuery selectQuery = new SelectQuery("Win32_Process", query);

                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectQuery))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        if (collection.Count > 0)
                        {
                            if (collection.Count > 1)
                            {
                                throw new InvalidOperationException();
                            }

                            var parentProcessEnumerator = collection.GetEnumerator();
                            parentProcessEnumerator.MoveNext();

                            // Obtain in-parameters for the method
                            using (ManagementObject managementObject = (ManagementObject)parentProcessEnumerator.Current)
                            {
                                PropertyData parentProcessId = managementObject.Properties["ParentProcessId"];
                                // WMI reports the id as an unsigned 32-bit value, so it is unboxed
                                // as uint before the int cast.
                                var parentPID = (uint)parentProcessId.Value;
                                parentProcess = Process.GetProcessById((int)parentPID);
                            }
                        }
                    }
                }
            }

            return parentProcess;
        }
    }
}
