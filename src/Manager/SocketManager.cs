/*
 * Controls the process lifetime. Init relaunches the program in the background on non-Windows
 * systems and exits the foreground copy. KeepAlive blocks the calling thread for good so the
 * process stays up. The relaunched copy gets the argument no-restart, so its own Init returns
 * without relaunching again.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace SocketEngine.Manager
{
    public static class SocketManager
    {
        /// <summary>
        ///     非Windows系统下以后台方式重新启动进程
        /// </summary>
        public static void Init()
        {
            //获取进程名称
            var processName = Process.GetCurrentProcess().ProcessName;
            // GetCommandLineArgs()[0] is the program itself, so index 1 is the first user
            // argument. The length check keeps that index in range when no argument is given.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && (Environment.GetCommandLineArgs().Length <= 1 || Environment.GetCommandLineArgs()[1] != "no-restart"))
            {
                var startInfo = new ProcessStartInfo
                {
                    // A shell runs the redirection and the background operator; the program path
                    // goes in as its own argument.
                    FileName = "sh",
                    ArgumentList = { "-c", "nohup \"$0\" no-restart > /dev/null 2>&1 &", "./" + processName },
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    CreateNoWindow = true
                };
                // Disposing the Process object releases its handle; it does not end the started
                // shell.
                using (Process process = new Process { StartInfo = startInfo })
                    process.Start();
                // The foreground copy exits right after the launch, while the background copy runs
                // on with no-restart.
                Environment.Exit(0);
            }
        }
        /// <summary>
        ///     保活
        /// </summary> 
        public static void KeepAlive()
        {
            // On Windows the loop reads and discards keys forever, so the Sleep below is reached
            // only on other systems.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                while (true)
                    Console.ReadKey();
            // Blocks this thread forever.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
