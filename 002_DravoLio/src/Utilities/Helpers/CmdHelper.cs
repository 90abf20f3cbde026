/*
 * Starts external Windows programs and inspects local processes and ports. Each method builds its
 * own Process or ProcessStartInfo, so calls share no process state; they share only the class
 * logger. The ways of running a program differ: one launch returns at once, one cmd.exe run feeds
 * a command through standard input and collects the output, and one validator run blocks until
 * that program exits. Where a method starts a process itself, a start failure is logged and not
 * rethrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using FileHelpers;
using DravoLio.Managers;
using NLog;

namespace DravoLio.Utilities.Helpers
{
    /// <summary>
    /// 命令行帮助类
    /// </summary>
    public class CmdHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #region 调用分析命令

        #region REST-Async

        /// <summary>
        /// 参数异步调用方法
        /// </summary>
        /// <param name="fileName">要执行的程序名</param>
        /// <param name="args">程序参数</param>
        public static async void AysncExecuteExe(string fileName, string args)
        {
            // Starts the program and returns without waiting for it to exit or reading its output.
            // If the start throws, the message goes to the debug log and the full exception goes
            // to the error log.
            try
            {
                Process myp = new Process();
                myp.StartInfo.FileName = fileName;
                myp.StartInfo.Arguments = args;
                myp.StartInfo.CreateNoWindow = true;
                // The program runs in its own folder, so relative paths it opens resolve next to
                // the executable.
                myp.StartInfo.WorkingDirectory = Path.GetDirectoryName(fileName);
                myp.StartInfo.UseShellExecute = false;
                myp.Start();
            }
            catch (Exception e)
            {
                _logger.Debug(e.Message);
                _logger.Error(e);
            }
        }

        #endregion

        #endregion

        #region execute command

        /// <summary>
        /// Only fills in start settings for cmd.exe, with input and output redirected, in the
        /// environment's default working directory. It does not start the process, so the caller
        /// must call Start, write to StandardInput and read StandardOutput.
        /// </summary>
        public static Process ExecuteCmd(Process p)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "cmd.exe";
            psi.Arguments = "";
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            psi.WorkingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            p.StartInfo = psi;
            return p;
        }

        /// <summary>
        /// Runs one command line through cmd.exe in the given directory and returns what cmd wrote
        /// to standard output. If starting or reading throws, the error is logged and the empty
        /// string comes back.
        /// </summary>
        public static string ExecuteCmd(string command, string directory)
        {
            string result = "";
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WorkingDirectory = directory;
            p.StartInfo.CreateNoWindow = true;
            try
            {
                if (p.Start())
                {
                    // Standard error is drained asynchronously so a full error pipe cannot stall
                    // cmd. No handler is attached, so error text is not part of the result.
                    p.BeginErrorReadLine();
                    p.StandardInput.AutoFlush = true;
                    p.StandardInput.WriteLine(command);

                    // Closing input gives cmd end of input after the command, so it exits. Without
                    // this, the read below would wait for output that never ends.
                    p.StandardInput.Close();

                    result = p.StandardOutput.ReadToEndAsync().Result;
                }

                p.WaitForExit();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            finally
            {
                if (p != null)
                {
                    p.Close();
                    p = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Compares names exactly and case-sensitively against ProcessName and kills only the first
        /// match. Nothing here catches an error from Kill.
        /// </summary>
        public static void KillProcessByName(string processName)
        {
            Process[] srcs = Process.GetProcesses();
            foreach (Process src in srcs)
            {
                if (src.ProcessName.Equals(processName))
                {
                    src.Kill();
                    break;
                }
            }

            return;
        }

        /// <summary>
        /// 检查端口是否被占用
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool PortInUse(int port)
        {
            bool flag = false;// net state
            // Only active TCP listeners count, on any local address. UDP ports and outgoing
            // connections are not checked.
            IPEndPoint[] ipEndPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            foreach (IPEndPoint endPoint in ipEndPoints)
            {
                if (endPoint.Port == port)
                {
                    flag = true;
                    break;
                }
            }

            return flag;
        }

        /// <summary>
        /// 杀死某个端口的进程
        /// </summary>
        /// <param name="port"></param>
        public static void KillPort(int port)
        {
        }

        /// <summary>
        /// Runs validator.exe from the ebt folder under the application base directory, passing the
        /// given arguments. It opens in a visible window and blocks the calling thread until it
        /// exits.
        /// </summary>
        public static void ExecuteValidateModule(string command)
        {
            string validatorPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\ebt\\validator.exe";
            Process p = new Process();
            p.StartInfo.FileName = validatorPath;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(validatorPath);
            p.StartInfo.CreateNoWindow = false;
            p.StartInfo.Arguments = command;
            try
            {
                p.Start();

                p.WaitForExit();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 调用 user32.dll 的 SetWindowText 设置窗口标题
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lpString"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int SetWindowText(IntPtr hwnd, string lpString);
    }
}
