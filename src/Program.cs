/*
 * Copies drvData.ini from a Brady folder in the user's temp directory over the copy in the Windows
 * system directory and over the copy in each driver-store folder whose name contains bradybbp30 or
 * bradybbp31. Main counts each replaceDrvFile result as a success or an error, shows both counts,
 * and exits with code 1 if any copy failed, otherwise 0.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Configuration.Install;
using System.IO;

namespace DrvDataCopier
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string subPath = @"\drvData.ini";
            string filePath = Path.GetTempPath() + @"\Brady" + subPath;

            //Get System Directory
            string systemPath;
            if(Environment.Is64BitOperatingSystem){
                // sysnative lets a 32-bit process reach the real System32, which file system
                // redirection would otherwise map to SysWOW64.
                systemPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\sysnative";
            }else{
                systemPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\System32";
            }
            //Insert Into System Directory
            string rootDestFile = systemPath + subPath;

            int successCnt = 0;
            int errorCnt = 0;
            //Replace all drvData.ini files in the driver repository
            if(replaceDrvFile(filePath, rootDestFile)){
                successCnt++;
            }else{
                errorCnt++;
            }
            DirectoryInfo directory = new DirectoryInfo(systemPath + @"\DriverStore\FileRepository");
            // Only direct subfolders are checked, and the name test is a case-sensitive substring
            // match.
            foreach (DirectoryInfo dir in directory.GetDirectories()){
                if(dir.Name.Contains("bradybbp30") || dir.Name.Contains("bradybbp31")){
                    if(replaceDrvFile(filePath, dir.FullName + subPath)){
                        successCnt++;
                    }else{
                        errorCnt++;
                    }
                }
            }
            string caption = "drvData.ini Replacement Utility";
            MessageBox.Show(successCnt + " file(s) copied successfully. " + errorCnt + " error(s).", caption, MessageBoxButtons.OK);
            Environment.Exit(errorCnt > 0 ? 1 : 0);
            return;
        }
        /// <summary>
        /// Catches every exception, so a missing source file makes each destination count as one
        /// error.
        /// </summary>
        private static bool replaceDrvFile(string srcFile, string destFile){
            string caption = "drvData.ini Replacement Utility";
            try
            {
                // Attributes are reset because File.Copy cannot overwrite a read-only file; the
                // file itself stays until the copy replaces it.
                if (File.Exists(destFile))
                {
                    File.SetAttributes(destFile, FileAttributes.Normal);
                }
                File.Copy(srcFile, destFile, true);

            }
            catch (Exception ex)
            {
                // Each failure shows its own dialog before the summary, so three failures mean
                // three extra message boxes.
                MessageBox.Show("Error: " + ex.Message, caption, MessageBoxButtons.OK);
                return false;
            }
            return true;
        }
    }
}
