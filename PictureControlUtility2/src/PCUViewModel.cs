/*
 * Holds the static parts of the view model and the nested argument type used by ExportPicconFile.
 * These are the limit on distinct custom piccons, the registry P/Invoke declarations with their
 * handle and access-flag values, and the key and value names that GetApplicationPath combines into
 * registry lookups. The commands in PCUViewModel.Command read all of these.
 */
namespace PictureControlUtility2
{
    using System;
    using pcu;
    using PictureControlUtility2.View;
    using System.Windows;
    using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Controls;

    /// <summary>
    /// Application MainWindow DataContext
    /// </summary>
    partial class PCUViewModel : PropertyBase
    {
        public static object ThreadLock = new object();
        /// <summary>
        /// Upper bound on distinct custom PicconIDs. It is checked by SaveAsNew, ImportFile,
        /// ImportPicconFile and ImportPicconFileMemoryCard.
        /// </summary>
        public const int PICCONDATA_MAXCOUNT = 150;


        /// <summary>
        /// Argument of ExportPicconFile. It holds the target folder, the file name used when one
        /// piccon is selected, and the comment, which is written as empty when several piccons are
        /// exported and it is null.
        /// </summary>
        public class ExportPicconFileArg
        {
            public string TargetFolderPath;
            public string FileName;
            public string Comment;
        }

        #region DLLImport
        /// <summary>
        /// Registry functions used by GetApplicationPath. Each returns 0 on success.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, BestFitMapping = false)]
        static extern int RegOpenKeyExW(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, BestFitMapping = false)]
        static extern int RegQueryValueExW(UIntPtr hKey, string lpValueName, int lpReserved, out uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static int RegCloseKey(UIntPtr hKey);

        [DllImport("User32.Dll")]
        extern static int GetDesktopWindow();

        /// <summary>
        /// Win32 handle and access-flag values. The WOW64 flags select the 32-bit or 64-bit
        /// registry view.
        /// </summary>
        static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002);
        static int KEY_READ = 0x20019;
        static int KEY_WOW64_32KEY = 0x0200;
        static int KEY_WOW64_64KEY = 0x0100;
        #endregion

        #region NKVSYSConstant
        /// <summary>
        /// The root ends with a backslash because GetApplicationPath joins root and subkey without
        /// a separator. The next three names are subkeys under it. The two longer keys are full
        /// paths used with NKVSYS_KEY_URL.
        /// </summary>
        static string NKVSYS_KEY_BELLERIO_ROOT = "SOFTWARE\\Bellerio\\";

        static string NKVSYS_KEY_NIKONCANXD = "Capture NX-D";
        static string NKVSYS_KEY_NIKONVNXI = "ViewNX-i";
        static string NKVSYS_KEY_NIKONMCU2 = "Bellerio Message Center 2";
        static string NKVSYS_KEY_NIKONPCU = "SOFTWARE\\Bellerio\\Picture Control Utility\\";
        static string NKVSYS_KEY_NIKONPCU2 = "SOFTWARE\\Bellerio\\Picture Control Utility 2\\";
        static string NKVSYS_KEY_URL = "URL";
        static string NKVSYS_VALUE_APPPATH = "ApplicationPath";
        static string NKVSYS_VALUE_OPC = "Optional Picture Control Installer";
        #endregion
    }
}
