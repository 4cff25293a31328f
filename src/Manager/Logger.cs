/*
 * Writes log messages to the console in color and appends them to text files. Each Log method
 * appends a block to the given file: dashed lines around a level tag, the optional timestamp and
 * the message. It then passes the message to the matching Show method for the console. Console
 * output prints when debugOnly is false, or when it is true and a debugger is attached. Because
 * the Log methods default debugOnly to true, they always write the file but echo to the console
 * only under a debugger. The timestamp setting is fixed when the object is built.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SocketEngine.Manager
{
    public class Logger : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// Read only by TimeStamp, so it affects file entries alone; console output never carries a
        /// timestamp.
        /// </summary>
        private readonly bool _useTimeStamp = true;

        /// <summary>
        ///     能否记录时间
        /// </summary>
        /// <param name="useTimeStamp">是否使用时间戳</param>
        public Logger(bool useTimeStamp = true)
        {
            _useTimeStamp = useTimeStamp;
        }
        /// <summary>
        ///     展示信息  
        /// </summary>
        public void Show(string message, ConsoleColor color = ConsoleColor.Yellow, bool debugOnly = false)
        {
            // Unlike the three Show methods below, debugOnly defaults to false here and no level
            // tag is added, so a plain call prints in yellow at once.
            if ((debugOnly && Debugger.IsAttached) || !debugOnly)
            {
                // The color is set before the three lines and reset after them, so later console
                // output returns to the default colors.
                Console.ForegroundColor = color;
                Console.WriteLine("---------------------------------");
                Console.WriteLine(message);
                Console.WriteLine("---------------------------------");
                Console.ResetColor();
            }
        }
        /// <summary>
        ///     展示错误
        /// </summary> 
        public void LogError(string file, string message, bool debugOnly = true)
        {
            // File.AppendAllText creates the file if it is missing and appends otherwise. A
            // relative name such as "error.txt" resolves against the current working directory. If
            // the write throws, the console call below is never reached.
            File.AppendAllText(file,
                 "---------------------------------" + Environment.NewLine +
                "ERROR: " + TimeStamp() + message + Environment.NewLine +
                "---------------------------------" + Environment.NewLine);
            // debugOnly is passed through, so it controls only the console echo, never the file
            // write above.
            ShowError(message, debugOnly);
        }
        /// <summary>
        ///     展示错误
        /// </summary>
        public void ShowError(string message, bool debugOnly = true)
        {
            // Prints when debugOnly is false, or when it is true and a debugger is attached. For
            // example, debugOnly true with no debugger prints nothing.
            if ((debugOnly && Debugger.IsAttached) || !debugOnly)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("---------------------------------");
                Console.WriteLine("ERROR: " + message);
                Console.WriteLine("---------------------------------");
                Console.ResetColor();
            }
        }
        /// <summary>
        ///     展示警告
        /// </summary>
        public void LogWarning(string file, string message, bool debugOnly = true)
        {
            // Same block layout as LogError with the WARNING tag; the file write happens whatever
            // debugOnly is.
            File.AppendAllText(file,
                "---------------------------------" + Environment.NewLine +
                "WARNING: " + TimeStamp() + message + Environment.NewLine +
                "---------------------------------" + Environment.NewLine);
            ShowWarning(message, debugOnly);
        }
        /// <summary>
        ///     展示警告
        /// </summary>
        public void ShowWarning(string message, bool debugOnly = true)
        {
            if ((debugOnly && Debugger.IsAttached) || !debugOnly)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("---------------------------------");
                Console.WriteLine("WARNING: " + message);
                Console.WriteLine("---------------------------------");
                Console.ResetColor();
            }
        }
        /// <summary>
        ///     展示信息
        /// </summary>
        public void LogInfo(string file, string message, bool debugOnly = true)
        {
            // Same block layout as LogError with the INFO tag.
            File.AppendAllText(file,
                "---------------------------------" + Environment.NewLine +
                "INFO: " + TimeStamp() + message + Environment.NewLine +
                "---------------------------------" + Environment.NewLine);
            ShowInfo(message, debugOnly);
        }
        /// <summary>
        ///     展示信息
        /// </summary>
        public void ShowInfo(string message, bool debugOnly = true)
        {
            if ((debugOnly && Debugger.IsAttached) || !debugOnly)
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("---------------------------------");
                Console.WriteLine("INFO: " + message);
                Console.WriteLine("---------------------------------");
                Console.ResetColor();
            }
        }
        /// <summary>
        ///     记录连接日志
        /// </summary> 
        public void LogSocket(Socket socket, string message)
        {
            // One file per connection, named from the nick, inside logDir.
            File.AppendAllText(Path.Combine(DirectoryManager.logDir, socket.getNick(false) + ".log"),
                              TimeStamp() + message + Environment.NewLine);
        }
        /// <summary>
        /// "[dd/MM/yyyy - HH:mm:ss] " before an entry, or nothing when timestamps are off.
        /// </summary>
        private string TimeStamp()
        {
            // Uses local time with two-digit fields and a 24-hour clock. In the Log methods the
            // stamp sits after the level tag, so an entry reads "INFO: " then the bracketed stamp
            // then the message. With timestamps off, the message follows the tag directly.
            return _useTimeStamp ? "[" + DateTime.Now.ToString("dd/MM/yyyy - HH:mm:ss") + "] " : "";
        }
        private void Log(LOGTYPE type, string file, string message)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// There is nothing to release; only the disposing path sets _disposed, and repeat calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _disposed = true;
                }
            }
        }
    }
}
