/*
 * Registers and unregisters TFVCClient.dll through the AssemblyRegTool executable, reads the
 * registry from the test process to check the result, then checks the exit codes for three bad
 * command lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

// Runs the built AssemblyRegTool.exe under mono, as a user would.
public class AssemblyRegToolTests
{
    static int Run(string arguments)
    {
        // The working directory is the test output folder, so the relative AssemblyRegTool.exe
        // resolves to the copy built next to the tests.
        ProcessStartInfo start = new ProcessStartInfo("mono", "AssemblyRegTool.exe " + arguments) { UseShellExecute = false, WorkingDirectory = AppContext.BaseDirectory };
        using (Process process = Process.Start(start))
        {
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    [Fact]
    public void RegistersAndUnregistersTFVCClient()
    {
        string dll = Path.Combine(AppContext.BaseDirectory, "TFVCClient.dll"), key = @"CLSID\{A29D8C1E-C79A-4908-9E49-32A678493FA5}\InprocServer32";
        Assert.Equal(0, Run("-reg \"" + dll + "\""));
        using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(key))
        {
            Assert.Equal("Interop.TFSVCClient.TFServer", server.GetValue("Class"));
            // CodeBase must be the file URI of the DLL, which new Uri(path).AbsoluteUri yields for
            // an absolute path.
            Assert.Equal(new Uri(dll).AbsoluteUri, server.GetValue("CodeBase"));
        }
        Assert.Equal(0, Run("-unreg \"" + dll + "\""));
        // After -unreg the whole InprocServer32 key must be gone, not just emptied.
        Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
    }

    [Fact]
    public void ExitCodesTellTheMistake()
    {
        Assert.Equal(98, Run("-reg missing.dll"));
        Assert.Equal(99, Run("-list TFVCClient.dll"));
        Assert.Equal(100, Run(""));
    }
}
