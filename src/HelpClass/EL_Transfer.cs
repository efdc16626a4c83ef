/*
 * Takes one picture file, derives the serial number from its name and the grade from its folder,
 * and waits until the file can be opened exclusively. Then, depending on the grade, workstation
 * type and pallet status, it uploads the file over FTP, records the upload and moves the file to a
 * backup folder. Transfer_EL_Picture_Generic drives the steps and hands the file to FTP_Transfer
 * through the shared _fi field and the names through the other statics. Nothing is returned: each
 * call overwrites the static result, grade, server path, station and pmax/ipm fields, then raises
 * EL_TRANSFER_OVER so handlers can read them.
 */
using FluentFTP;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace HelpClass
{
    public static class EL_Transfer
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        #region result
        //成功  无异常-1
        //失败  FTP传输失败-2
        //失败  EL文件大小不合规-3
        //失败  EL等级尚未自动检测-4
        //失败  EL图片重新覆盖-5
        public static EL_TRANSFER_RESAULT _el_trans_resault = EL_TRANSFER_RESAULT.SUCCESS;
        #endregion

        #region fields

        /// <summary>
        /// Read from the INI file once, when the class is first used. FTP_Transfer strips this
        /// prefix from a file's folder to get the subfolder kept on the server, whereas MovePicture
        /// uses ApplicationConfig._el_watching_path instead.
        /// </summary>
        private static readonly string _elPath = DealINI.IniReadValue("SETTING", "EL_PATH");
        /// <summary>
        /// Picture kinds passed to MovePicture: normal goes to the dated backup folder,
        /// grade-not-defined to the 无效图片 folder.
        /// </summary>
        private const int _picture_type_normal = 1;
        private const int _picture_type_barcode_not_valid = 2;
        private const int _picture_type_grade_not_defined = 3;
        
        public static string _last_trans_file = "";
        #endregion

        #region event

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public static event EventHandler EL_TRANSFER_OVER = (e, m) => { };

        #endregion

        #region properties
        /// <summary>
        /// Set to the looked-up grade before an upload and written into el_hist; error paths clear
        /// it.
        /// </summary>
        public static string _last_el_grade = "";
        /// <summary>
        /// FTP path of the last upload, including any -n suffix added for a repeated serial number.
        /// </summary>
        public static string _server_path = "";

        //FTP文件名
        private static string _file_full_name = "";

        public static string _last_serial_nbr = "";
        /// <summary>
        /// Holds the picture's folder name, or NG when the mapped grade is not one of the accepted
        /// values.
        /// </summary>
        public static string EL_gread = "";

        public static string WksId = "";
        public static decimal _last_el_pmax = 0;
        public static decimal _last_el_ipm = 0;
        private static FileInfo _fi = null;
        
        #endregion

        #region public methods

        /// <summary>
        /// EL图片类型1
        /// </summary>
        /// <param name="fi"></param>
        public static void Transfer_EL_Picture_Generic(FileInfo fi)
        {
            _fi = fi;
            // The base name is everything before the first dot, so the name must contain one. For
            // example, ABC123_2.jpg gives ABC123_2, and the serial below becomes ABC123, the text
            // before the first underscore.
            _last_trans_file = fi.Name.Substring(0,fi.Name.IndexOf('.'));
            _file_full_name = fi.Name;
            if (_last_trans_file.Contains('_'))
            {
                _last_serial_nbr = _last_trans_file.Substring(0, _last_trans_file.IndexOf('_'));
            }
            else
            {
                _last_serial_nbr = _last_trans_file;
            }
            // The serial is cut to its first 30 characters, with an error logged, before it is
            // used in any query.
            if (_last_serial_nbr.Length > 30)
            {
                log.Error("序列号" + _last_serial_nbr + "长度过长，进行截断，取前30位");
                _last_serial_nbr = _last_serial_nbr.Substring(0, 30);
            }

            string dirName = fi.Directory.Name;
            EL_gread = fi.Directory.Name;
            // The grade comes from config_elgrade_mapping by workstation id and folder name; it is
            // null when no row maps that folder, which later leads to EL_GRADE_NOT_DEFINED.
            string grade = GetElGrade(ApplicationConfig._wks_id, dirName);

            if (!string.IsNullOrWhiteSpace(grade))
            {
                // Comparison is case-insensitive through ToUpper: q1 or ok keep the folder name in
                // EL_gread, while any other grade such as B sets it to NG. Only EL_gread changes
                // here; the mapped grade itself is still what gets stored with the upload.
                if (grade.ToUpper() != "A" && grade.ToUpper() != "Q0" && grade.ToUpper() != "Q1" && grade.ToUpper() != "A1" && grade.ToUpper() != "OK" && grade.ToUpper() != "合格" && grade.ToUpper() != "良品" && grade.ToUpper() != "A1-1")  //除A外都属于NG
                {
                    EL_gread = "NG";
                }
            }

            //检测文件是否开启
            int try_open_count = 0;
            bool file_open_success = false;//作为是否继续运行传输的标志
            // Waits until the writer releases the file by trying an exclusive open. IO failures
            // retry every 50 ms up to 100 times, about 5 s in total; other failures count too.
            while (try_open_count < 100)
            {
                try
                {
                    FileStream file_stream = File.Open(_fi.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    file_stream.Close();
                    file_open_success = true;
                    break;
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(50);
                    try_open_count++;
                    continue;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    try_open_count++;
                    continue;
                }
            }
            // If the file stayed locked through all tries, it is neither uploaded nor moved and
            // stays where it was, with PICTURE_HOLD_ERROR as the result.
            if (file_open_success)
            {
                // With a known grade the picture is moved to the dated backup afterwards whatever
                // the outcome, including a size error, a packed serial or a failed upload.
                if (!string.IsNullOrWhiteSpace(grade))
                {
                    //图片文件大小
                    if (!CheckFileSize(fi.Length))
                    {
                        _last_el_grade = "";
                        _el_trans_resault = EL_TRANSFER_RESAULT.PICTURE_SIZE_ERROR;
                    }
                    else
                    {
                        #region 特殊产线特殊处理
                        //韩国产线FTP传输的同时也需要将数据写入数据库
                        if (ApplicationConfig._wks_type == "BZHEL")
                        {
                            // For this workstation type the upload goes ahead without the pallet
                            // check.
                            _last_el_grade = grade;
                            FTP_Transfer();
                        }
                        else
                        {
                            if (!CanUpload(_last_serial_nbr))//如果已经入托了，就不允许再看组件的EL图了
                            {
                                _last_el_grade = "";
                                _el_trans_resault = EL_TRANSFER_RESAULT.PICTURE_PACKED_ERROR;
                            }
                            else
                            {
                                _last_el_grade = grade;
                                if (ApplicationConfig._wks_type == "OBAEL")//德国产线无论EL等级、重测次数都显示图片
                                {
                                    FTP_Transfer();
                                }
                                else if (ApplicationConfig._wks_type == "BZHEL")
                                {
                                    FTP_Transfer();
                                }
                                else if (CanUpload(_last_serial_nbr))
                                {
                                    FTP_Transfer();
                                }
                            }
                        }
                        #endregion
                    }
                    //移动图片
                    MovePicture(_picture_type_normal, _fi.FullName, _fi.Name, dirName);
                }
                else
                {
                    _last_el_grade = "";

                    //序列号等级EL尚未自动检测.不允许查看EL图
                    _el_trans_resault = EL_TRANSFER_RESAULT.EL_GRADE_NOT_DEFINED;
                    // An unmapped folder sends the picture to a 无效图片 subfolder named after its
                    // source folder, and nothing is uploaded.
                    MovePicture(_picture_type_grade_not_defined, _fi.FullName, _fi.Name, dirName);
                }
            }
            else
            {
                _last_el_grade = "";
                _el_trans_resault = EL_TRANSFER_RESAULT.PICTURE_HOLD_ERROR;
            }
            // Raised on every path, after the result fields are set, with a null sender and empty
            // args; handlers read the static fields.
            EL_TRANSFER_OVER(null, EventArgs.Empty);
        }
        #endregion

        #region Private Methods

        //图片大小
        private static bool CheckFileSize(long fileLength)
        {
                return true;
        }

        //SQL字符串转义
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value fits inside the '...' literals of the built SQL;
            // for example, AB'C becomes AB''C. Null stays null, which string.Format writes as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        //判断序列号是否已经入托
        private static bool CanUpload(string serial)
        {
            // A serial counts as packed when assembly_status holds a non-empty pallet_nbr for it;
            // no row or a NULL pallet gives empty text and so true. The mes_main table is reached
            // through the level-2 connection by its three-part name.
            string strSql = @"
	SELECT  pallet_nbr
	FROM mes_main.dbo.assembly_status
	WHERE serial_nbr='{0}'
";
            strSql = string.Format(strSql, SqlText(serial));
            string _pallet_nbr = DBOperation.ExecuteReader(ApplicationConfig._sMesLevel2Iface, strSql, (IDataRecord r) =>
            {
                return r.IsDBNull(0) ? "" : r.GetString(0);
            }).FirstOrDefault();
                if (!string.IsNullOrEmpty(_pallet_nbr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the grade mapped to this workstation id and folder name, the first row if
        /// several match, or null when none does; query errors propagate to the caller.
        /// </summary>
        private static string GetElGrade(string wks_id, string dirName)
        {
            string strSql;
            string _el_grade;
            try
            {
                strSql = @"
	SELECT  el_grade
	FROM dbo.config_elgrade_mapping
	WHERE wks_id='{0}'
	AND dir_name ='{1}'
";
                strSql = string.Format(strSql, SqlText(wks_id), SqlText(dirName));
                _el_grade = DBOperation.ExecuteReader(ApplicationConfig._sMesLevel2Iface, strSql, (IDataRecord r) =>
                {
                    return r.GetString(0);
                }).FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }

            return _el_grade;
        }

        //按文件夹规则上传FTP
        private static void FTP_Transfer()
        {
            FtpClient client = null;
            try
            {
                // A new connection is opened for each file, using the FTP user and password from
                // the JSON config.
                client = new FtpClient(ApplicationConfig._ftp_server);
                client.Encoding = Encoding.UTF8;
                client.Credentials = new System.Net.NetworkCredential(ApplicationConfig._FTP_USER, ApplicationConfig._FTP_PW);
                client.Connect();

                string _file_full_path = _fi.FullName;
                string _file_path = Path.GetDirectoryName(_file_full_path);
                // Only the folder part below _elPath is kept: _elPath D:\EL and file
                // D:\EL\A\SN.jpg give A.
                string _file_path_real = _file_path.Replace(_elPath + Path.DirectorySeparatorChar, "");


                // With workstation id w1 this combines /EL, W1 and A. GetFtpPath then normalizes
                // the separators to FTP form, /EL/W1/A, and the folder is created when missing.
                string object_path = Path.Combine(ApplicationConfig._FTP_EL_PATH, ApplicationConfig._wks_id.Trim().ToUpper(), _file_path_real);
                object_path = object_path.GetFtpPath();
                if (!client.DirectoryExists(object_path))
                {
                    client.CreateDirectory(object_path);
                }
                _server_path = object_path + "/" + _file_full_name;
                //判断文件是否之前已进行传输
                string temp_server_path = Path.ChangeExtension(_server_path, null);
                string temp_server_path_suffix = Path.GetExtension(_server_path).TrimStart('.');
                // Counts earlier el_hist rows for this serial and workstation type. Because of
                // GROUP BY, no row comes back when there are none, and FirstOrDefault then gives
                // 0.
                string strSql_Path_num = @" 
                    	SELECT COUNT(serial_nbr) as number
                  FROM [mes_level2_iface].[dbo].[el_hist]
                where serial_nbr='{0}' and process_code = '{1}'
                 Group By process_code
                ";
                strSql_Path_num = string.Format(strSql_Path_num, SqlText(_last_serial_nbr), SqlText(ApplicationConfig._wks_type));
                 int _el_path_num = DBOperation.ExecuteReader(ApplicationConfig._sMesLevel2Iface, strSql_Path_num, (IDataRecord r) =>
                {
                    return r.IsDBNull(0) ? 0 : r.GetInt32(0);
                }).FirstOrDefault();
            // A repeat upload gets a numbered name so earlier pictures stay on the server: with
            // two earlier rows, /EL/W1/A/SN.jpg becomes /EL/W1/A/SN-3.jpg.
            if (_el_path_num != 0)
            {
                _server_path = temp_server_path + "-" + (_el_path_num + 1) + "." + temp_server_path_suffix;
            }

            int try_ftp_count = 0;
            bool success_flag = false;
            // At most two upload attempts, each overwriting an existing remote file; an exception
            // is only logged and lets the next attempt run. Success is checked at the top, so a
            // first success ends the loop.
            while (try_ftp_count < 2)
            {
                if (success_flag) break;
                try
                {
                    success_flag = client.UploadFile(_fi.FullName, _server_path, FtpRemoteExists.Overwrite, false, FtpVerify.None) == FtpStatus.Success;
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
                finally
                {
                    try_ftp_count++;
                }
            }
                // The operator is the user name the login form left in its static field.
                string user = Login.frmLogin.send_user;
            // Only a successful upload writes the el_hist row and refreshes WksId and pmax/ipm; a
            // failure leaves those values from the previous file.
            if (success_flag)
            {
                // The history row stores the final server path, and its count for this serial and
                // type yields the next suffix on a later upload.
                string strSqlHist = @"
                    	INSERT INTO el_hist(serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,operator)
                    	VALUES('{0}','{1}',getdate(),'{2}','{3}','{4}','{5}')
                    ";
                strSqlHist = string.Format(strSqlHist, SqlText(_last_serial_nbr), SqlText(ApplicationConfig._wks_id), SqlText(_last_el_grade), SqlText(ApplicationConfig._wks_type), SqlText(_server_path), SqlText(user));
                DBOperation.ExecuteNonQuery(ApplicationConfig._sMesLevel2Iface, strSqlHist);
                // Looks up the description of the station the serial visited with process code
                // M10; a NULL description and no row both put the same fixed text into WksId.
                string strSqlWks_Id = @"
select c.wks_desc 
from mes_main.dbo.trace_workstation_visit b
left join mes_main.dbo.config_workstation c on b.wks_id = c.wks_id
where b.serial_nbr = '" + SqlText(_last_serial_nbr) + @"' and c.process_code = 'M10'
";
                var listWks_Id = DBOperation.ExecuteReader(ApplicationConfig._sMesLevel2Iface, strSqlWks_Id, (IDataRecord r) =>
                {
                    try
                    {
                        IVInfo model = new IVInfo();
                        model.wksId = r.IsDBNull(r.GetOrdinal("wks_desc")) ? "序列号未过焊接站点" : r.GetString(r.GetOrdinal("wks_desc"));
                        return model;
                    }
                    catch (Exception ex)
                    {
                        log.Error("组件：" + _last_serial_nbr + "获取焊接机台号异常！" + ex);
                        throw;
                    }

                });
                if (listWks_Id.Count() == 0)
                {
                    WksId = "序列号未过焊接站点";
                }
                else
                {
                    WksId = listWks_Id.First().wksId;
                }
                // Reads pmax and ipm for the serial from the iv table; NULL values become 0, no
                // row sets both to 0, and with several rows the first is used.
                string strSqlPmaxIpm = @"
select pmax, ipm
from mes_level2_iface.dbo.iv
where serial_nbr = '" + SqlText(_last_serial_nbr) + @"'
";
                var listPmaxIpm = DBOperation.ExecuteReader(ApplicationConfig._sMesLevel2Iface, strSqlPmaxIpm, (IDataRecord r) =>
                {
                    try
                    {
                        IVInfo model = new IVInfo();
                        model.pmax = r.IsDBNull(r.GetOrdinal("pmax")) ? 0 : r.GetDecimal(r.GetOrdinal("pmax"));
                        model.ipm = r.IsDBNull(r.GetOrdinal("ipm")) ? 0 : r.GetDecimal(r.GetOrdinal("ipm"));
                        return model;
                    }
                    catch (Exception ex)
                    {
                        log.Error("组件：" + _last_serial_nbr + "获取pmax、ipm异常！" + ex);
                        throw;
                    }
                }); 
                if(listPmaxIpm.Count() == 0)
                {
                    _last_el_pmax = 0;
                    _last_el_ipm = 0;
                }
                else
                {
                        _last_el_pmax = listPmaxIpm.First().pmax;
                        _last_el_ipm = listPmaxIpm.First().ipm;
                }

                    _el_trans_resault = EL_TRANSFER_RESAULT.SUCCESS;
            }
            else
            {
                _el_trans_resault = EL_TRANSFER_RESAULT.FTP_TRANSFER_FAIL;
            }
            // Disconnect is skipped when an exception jumps to the catch, which then records
            // FTP_TRANSFER_FAIL.
            client.Disconnect();
            }
            catch (Exception e)
            {
                log.Error(e);
                _el_trans_resault = EL_TRANSFER_RESAULT.FTP_TRANSFER_FAIL;
            }
            finally
            {
                // Closes the connection on every path, an exception's included.
                if (client != null) client.Dispose();
            }
        }
        /// <summary>
        /// Copies the picture to its backup place, waits until the copy can be opened exclusively,
        /// then deletes the source. Every error is logged here, so the caller never sees an
        /// exception, and the source stays where it is when the copy fails.
        /// </summary>
        private static void MovePicture(int pictureType, string sourceFile, string destFileName, string folderName)
        {
            try
            {
                DateTime nowTime = DateTime.Now;
                string year = nowTime.Year.ToString();
                string date = nowTime.ToString("yyyy-MM-dd");
                // A backup dir of E:\BK gives E:\BK\<year>\<year-month-day>, taken from the local
                // clock at move time.
                string backup_dir_final = Path.Combine(ApplicationConfig._backup_dir, year, date);//备份路径=配置路径/年/日期

                if (pictureType == _picture_type_normal && !Directory.Exists(backup_dir_final))
                {
                    Directory.CreateDirectory(backup_dir_final);
                }

                string temp_dir = Path.Combine(ApplicationConfig._backup_dir, "无效图片", folderName);

                if (pictureType == _picture_type_grade_not_defined && !Directory.Exists(temp_dir))
                {
                    Directory.CreateDirectory(temp_dir);
                }

                switch (pictureType)
                {
                    #region EL图片类型
                    case _picture_type_normal://正常拷贝并删除
                        string _el_path = ApplicationConfig._el_watching_path;
                        // The watched-folder prefix is swapped for the dated folder, so subfolders
                        // are kept: D:\EL\A\SN.jpg becomes <dated folder>\A\SN.jpg. An existing
                        // backup of the same name is overwritten.
                        string _file_path = sourceFile.Replace(_el_path, backup_dir_final);
                        string _file_dir = Path.GetDirectoryName(_file_path);
                        if (pictureType == _picture_type_normal && !Directory.Exists(_file_dir))
                        {
                            Directory.CreateDirectory(_file_dir);
                        }
                        File.Copy(sourceFile, _file_path, true);
                        //判断文件复制是否关闭
                        int try_open_backup_count = 0;
                        // Same wait as for the source, up to 100 tries 50 ms apart; the source is
                        // deleted even if the copy never became free.
                        while (try_open_backup_count < 100)
                        {
                            try
                            {
                                FileStream file_stream_close = File.Open(_file_path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                                file_stream_close.Close();
                                break;
                            }
                            catch (IOException)
                            {
                                System.Threading.Thread.Sleep(50);
                                try_open_backup_count++;
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                                try_open_backup_count++;
                            }
                        }
                        try
                        {
                            // A failed delete is only logged, which leaves the file in the watched
                            // folder.
                            File.Delete(sourceFile);
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                        }
                        break;
                    case _picture_type_grade_not_defined://图片被overwrite拷贝并删除
                        // Files here keep their plain name in one folder per source folder, so a
                        // later picture with the same name overwrites the earlier one.
                        _file_path = Path.Combine(temp_dir, destFileName);
                        log.Debug("开始拷贝");
                        File.Copy(sourceFile, _file_path, true);
                        //判断文件复制是否关闭
                        int try_open_invalid_count = 0;
                        while (try_open_invalid_count < 100)
                        {
                            try
                            {
                                FileStream file_stream_close = File.Open(_file_path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                                file_stream_close.Close();
                                break;
                            }
                            catch (IOException)
                            {
                                System.Threading.Thread.Sleep(50);
                                try_open_invalid_count++;
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                                try_open_invalid_count++;
                            }
                        }
                        log.Debug("准备删除");
                        try
                        {
                            File.Delete(sourceFile);
                        }
                        catch (Exception ex)
                        {
                            log.Debug("删除失败");
                            log.Error(ex);
                        }
                        break;
                }
                #endregion
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
        #endregion
    }
}
