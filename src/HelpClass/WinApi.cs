/*
 * Collects Win32 imports and window-message constants for forms, plus two desktop utilities:
 * ending processes by name and placing a desktop shortcut to ELUpLoading.exe. Everything is static
 * and the methods share no state, so they can be called in any order.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;

namespace HelpClass
{
    public class WinApi
    {
        #region 函数定义
        /// <summary>
        /// 释放捕获
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        /// <summary>
        /// 发送消息
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        #region 常量定义
        //移动窗口
        /// <summary>
        /// 移动窗口
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// 移动窗口
        /// </summary>
        public const int SC_MOVE = 0xF010;
        /// <summary>
        /// 移动窗口
        /// </summary>
        public const int HTCAPTION = 0x0002;
        //窗口大小
        /// <summary>
        /// 窗口大小
        /// </summary>
        public const int WM_NCHITTEST = 0x84;
        /// <summary>
        /// 窗口大小
        /// </summary>
        public const int HTCLIENT = 0x1;
        /// <summary>
        /// 最大化按钮
        /// </summary>
        public const int SC_MAXIMIZE = 0xF030;
        /// <summary>
        /// 最小化按钮
        /// </summary>
        public const int SC_MINIMIZE = 0xF020;
        const int WS_SHOWNORMAL = 1;

        #endregion

        #region 公用方法
        /// <summary>
        /// 根据进程名称杀死进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        public static void KillProcess(string processName)
        {
            try
            {
                // Each matching process is first asked to close its main window. It is killed
                // outright only when that request cannot be sent, for example when it has no main
                // window. A process that accepted the request is not waited for and may still be
                // running when this method returns.
                foreach (Process thisproc in Process.GetProcessesByName(processName))
                {
                    if (!thisproc.CloseMainWindow())
                    {
                        thisproc.Kill();
                    }
                }
            }
            catch
            {
                // An exception from any process, such as one that has already exited or denies
                // access, ends the loop. Later processes with the same name are then left running.
                GC.Collect();
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="name">文件名称</param>
        public static void CreateShortcut(string name)
        {
            //获取桌面地址
            string filedesktoppath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            //判断是否已经创建快捷方式
            if (System.IO.File.Exists(filedesktoppath + string.Format(@"\{0}.lnk", name)))
            {
                return;
            }
            try
            {
                //创建快捷方式并重命名
                WshShell shell = new WshShell();
                // The shortcut is created in the DesktopDirectory folder under the given name plus
                // ".lnk"; for example, name "Upload" gives "...\Upload.lnk".
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + string.Format(@"\{0}.lnk", name));
                shortcut.TargetPath = Application.StartupPath + "\\ELUpLoading.exe";//指定源文件
                // This is the process's current directory at the moment of the call, which is not
                // necessarily the folder that holds the executable.
                shortcut.WorkingDirectory = Environment.CurrentDirectory;
                // WindowStyle 1 opens the target in a normal window.
                shortcut.WindowStyle = 1;
                shortcut.Description = "电性能测试数据上传";
                // The ",0" suffix selects the first icon stored in this assembly's file.
                shortcut.IconLocation = Assembly.GetExecutingAssembly().Location + ",0";
                shortcut.Save();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
