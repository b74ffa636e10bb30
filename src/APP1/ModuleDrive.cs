/*
 * Checks at startup whether a CH34x serial driver file is present and, if not, offers to open a
 * download page. The constructor reads the driver folder's file names into fileArray with
 * loadData, then scans them with testData, so the list is filled before the check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace APP1
{
    class ModuleDrive
    {
        /// <summary>
        /// Read in loadData where the SysNative alias does not exist: a 64-bit process or 32-bit
        /// Windows.
        /// </summary>
        private String drivePath = "C:\\Windows\\System32\\drivers\\";
        /// <summary>
        /// Holds file names only, without paths, as read by loadData.
        /// </summary>
        private List<String> fileArray = new List<string>();
        public ModuleDrive()
        {
            Console.WriteLine(drivePath);
            loadData();
            testData();
        }

        private void testData()
        {
            bool isFound = false;
            foreach (string fileStr in fileArray)
            {
                // Matches names starting with CH34 or ch34 in exactly those two spellings; a
                // mixed-case name such as Ch341 is not counted.
                if (fileStr.IndexOf("CH34") == 0 || fileStr.IndexOf("ch34") == 0)
                {
                    isFound = true;
                    Console.WriteLine("装好驱动: " + fileStr);                
                }
            }
            if (!isFound)
            {
                if (MessageBox.Show("本软件需要和CH340驱动配合使用\n检测到此电脑未安装CH340驱动，是否现在前往下载CH340驱动?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    Process.Start("http://www.vendor.example/downloads/CH341SER.rar");
                }
                else
                {
                    Console.WriteLine("点击取消");
                }
            }
        }

        private void loadData()
        {
            // On 64-bit Windows a 32-bit process is redirected away from the real System32 and
            // reaches it only through SysNative.
            DirectoryInfo driveFolder = new DirectoryInfo("C:\\Windows\\SysNative\\drivers");
            FileInfo[] driveFiles;
            try
            {
                driveFiles = driveFolder.GetFiles();
            }
            catch (DirectoryNotFoundException)
            {
                // Without the alias (a 64-bit process or 32-bit Windows) System32 is the real one.
                driveFiles = new DirectoryInfo(drivePath).GetFiles();
            }
            foreach (FileInfo fileClass in driveFiles)
            {
                fileArray.Add(fileClass.Name);
            }
        }
    }
}
