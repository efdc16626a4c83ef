/*
 * Holds process-wide settings as static fields and constants: SQL Server connection strings for
 * three databases, an Access connection template, a time format, the INI path, FTP credentials,
 * and the workstation, picture-type, backup and FTP server values. EL_Watcher and EL_Transfer read
 * these fields directly. Most start empty and must be filled in before watching or transferring
 * begins; for example, an empty _el_watching_path makes EL_Watcher.OpenFileWather throw.
 */
using System;

namespace HelpClass
{
    public class ApplicationConfig
    {
        #region MdbConnectionStrings
        public const string _mdb_conn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=MDBPATH;Persist Security Info=False;";
        #endregion

        /// <summary>
        /// 时间格式
        /// </summary>
        public static string sDataFormat = "yyyy-MM-dd HH:mm:ss";
        #region 属性

        //数据库相关
        public static string ServerAddress = "";
        public static string _sMesAuth = "server=MSSQLADDRESS;User id=mes;Password=YOUR_PASSWORD;database=mes_auth;";
        public static string _sMesMain = "server=MSSQLADDRESS;User id=mes;Password=YOUR_PASSWORD;database=mes_main;";
        public static string _sMesLevel2Iface = "server=MSSQLADDRESS;User id=mes;Password=YOUR_PASSWORD;database=mes_level2_iface;";
        public static DataBaseType dbType = DataBaseType.SQLServer;
        public static string _el_watching_path = "";
        public static string _bendiip = "";
        public static string _bendiuser = "";
        public static string _bendimima = "";
        public static string _bendiku = "";
        public static string _bendisql = "";
        /// <summary>
        /// Resolved once from the application base directory, which normally ends with a separator,
        /// so this gives &lt;base&gt;\config.ini.
        /// </summary>
        public static string _iniPath = AppDomain.CurrentDomain.BaseDirectory + "config.ini";

        #endregion

        #region Ftp

        /// <summary>
        /// Read from Program.Config on every access, so Program.LoadConfig must have run first.
        /// </summary>
        public static string _FTP_USER => Program.Config["ftpUser"];
        public static string _FTP_PW => Program.Config["ftpPass"];
        public const string _ATTRIBUTE_FTP_SERVER = "FTP_SERVER";
        public const string _ATTRIBUTE_PICTURE_TYPE = "PIC_TYPE";
        public const string _ATTRIBUTE_WKS_TYPE = "WKS_TYPE";
        public const string _ATTRIBUTE_BACKUP_DIR = "BACKUP_DIR";

        public static string _wks_id = "";
        public static string _wks_type = "";
        public static string _backup_dir = "";
        /// <summary>
        /// Comma-separated extension list; EL_Watcher makes one watcher per distinct entry.
        /// </summary>
        public static string _pic_type = "";
        public static string _ftp_server = "";
        /// <summary>
        /// Root FTP folder; FTP_Transfer places files under it as /EL/&lt;workstation
        /// id&gt;/&lt;subfolder&gt;.
        /// </summary>
        public const string _FTP_EL_PATH = "/EL";
        #endregion
    }
}
