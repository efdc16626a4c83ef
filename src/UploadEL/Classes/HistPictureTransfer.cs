/*
 * Uploads EL pictures left under a local folder to an FTP server, logs each upload in el_hist, and
 * moves every picture to a local backup folder. TransferHistPictures loads this station's
 * folder-to-grade mapping, lists the files matching the filter under the root, opens one FTP
 * connection and handles each file in turn. A picture's grade comes from its parent folder name
 * and its serial from its file name. Serials already on a pallet are backed up without upload, and
 * earlier el_hist rows add a numbered suffix to the remote name. A run ends by setting
 * TransferResult and raising EVENT_HIST_TRANSFER_FINISHED.
 */
using FluentFTP;
using HelpClass;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UploadEL.Classes
{
	public class HistPictureTransfer
	{

		/// <summary>
		/// 历史图片传输的结果
		/// </summary>
		public int TransferResult
		{
			// Holds 0 until a run ends, then 1 after success or -1 after an exception; handlers of
			// EVENT_HIST_TRANSFER_FINISHED can read it.
			get
			{
				return _transferResult;
			}
		}


		/// <summary>
		/// Starts with an empty handler so raising it needs no null check; it is always raised with
		/// a null sender.
		/// </summary>
		public event EventHandler EVENT_HIST_TRANSFER_FINISHED = delegate { };

		private string _rootPath = "";
		private string _filter = "";
		private const int _transfer_result_success = 1; //表示传输成功
		private const int _transfer_result_exception = -1; //表示传输发生异常
		private int _transferResult = 0; //传输结果

		/// <summary>
		/// Passed to MovePicture to pick the dated backup folder (1) or the 无效图片 folder (3).
		/// </summary>
		private const int _picture_type_normal = 1;//正常上传的图片
		private const int _picture_type_grade_not_defined = 3;//找不到EL等级的图片

		/// <summary>
		/// Maps an EL folder name to its grade and is filled at the start of TransferHistPictures;
		/// a duplicate dir_name makes Add throw, which ends the run with -1.
		/// </summary>
		private Dictionary<string, string> dic_elgrade_mapping = new Dictionary<string, string>();

		/// <summary>
		/// Reads EL_PATH from the SETTING section when the object is created and also stores it in
		/// ApplicationConfig._el_watching_path.
		/// </summary>
		private string _elPath = HelpClass.ApplicationConfig._el_watching_path = HelpClass.DealINI.IniReadValue("SETTING", "EL_PATH");

		public HistPictureTransfer(string rootPath, string filter)
		{
			_rootPath = rootPath;
			_filter = filter;
		}


		//传输历史图片
		public void TransferHistPictures()
		{
			//访问数据库获取EL等级映射的路径
			FluentFTP.FtpClient ftpClient = null;
			try
			{
				var tsql = @"
	SELECT  dir_name,el_grade
	FROM dbo.config_elgrade_mapping
	WHERE wks_id='{0}'
";
				// The station id has its single quotes doubled before it is formatted into the
				// query.
				tsql = string.Format(tsql, QuoteLiteral(HelpClass.ApplicationConfig._wks_id));
				var enumerable = HelpClass.DBOperation.ExecuteReader<EL_Mapping>(ApplicationConfig._sMesLevel2Iface, tsql, r =>
				{
					EL_Mapping oneResult = new EL_Mapping();
					oneResult.EL_DIR = r.GetString(r.GetOrdinal("dir_name"));
					oneResult.EL_GRADE = r.GetString(r.GetOrdinal("el_grade"));
					return oneResult;
				});
				if (enumerable != null && enumerable.Count() > 0)
				{
					foreach (var item in enumerable)
					{
						dic_elgrade_mapping.Add(item.EL_DIR, item.EL_GRADE);
					}

				}

				//////////////////显示需要历史传输的图片数量//////////////
				var filenames = Directory.GetFileSystemEntries(_rootPath, _filter, SearchOption.AllDirectories);
				// With no matching files the run succeeds at once and the FTP server is never
				// contacted.
				if (filenames.Count() < 1)
				{
					_transferResult = _transfer_result_success;
					EVENT_HIST_TRANSFER_FINISHED(null, EventArgs.Empty);//历史图片传输结束
					return;
				}

				///////////////////FTP先连接/////////////
				ftpClient = new FtpClient(ApplicationConfig._ftp_server);
				ftpClient.Credentials = new NetworkCredential(ApplicationConfig._FTP_USER, ApplicationConfig._FTP_PW);
				log.Error(ApplicationConfig._ftp_server);
				ftpClient.Connect();

				log.Error("准备上传历史图片");
				foreach (string filePath in filenames)
				{
					log.Error("*上传图片*");
					//获取序列号
					string _serialNbr = Path.GetFileNameWithoutExtension(filePath).ToUpper();

					//获取文件名
					string _fileName = Path.GetFileName(filePath);

					//获取文件所在文件夹名
					string _folderName = Path.GetDirectoryName(filePath);
					string _folderName_LastName = Path.GetFileName(_folderName);
					// Strips the watched EL root plus a separator to keep the relative path, e.g.
					// _elPath D:\EL and folder D:\EL\A\B give A\B, which is mirrored on the server
					// under the station folder.
					string _newFilePath = _folderName.Replace(_elPath + Path.DirectorySeparatorChar, "");

					//产线在服务器上EL文件夹的路径
					var _line_el_path = System.IO.Path.Combine(ApplicationConfig._FTP_EL_PATH, ApplicationConfig._wks_id.Trim().ToUpper(), _newFilePath);
					_line_el_path = _line_el_path.GetFtpPath();
					// The remote folder is created when missing, before any upload into it.
					if (!ftpClient.DirectoryExists(_line_el_path))
					{
						ftpClient.CreateDirectory(_line_el_path);
					}

					if (_serialNbr.Contains('_')) //如果图片文件的名称中含有“_”，则只取“_”左边的部分作为序列号
					{
						// For example, ABC123_2 becomes ABC123.
						_serialNbr = _serialNbr.Substring(0, _serialNbr.IndexOf('_'));
					}

					// Longer serials keep their first 30 characters, and the lookups and insert
					// below use this cut value.
					if (_serialNbr.Length > 30)
					{
						log.Error("序列号" + _serialNbr + "长度过长，进行截断，取前30位");
						_serialNbr = _serialNbr.Substring(0, 30);
					}

					//目标文件路径的修正
					string _destFilePath = _line_el_path + "/" + _fileName;
					// Only the file name's own extension is split off, so dots in folder names stay.
					string fname = Path.ChangeExtension(_destFilePath, null);
					// The extension without its dot, e.g. jpg, is used to rebuild the name when a
					// rework suffix is added.
					string fext = Path.GetExtension(_destFilePath).TrimStart('.');

					//序列号的返工判断
					var tsqlHistCount = @"
	SELECT COUNT(serial_nbr) as number
  FROM [mes_level2_iface].[dbo].[el_hist]
where serial_nbr='{0}' and process_code = '{1}'
 Group By process_code
";
					tsqlHistCount = string.Format(tsqlHistCount, _serialNbr.Replace("'", "''"), QuoteLiteral(ApplicationConfig._wks_type));
					// The GROUP BY returns no row when the serial has no earlier record, so
					// FirstOrDefault yields 0.
					int histCount = HelpClass.DBOperation.ExecuteReader<int>(ApplicationConfig._sMesLevel2Iface, tsqlHistCount, r =>
					{
						return r.IsDBNull(0) ? 0 : r.GetInt32(0);

					}).FirstOrDefault();
					// A reworked serial gets the next index, e.g. two earlier rows turn
					// .../ABC123.jpg into .../ABC123-3.jpg.
					if (histCount != 0)
					{
						_destFilePath = fname + "-" + (histCount + 1) + "." + fext;
					}
					// Pictures in folders without a mapping are never uploaded and go to the 无效图片
					// backup.
					if (dic_elgrade_mapping.ContainsKey(_folderName_LastName))
					{
						string elGrade = dic_elgrade_mapping[_folderName_LastName];

						//判断是否在包装
						if (CanUpload(_serialNbr))
						{
							// Replaces any remote file of the same name without verifying the
							// transfer; only a Success status counts as uploaded.
							bool result = ftpClient.UploadFile(filePath, _destFilePath, FtpRemoteExists.Overwrite, false, FtpVerify.None) == FtpStatus.Success;
							if (result)
							{
								log.Error(_serialNbr + " " + elGrade + " " + _destFilePath);
								// This new el_hist row is what the rework count finds for the next
								// picture of the same serial.
								UpdateSerialELGrade(_serialNbr, elGrade, _destFilePath);
							}
						}
						else
						{
							log.Error(_serialNbr + "已包装，卡控上传");
						}
						// The picture leaves the watch folder whether it was uploaded, held back
						// for packing, or failed to upload.
						this.MovePicture(_picture_type_normal, filePath, _fileName, _folderName_LastName);
						Thread.Sleep(50);
					}
					else
					{

						MovePicture(_picture_type_grade_not_defined, filePath, _fileName, _folderName_LastName);
					}
				}
				ftpClient.Disconnect();

				//历史图片传输结束
				_transferResult = _transfer_result_success;
				EVENT_HIST_TRANSFER_FINISHED(null, EventArgs.Empty);//历史图片传输结束
			}
			catch (Exception ex)
			{
				//历史图片传输结束
				_transferResult = _transfer_result_exception;
				EVENT_HIST_TRANSFER_FINISHED(null, EventArgs.Empty);//历史图片传输结束

				log.Error(ex);

			}
			finally
			{
				// Closes the FTP connection on every path, an exception's included.
				if (ftpClient != null) ftpClient.Dispose();
			}

		}

		#region *上传功能卡控**
		/// <summary>
		/// 产品是否处于已经封装状态
		/// </summary>
		/// <param name="serial">序列号</param>
		/// <returns></returns>
		private bool CanUpload(string serial)
		{
			var tsql = @"
	SELECT  pallet_nbr
	FROM mes_main.dbo.assembly_status
	WHERE serial_nbr='{0}'
";
			tsql = string.Format(tsql, serial.Replace("'", "''"));
			string palletno = HelpClass.DBOperation.ExecuteReader<string>(ApplicationConfig._sMesLevel2Iface, tsql, r =>
			{
				return r.IsDBNull(0) ? "" : r.GetString(0);

			}).FirstOrDefault();
			// A non-empty pallet_nbr blocks the upload; no row, NULL or an empty value allows it,
			// and only the first row counts.
			if (!string.IsNullOrEmpty(palletno))
			{
				return false;
			}
			return true;

		}
		#endregion

		/// <summary>
		/// Stamps the row with the server's getdate() and the operator from the login form,
		/// doubling single quotes in every value.
		/// </summary>
		private void UpdateSerialELGrade(string serialNbr, string el_grade, string elPath)
		{
			string user = Login.frmLogin.send_user;
			var tsql = @"
            	INSERT INTO el_hist(serial_nbr,wks_id,wks_visit_date,el_grade,process_code,el_path,operator)
            	VALUES('{0}','{1}',getdate(),'{2}','{3}','{4}','{5}')
            ";
			tsql = string.Format(tsql, serialNbr.Replace("'", "''"), QuoteLiteral(HelpClass.ApplicationConfig._wks_id), el_grade.Replace("'", "''"), QuoteLiteral(HelpClass.ApplicationConfig._wks_type), elPath.Replace("'", "''"), QuoteLiteral(user));
			DBOperation.ExecuteNonQuery(ApplicationConfig._sMesLevel2Iface, tsql);
		}

		private static string QuoteLiteral(object value)
		{
			// Turns the value into text and doubles its single quotes for a SQL string literal,
			// e.g. O'Neil becomes O''Neil; null gives an empty string.
			return Convert.ToString(value).Replace("'", "''");
		}



		/// <summary>
		/// 移动图片
		/// </summary>
		/// <param name="pictureType">图片状态：1为上传正常，3为EL等级未定义</param>
		/// <param name="sourceFile">文件的绝对路径</param>
		/// <param name="destFileName">文件的名称及后缀名</param>
		/// <param name="folderName">文件所属的文件夹</param>
		private void MovePicture(int pictureType, string sourceFile, string destFileName, string folderName)
		{
			try
			{
				DateTime now = DateTime.Now;
				string year = now.Year.ToString();
				string date = now.ToString("yyyy-MM-dd");

				// Normal pictures go to _backup_dir\year\year-month-day\folder, and ungraded ones
				// to _backup_dir\无效图片\folder.
				string backupDir_normal = Path.Combine(ApplicationConfig._backup_dir, year, date, folderName);
				if (pictureType == _picture_type_normal && !Directory.Exists(backupDir_normal))
				{
					Directory.CreateDirectory(backupDir_normal);
				}


				string backupDir_gradeDoNotDefined = Path.Combine(ApplicationConfig._backup_dir, "无效图片", folderName);
				if (pictureType == _picture_type_grade_not_defined && !Directory.Exists(backupDir_gradeDoNotDefined))
				{
					Directory.CreateDirectory(backupDir_gradeDoNotDefined);
				}

				// A pictureType other than 1 or 3 matches no case, so nothing is copied or
				// deleted.
				switch (pictureType)
				{
					case _picture_type_normal:
						string destFileFullPath = backupDir_normal + @"\" + destFileName;
						// The copy overwrites an earlier backup of the same name.
						File.Copy(sourceFile, destFileFullPath, true);
						int t = 0;
						// Tries an exclusive open up to 100 times, sleeping 50 ms only after an
						// IOException, so it waits about 5 seconds at most; the delete still runs
						// if no try succeeds.
						while (t < 100)
						{
							try
							{
								FileStream fileStream = File.Open(destFileFullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None); //尝试打开文件，*这里可能会发生异常
								fileStream.Close();
								break;
							}
							catch (IOException) //表示尚在复制中
							{
								Thread.Sleep(50); //休息
								t++;
							}
							catch (Exception e1)
							{
								log.Error(e1);
								t++;
							}
						}

						try
						{
							// A failed delete is only logged, so the picture stays in the watch
							// folder.
							File.Delete(sourceFile); //复制成功后删除源文件
						}
						catch (Exception er)
						{
							log.Error(er);
						}

						break;
					case _picture_type_grade_not_defined:
						string destFileFullPath_gradDefine = backupDir_gradeDoNotDefined + @"\" + destFileName;
						// Follows the same copy, wait and delete steps as the normal case, aimed
						// at the 无效图片 folder.
						File.Copy(sourceFile, destFileFullPath_gradDefine, true);

						int m = 0;
						while (m < 100)
						{
							try
							{
								FileStream fileStream = File.Open(destFileFullPath_gradDefine, FileMode.Open, FileAccess.ReadWrite, FileShare.None); //尝试打开文件，*这里可能会发生异常
								fileStream.Close();
								break;
							}
							catch (IOException) //表示尚在复制中
							{
								Thread.Sleep(50); //休息
								m++;
							}
							catch (Exception e1)
							{
								log.Error(e1);
								m++;
							}
						}

						try
						{
						File.Delete(sourceFile); //复制成功后删除源文件
						}
						catch (Exception er)
						{
						log.Error(er);

						}
						break;
				}
			}
			catch (Exception er)
			{
				// A failed folder creation or copy lands here and leaves the source file in place.
				log.Error(er);
			}
		}

		//执行存储过程
		private IEnumerable<String> GetProcedureRtnString(string procedureName, Dictionary<string, object> dic)
		{
			// Passes the procedure name and dictionary to the DBOperation.ExecuteReader overload
			// and maps column 0 of each row to a string.
			return HelpClass.DBOperation.ExecuteReader<string>(ApplicationConfig._sMesLevel2Iface, procedureName, dic, r =>
			{
				return r.GetString(0);
			});
		}

		/// <summary>
		/// log4net记录日志
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// Holds one row of config_elgrade_mapping: a folder name and the grade given to pictures
	/// inside it.
	/// </summary>
	public class EL_Mapping
	{

		/// <summary>
		/// EL文件夹的名称
		/// </summary>
		public string EL_DIR { get; set; }

		/// <summary>
		/// EL文件夹对应的EL等级
		/// </summary>
		public string EL_GRADE { get; set; }
	}
}
