/*
 * Installs or removes two driver packages by running the Windows pnputil tool as hidden child
 * processes, chosen by the first command-line argument. Install adds AcpiBridge.inf and then
 * AcpiBridge1.inf. Uninstall queries the devices ACPI\CLV0001\1 and ACPI\CLV0002\1 in turn, takes
 * the oem INF name from pnputil's text output, and deletes that package. Each step waits for the
 * previous pnputil process and pauses 300 ms, except the last call in each branch, which is
 * started and not awaited before Main returns.
 */
using System.Diagnostics;
using System.Threading;

namespace InstallDCHUDriver
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                // The flags are matched as lower-cased substrings, and install is checked first.
                // So "-I" or any argument containing "-i" installs, and an argument matching
                // neither branch does nothing.
                if (args[0].ToLower().Contains("-install") || args[0].ToLower().Contains("-i"))
                {
                    //installing inf with pnputil process
                    Process p1 = new Process();
                    p1.StartInfo.FileName = "pnputil";
                    p1.StartInfo.CreateNoWindow = true;
                    p1.StartInfo.UseShellExecute = false;
                    p1.StartInfo.RedirectStandardOutput = true;
                    // The relative paths resolve against the inherited working directory, so the
                    // INF files must be in the folder the tool is launched from.
                    p1.StartInfo.Arguments = "/add-driver ./AcpiBridge.inf /install";
                    p1.Start();
                    // Output is drained before WaitForExit, because a redirected pipe that is
                    // never read can fill up and block the child process.
                    p1.StandardOutput.ReadToEnd();
                    p1.WaitForExit();
                    Thread.Sleep(300);
                    Process p2 = new Process();
                    p2.StartInfo.FileName = "pnputil";
                    p2.StartInfo.CreateNoWindow = true;
                    p2.StartInfo.UseShellExecute = false;
                    p2.StartInfo.RedirectStandardOutput = true;
                    p2.StartInfo.Arguments = "/add-driver ./AcpiBridge1.inf /install";
                    // This second install is only started. Its output is never read, and Main ends
                    // without waiting for it.
                    p2.Start();
                }
                else if (args[0].ToLower().Contains("-uninstall") || args[0].ToLower().Contains("-u"))
                {
                    // If no token matches, inf and inf1 stay empty, which leaves the delete
                    // command with no package name.
                    string output = "";
                    string inf = "";
                    string inf1 = "";
                    //get the infname using instanceid of devices
                    Process p1 = new Process();
                    p1.StartInfo.FileName = "pnputil";
                    p1.StartInfo.CreateNoWindow = true;
                    p1.StartInfo.UseShellExecute = false;
                    p1.StartInfo.RedirectStandardOutput = true;
                    p1.StartInfo.Arguments = "/enum-devices /instanceid \"ACPI\\CLV0001\\1\"";
                    p1.Start();
                    //read output into string
                    output = p1.StandardOutput.ReadToEnd();
                    //parse string output using split method into string array
                    string[] split_output = output.Split(' ');
                    //take the oem inf name from the output
                    foreach (string line in split_output)
                    {
                        // The output is split only on spaces, so a matching token can carry a
                        // trailing line break. Cutting at the first dot and adding ".inf" back
                        // drops that break, so "oem12.inf" plus a newline becomes "oem12.inf". If
                        // several tokens contain "oem", the last one wins.
                        if (line.ToLower().Contains("oem"))
                        {
                            string[] infname = line.Split('.');
                            inf = infname[0] + ".inf";
                        }
                    }
                    //Wait for p1 process to exit before removing inf of device1
                    p1.WaitForExit();
                    Thread.Sleep(300);
                    //remove inf of device1
                    Process p3 = new Process();
                    p3.StartInfo.FileName = "pnputil";
                    p3.StartInfo.CreateNoWindow = true;
                    p3.StartInfo.UseShellExecute = false;
                    p3.StartInfo.RedirectStandardOutput = true;
                    // For example, this builds "/delete-driver oem12.inf /uninstall /force".
                    p3.StartInfo.Arguments = "/delete-driver " + inf + " /uninstall /force";
                    p3.Start();
                    p3.StandardOutput.ReadToEnd();
                    p3.WaitForExit();
                    Thread.Sleep(300);
                    //get the infname using instanceid of devices
                    Process p2 = new Process();
                    p2.StartInfo.FileName = "pnputil";
                    p2.StartInfo.CreateNoWindow = true;
                    p2.StartInfo.UseShellExecute = false;
                    p2.StartInfo.RedirectStandardOutput = true;
                    p2.StartInfo.Arguments = "/enum-devices /instanceid \"ACPI\\CLV0002\\1\"";
                    p2.Start();
                    //read output into string
                    output = p2.StandardOutput.ReadToEnd();
                    //parse string output using split method into string array
                    split_output = output.Split(' ');
                    //take the oem inf name from the output
                    foreach (string line in split_output)
                    {
                        if (line.ToLower().Contains("oem"))
                        {
                            string[] infname1 = line.Split('.');
                            inf1 = infname1[0] + ".inf";
                        }
                    }
                    //Wait for p2 process to exit before removing inf of device2
                    p2.WaitForExit();
                    Thread.Sleep(300);
                    //remove inf of device2
                    Process p4 = new Process();
                    p4.StartInfo.FileName = "pnputil";
                    p4.StartInfo.CreateNoWindow = true;
                    p4.StartInfo.UseShellExecute = false;
                    p4.StartInfo.RedirectStandardOutput = true;
                    p4.StartInfo.Arguments = "/delete-driver " + inf1 + " /uninstall /force";
                    // As in the install branch, this final delete is started without reading its
                    // output or waiting for it.
                    p4.Start();
                }
            }
            else
            {
                System.Console.WriteLine("Install Driver Command: InstallDCHUDriver.exe -i");
                System.Console.WriteLine("Uninstall Driver Command: InstallDCHUDriver.exe -u");
            }
        }
    }
}
