/*
 * A small borderless, top-most window that sends picture files from a watched folder through
 * HelpClass.EL_Transfer and shows the outcome of each transfer. On load it fills the connection
 * strings from the ServerIP setting, reads INI settings, checks the workstation against the MES
 * database and loads its attributes, and only then wires up events and starts the threads. Much of
 * the state is shared through static HelpClass members that worker threads write and UpdateUI
 * reads. Transfer callbacks arrive on worker threads and UpdateUI marshals them onto the UI
 * thread. A checkbox-driven timer opens the hold dialog on NG results, and GetTs copies defect
 * rows from the tester's local database into MES.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using UploadEL.Classes;

namespace UploadEL
{
    public partial class Upload_Generic : Form
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SC_MOVE combined with HTCAPTION (0xF012). Sending it makes Windows drag the window as
        /// if by its title bar.
        /// </summary>
        private const int WM_SYSCOMMAND = HelpClass.WinApi.WM_SYSCOMMAND;
        private const int SC_MOVE_HTCAPTION = HelpClass.WinApi.SC_MOVE + HelpClass.WinApi.HTCAPTION;

        /// <summary>
        /// Static connection string for the tester's local database, built in Init and used by
        /// GetTs; it stays empty until Init runs.
        /// </summary>
        public static string BDSJK = "";

        /// <summary>
        /// Parameterless delegate used only to re-enter UpdateUI on the UI thread through Invoke.
        /// </summary>
        private delegate void DG_UI_Update();

        /// <summary>
        /// Holds the thread for the most recent new-picture transfer, so the next picture can wait
        /// for it to finish.
        /// </summary>
        private Thread syncDataThread = null;
        /// <summary>
        /// Heartbeat timer; Trans_Generic_Load creates it stopped, Init starts it, and each
        /// callback re-arms it as a one-shot.
        /// </summary>
        private System.Threading.Timer m_timer_RefreshIdleWks = null;
        /// <summary>
        /// One history uploader per distinct picture extension, built after Init has loaded
        /// _pic_type.
        /// </summary>
        private List<HistPictureTransfer> histPictureTransferList = new List<HistPictureTransfer>();
        /// <summary>
        /// Starts true; each check in Init clears it, and every later check is skipped once it is
        /// false, so at most one error message appears.
        /// </summary>
        private bool _bConfig_OK = true;
        private HelpClass.Idle_Workstation mo_wks = null;
        /// <summary>
        /// Local IPv4 address in dotted form; it stays empty if IpFinder returns null. It is stored
        /// in the idle-workstation row and compared against it.
        /// </summary>
        private string _sIPAddress = "";
        /// <summary>
        /// True while GetTs is running.
        /// </summary>
        public bool stop = false;
        /// <summary>
        /// Windows Forms timer, so its Tick runs on the UI thread and can show the modal hold
        /// dialog directly.
        /// </summary>
        private System.Windows.Forms.Timer timer3 = new System.Windows.Forms.Timer();
        /// <summary>
        /// Set on a worker thread in UpdateUI and cleared on the UI thread before the hold dialog
        /// opens, so an NG that comes while it is open opens it again.
        /// </summary>
        public bool TIMER_OP = false;
        /// <summary>
        /// After StartWorking, this holds only the last history thread it started.
        /// </summary>
        private Thread histPicTransferThread = null;

        public Upload_Generic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'K
        /// becomes O''K; null is returned as null.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Order matters here: the connection strings must hold the server address before Init
        /// tests the connection, and the timer must exist before Init calls Change on it. The
        /// picture types used below are only loaded inside Init.
        /// </summary>
        private void Trans_Generic_Load(object sender, EventArgs e)
        {
            try
            {
                HelpClass.ApplicationConfig.ServerAddress = ConfigurationManager.AppSettings["ServerIP"];
                // Substitutes the configured server for the MSSQLADDRESS placeholder in both MES
                // connection strings.
                HelpClass.ApplicationConfig._sMesLevel2Iface = HelpClass.ApplicationConfig._sMesLevel2Iface.Replace("MSSQLADDRESS", HelpClass.ApplicationConfig.ServerAddress);
                HelpClass.ApplicationConfig._sMesMain = HelpClass.ApplicationConfig._sMesMain.Replace("MSSQLADDRESS", HelpClass.ApplicationConfig.ServerAddress);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // A failure here is logged and rethrown, so the form does not carry on with
                // incomplete connection strings.
                throw;
            }

            // Due time and period of -1 create the timer without starting it.
            m_timer_RefreshIdleWks = new System.Threading.Timer(new TimerCallback(TimerCallback_RefreshValidWks), null, -1, -1);

            IPAddress address = HelpClass.IpFinder.GetIPAddress();
            if (address != null)
            {
                IEnumerable<string> parts = address.GetAddressBytes().Select(number => Convert.ToString(number, 10));
                _sIPAddress = string.Join(".", parts);
            }

            Init();

            // If any configuration check failed, the app exits before events are hooked or threads
            // are started.
            if (!_bConfig_OK)
            {
                Application.Exit();
                return;
            }

            // These are static events, so the handlers stay attached for the life of the process.
            HelpClass.EL_Watcher.NEW_PICTURE_CREATED += new EventHandler(NewPictureCreatedCallback);
            HelpClass.EL_Transfer.EL_TRANSFER_OVER += new EventHandler(PictureTransferFinishedCallback);

            // Distinct drops repeated extensions, so "jpg,jpg" yields one uploader. Entries are
            // used exactly as written, without trimming.
            List<string> picTypes = HelpClass.ApplicationConfig._pic_type.Split(',').Distinct().ToList();
            foreach (string picType in picTypes)
            {
                try
                {
                    string pattern = "*." + picType;
                    // A type whose uploader cannot be constructed is skipped silently, and the
                    // rest still load.
                    HistPictureTransfer transfer = new HistPictureTransfer(HelpClass.ApplicationConfig._el_watching_path, pattern);
                    histPictureTransferList.Add(transfer);
                }
                catch (Exception)
                {
                }
            }

            foreach (HistPictureTransfer transfer in histPictureTransferList)
            {
                // The finish handlers are attached only after the list is complete, before any
                // history thread starts.
                transfer.EVENT_HIST_TRANSFER_FINISHED += new EventHandler(HistPictureTransferFinishedCallback);
            }

            // The folder watcher starts before the history upload, so new files are caught while
            // old ones are still being sent.
            HelpClass.EL_Watcher.OpenFileWather();
            StartWorking();
        }

        /// <summary>
        /// Polls every 500 ms. When a worker has flagged an NG result and the box is checked, it
        /// opens the hold dialog. The timer stays disabled while the modal dialog runs its own
        /// message loop, so further ticks cannot stack another dialog.
        /// </summary>
        private void timer3_Tick(object sender, EventArgs e)
        {
            if (TIMER_OP && checkBox1.Checked)
            {
                timer3.Enabled = false;
                TIMER_OP = false;
                ELbadness_Click(null, null);
                timer3.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on the history thread; UpdateUI handles the switch to the UI thread.
        /// </summary>
        private void HistPictureTransferFinishedCallback(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Shows a status message, then starts one background thread per uploader, so the
        /// extensions upload in parallel. The Join only waits for the thread kept from a previous
        /// call.
        /// </summary>
        private void StartWorking()
        {
            rtxSerialNbr.Text = "正在上传历史图片";
            if (histPicTransferThread != null && histPicTransferThread.IsAlive)
            {
                histPicTransferThread.Join();
            }

            foreach (HistPictureTransfer transfer in histPictureTransferList)
            {
                // C# gives each foreach iteration a fresh variable, so each lambda captures its
                // own transfer.
                histPicTransferThread = new Thread(new ThreadStart(() => transfer.TransferHistPictures()));
                histPicTransferThread.IsBackground = true;
                histPicTransferThread.Start();
            }
        }

        /// <summary>
        /// Heartbeat, run on a thread-pool thread. It sets idle_flag=0 for this workstation and
        /// records the IP and time. In the format call the workstation id fills {0}, {1} and {2},
        /// and the IP fills {3}.
        /// </summary>
        private void TimerCallback_RefreshValidWks(object state)
        {
            string sql = "\r\nupdate mes_main.dbo.config_workstation_idle \r\nset idle_flag=0,\r\nlast_update=getdate(),\r\nlast_user='{1}',\r\nusername='{2}',\r\nip='{3}'\r\nwhere wks_id='{0}'\r\n";
            string wksIdValue = QuoteSql(HelpClass.ApplicationConfig._wks_id);
            sql = string.Format(sql, wksIdValue, wksIdValue, wksIdValue, QuoteSql(_sIPAddress));
            HelpClass.DBOperation.ExecuteNonQuery(HelpClass.ApplicationConfig._sMesLevel2Iface, sql);
            // Re-armed as a one-shot 20000 ms after this run's update has finished, so runs never
            // overlap.
            m_timer_RefreshIdleWks.Change(20000, -1);
        }

        /// <summary>
        /// Raised from a transfer thread once a new picture is done.
        /// </summary>
        private void PictureTransferFinishedCallback(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Loads the defect rows for a lot from the local tester database, using the BD_SQL setting
        /// with its AA@BB@CC@DD placeholder replaced by the quoted lot. Each defect name is then
        /// mapped to an active MES defect type id in the fixed group, and the rows go in as one
        /// multi-row insert only when every name matched.
        /// </summary>
        public void GetTs(string lot)
        {
            stop = true;
            string sql = HelpClass.ApplicationConfig._bendisql;
            sql = sql.Replace("AA@BB@CC@DD", QuoteSql(lot));

            IEnumerable<HelpClass.BL_DATA> rows = HelpClass.DBOperation.ExecuteReader<HelpClass.BL_DATA>(BDSJK, sql, r =>
            {
                try
                {
                    HelpClass.BL_DATA data = new HelpClass.BL_DATA();
                    // LOT_ID and JTH are read without a DBNull check; a null there throws, which
                    // is logged and rethrown.
                    data.LOT_ID = r.GetString(r.GetOrdinal("LOT_ID"));
                    data.JTH = r.GetString(r.GetOrdinal("JTH"));
                    data.BLX = r.IsDBNull(r.GetOrdinal("BLX")) ? "" : r.GetString(r.GetOrdinal("BLX"));
                    // A null TIME becomes an empty string; otherwise the time is formatted with
                    // the shared sDataFormat.
                    data.TIME = r.IsDBNull(r.GetOrdinal("TIME")) ? "" : r.GetDateTime(r.GetOrdinal("TIME")).ToString(HelpClass.ApplicationConfig.sDataFormat);
                    data.BLWZ = r.IsDBNull(r.GetOrdinal("BLWZ")) ? "" : r.GetString(r.GetOrdinal("BLWZ"));
                    return data;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            });

            List<HelpClass.BL_DATA> defects = rows == null ? null : rows.ToList();
            if (defects != null && defects.Count > 0)
            {
                // Indexed by defect row, one entry for each.
                string[] defectTypeIds = new string[defects.Count];
                // Collects each unmatched name in parentheses, e.g. two misses give "(a)(b)".
                string unknownTypes = "";

                string typeSql = "SELECT a.defect_type_id,a.defect_type_name\r\n  FROM [mes_main].[dbo].[config_defect_type] a\r\n  left join mes_main.dbo.config_defect_group b\r\n  on a.defect_group_id =b.defect_group_id \r\n  where a.active_flag =1 and b.defect_group_name = '叠层返修'";
                IEnumerable<HelpClass.defect_type> typeRows = HelpClass.DBOperation.ExecuteReader<HelpClass.defect_type>(HelpClass.ApplicationConfig._sMesMain, typeSql, r =>
                {
                    try
                    {
                        HelpClass.defect_type type = new HelpClass.defect_type();
                        type.defect_type_id = r.IsDBNull(r.GetOrdinal("defect_type_id")) ? 0 : r.GetInt32(r.GetOrdinal("defect_type_id"));
                        type.defect_type_name = r.IsDBNull(r.GetOrdinal("defect_type_name")) ? "" : r.GetString(r.GetOrdinal("defect_type_name"));
                        return type;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        throw;
                    }
                });
                // A null result from the reader is treated as no defect types.
                List<HelpClass.defect_type> defectTypes = typeRows == null ? new List<HelpClass.defect_type>() : typeRows.ToList();

                // The inner loop never breaks, so when two types share a name the later id wins. A
                // name is reported once the last type is reached without a match, e.g. "X" against
                // [A, B] adds "(X)" at j=1. With no types loaded, the inner loop never runs and
                // nothing is reported.
                for (int i = 0; i < defects.Count; i++)
                {
                    bool found = false;
                    for (int j = 0; j < defectTypes.Count; j++)
                    {
                        if (defects[i].BLX == defectTypes[j].defect_type_name)
                        {
                            defectTypeIds[i] = defectTypes[j].defect_type_id.ToString();
                            found = true;
                        }
                        if (!found && j == defectTypes.Count - 1)
                        {
                            unknownTypes = unknownTypes + "(" + defects[i].BLX + ")";
                        }
                    }
                }

                // Any unmatched name means nothing is inserted for the whole lot.
                if (string.IsNullOrEmpty(unknownTypes))
                {
                    string values = "";
                    for (int i = 0; i < defects.Count; i++)
                    {
                        // The last tuple closes the statement. For two rows the result is
                        // ('L1',…'),('L2',…');
                        string terminator = i == defects.Count - 1 ? "');" : "'),";
                        // Every row gets this station's wks_id, whatever JTH the source row held.
                        values = values + "('" + defects[i].LOT_ID + "','" + HelpClass.ApplicationConfig._wks_id + "','" + defects[i].TIME + "','" + defectTypeIds[i] + "','" + defects[i].BLWZ + terminator;
                    }
                    string insertSql = "insert into  [mes_main].[dbo].[defects]\r\n(serial_nbr, wks_id, create_date, defect_type_id, defect_position)\r\nvalues" + values;
                    HelpClass.DBOperation.ExecuteNonQuery(HelpClass.ApplicationConfig._sMesMain, insertSql);
                }
            }
            stop = false;
        }

        /// <summary>
        /// On a worker thread, it checks for NG first and then calls itself on the UI thread. On
        /// the UI thread it paints the controls from the static result of the last transfer. Result
        /// values not listed in the switch leave the display as it was.
        /// </summary>
        private void UpdateUI()
        {
            if (this.InvokeRequired)
            {
                // Checked on the worker thread before marshalling, so timer3 sees the flag right
                // after the UI update.
                if (checkBox1.Checked && HelpClass.EL_Transfer.EL_gread == "NG")
                {
                    TIMER_OP = true;
                }
                // Invoke blocks the worker thread until the UI thread has finished the update.
                this.Invoke(new DG_UI_Update(UpdateUI), null);
                return;
            }

            try
            {
                switch (HelpClass.EL_Transfer._el_trans_resault)
                {
                    case HelpClass.EL_TRANSFER_RESAULT.SUCCESS:
                        rtxSerialNbr.BackColor = Color.Honeydew;
                        rtxSerialNbr.Text = HelpClass.EL_Transfer._last_trans_file;
                        lbl_EL_Grade.Text = HelpClass.EL_Transfer._last_el_grade;
                        // "f2" rounds to two decimals, e.g. 325.456 shows as 325.46.
                        lbl_EL_PMAX.Text = HelpClass.EL_Transfer._last_el_pmax.ToString("f2");
                        lbl_EL_IPM.Text = HelpClass.EL_Transfer._last_el_ipm.ToString("f2");
                        wksId.Text = HelpClass.EL_Transfer.WksId;
                        break;
                    // The error cases show a message in the serial box and clear the grade. PMAX,
                    // IPM and the welding-station label keep their previous values.
                    case HelpClass.EL_TRANSFER_RESAULT.FTP_PERMISSION_DENIED_ERROR:
                        rtxSerialNbr.BackColor = Color.Red;
                        rtxSerialNbr.Text = "上传失败，检查ftp权限";
                        lbl_EL_Grade.Text = "";
                        break;
                    case HelpClass.EL_TRANSFER_RESAULT.FTP_TRANSFER_FAIL:
                        rtxSerialNbr.BackColor = Color.Red;
                        rtxSerialNbr.Text = "上传失败，请重试";
                        lbl_EL_Grade.Text = "";
                        break;
                    case HelpClass.EL_TRANSFER_RESAULT.PICTURE_HOLD_ERROR:
                        rtxSerialNbr.BackColor = Color.Red;
                        rtxSerialNbr.Text = "图片被占用";
                        lbl_EL_Grade.Text = "";
                        break;
                    case HelpClass.EL_TRANSFER_RESAULT.EL_GRADE_NOT_DEFINED:
                        // This is the one error case painted green rather than red.
                        rtxSerialNbr.BackColor = Color.Green;
                        rtxSerialNbr.Text = "EL文件夹未定义";
                        lbl_EL_Grade.Text = "";
                        break;
                    case HelpClass.EL_TRANSFER_RESAULT.PICTURE_SIZE_ERROR:
                        rtxSerialNbr.BackColor = Color.Red;
                        rtxSerialNbr.Text = "图片小于500K";
                        lbl_EL_Grade.Text = "";
                        break;
                    case HelpClass.EL_TRANSFER_RESAULT.PICTURE_PACKED_ERROR:
                        rtxSerialNbr.BackColor = Color.Red;
                        rtxSerialNbr.Text = "组件已包装";
                        lbl_EL_Grade.Text = "";
                        break;
                    // Shown when a history batch ends; it clears the serial box and the grade.
                    case HelpClass.EL_TRANSFER_RESAULT.TRANSFER_HIST_PIC_END:
                        rtxSerialNbr.BackColor = Color.Honeydew;
                        rtxSerialNbr.Text = "";
                        lbl_EL_Grade.Text = "";
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Blocks the thread raising the event until the previous transfer ends, so pictures are
        /// sent one at a time in arrival order. The cast of e runs inside the new thread, so the
        /// argument must be FindElPictureEventArgs.
        /// </summary>
        private void NewPictureCreatedCallback(object sender, EventArgs e)
        {
            if (syncDataThread != null && syncDataThread.IsAlive)
            {
                syncDataThread.Join();
            }
            syncDataThread = new Thread(new ThreadStart(() => HelpClass.EL_Transfer.Transfer_EL_Picture_Generic(((HelpClass.FindElPictureEventArgs)e).EL_FileInfo)));
            syncDataThread.IsBackground = true;
            syncDataThread.Start();
        }

        /// <summary>
        /// Reads the SETTING section of the INI file and builds BDSJK. It then checks, in order:
        /// the workstation id, the watch folder, the MES connection, the idle-workstation row, the
        /// attributes and the backup folder. Only if all pass does it start the heartbeat. Any
        /// exception is logged and rethrown to Trans_Generic_Load.
        /// </summary>
        private void Init()
        {
            try
            {
                HelpClass.ApplicationConfig._wks_id = HelpClass.DealINI.IniReadValue("SETTING", "WKS_ID");
                HelpClass.ApplicationConfig._el_watching_path = HelpClass.DealINI.IniReadValue("SETTING", "EL_PATH");
                HelpClass.ApplicationConfig._bendiip = HelpClass.DealINI.IniReadValue("SETTING", "BD_IP");
                HelpClass.ApplicationConfig._bendimima = HelpClass.DealINI.IniReadValue("SETTING", "BD_MM");
                HelpClass.ApplicationConfig._bendiuser = HelpClass.DealINI.IniReadValue("SETTING", "BD_NAME");
                HelpClass.ApplicationConfig._bendiku = HelpClass.DealINI.IniReadValue("SETTING", "BD_SJK");
                HelpClass.ApplicationConfig._bendisql = HelpClass.DealINI.IniReadValue("SETTING", "BD_SQL");
                // The EL tester's local database, in the form of ApplicationConfig's connection strings.
                BDSJK = "server=" + HelpClass.ApplicationConfig._bendiip + ";User id=" + HelpClass.ApplicationConfig._bendiuser + ";Password=" + HelpClass.ApplicationConfig._bendimima + ";database=" + HelpClass.ApplicationConfig._bendiku + ";";
                lbl_WKS_ID.Text = HelpClass.ApplicationConfig._wks_id;
                lbl_EL_Grade.Text = "";

                if (_bConfig_OK && HelpClass.ApplicationConfig._wks_id == "")
                {
                    _bConfig_OK = false;
                    MessageBox.Show("请设置设备ID");
                }

                if (_bConfig_OK && (HelpClass.ApplicationConfig._el_watching_path == "" || !Directory.Exists(HelpClass.ApplicationConfig._el_watching_path)))
                {
                    _bConfig_OK = false;
                    MessageBox.Show("请设置EL监控路径");
                }

                if (_bConfig_OK && !HelpClass.DBOperation.Check_DB_Connection(HelpClass.ApplicationConfig._sMesLevel2Iface))
                {
                    _bConfig_OK = false;
                    MessageBox.Show("数据库连接失败，请检查服务器地址: ");
                }

                if (_bConfig_OK)
                {
                    Get_Idle_Workstation();
                    if (mo_wks != null)
                    {
                        // The id counts as taken only when the row is marked in use with a
                        // different IP. A row holding this machine's IP passes.
                        if (mo_wks.IdleFlag == 0 && mo_wks.IP != _sIPAddress)
                        {
                            _bConfig_OK = false;
                            MessageBox.Show("当前设备号已被使用，请检查数据库配置");
                        }
                    }
                    else
                    {
                        _bConfig_OK = false;
                        MessageBox.Show("未找到设备，请检查数据库配置");
                    }
                }

                if (_bConfig_OK)
                {
                    if (!GetWksAttributes())
                    {
                        _bConfig_OK = false;
                        MessageBox.Show("请检查config_wks_attribute的配置");
                        // Returning here skips the backup folder and the heartbeat; _bConfig_OK is
                        // already false.
                        return;
                    }

                    if (!Directory.Exists(HelpClass.ApplicationConfig._backup_dir))
                    {
                        try
                        {
                            Directory.CreateDirectory(HelpClass.ApplicationConfig._backup_dir);
                        }
                        catch (Exception)
                        {
                            _bConfig_OK = false;
                            MessageBox.Show("无法创建EL备份目录，请检查备份路径的设置");
                        }
                    }
                }

                if (_bConfig_OK)
                {
                    // A due time of 0 sends the first heartbeat at once; the callback then
                    // schedules the following ones.
                    m_timer_RefreshIdleWks.Change(0, -1);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Fills the FTP server, picture type, workstation type and backup folder from
        /// config_wks_attribute rows for this id. It returns false if there are no rows or any of
        /// the four is missing, but still stores the ones it found.
        /// </summary>
        private bool GetWksAttributes()
        {
            bool result = true;
            string sqlTemplate = "\r\nSELECT wks_id,parm_name,parm_value_string,parm_value_date,parm_value_int \r\nFROM config_wks_attribute\r\nwhere wks_id='{0}'\r\n";
            string sql = string.Format(sqlTemplate, QuoteSql(HelpClass.ApplicationConfig._wks_id));

            IEnumerable<HelpClass.Wks_Attribute> rows = HelpClass.DBOperation.ExecuteReader<HelpClass.Wks_Attribute>(HelpClass.ApplicationConfig._sMesLevel2Iface, sql, r =>
            {
                try
                {
                    HelpClass.Wks_Attribute attribute = new HelpClass.Wks_Attribute();
                    attribute.wks_id = r.GetString(r.GetOrdinal("wks_id"));
                    attribute.parm_name = r.GetString(r.GetOrdinal("parm_name"));
                    attribute.parm_value_string = r.IsDBNull(r.GetOrdinal("parm_value_string")) ? "" : r.GetString(r.GetOrdinal("parm_value_string"));
                    attribute.parm_value_date = r.IsDBNull(r.GetOrdinal("parm_value_date")) ? "" : r.GetDateTime(r.GetOrdinal("parm_value_date")).ToString(HelpClass.ApplicationConfig.sDataFormat);
                    attribute.parm_value_int = r.IsDBNull(r.GetOrdinal("parm_value_int")) ? 0 : r.GetInt32(r.GetOrdinal("parm_value_int"));
                    return attribute;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            });

            List<HelpClass.Wks_Attribute> attributes = rows == null ? null : rows.ToList();
            if (attributes != null && attributes.Count > 0)
            {
                // Find returns the first match, so a duplicate parameter name uses the first row
                // read.
                HelpClass.Wks_Attribute found = attributes.Find(item => item.parm_name == HelpClass.ApplicationConfig._ATTRIBUTE_FTP_SERVER);
                if (found != null)
                {
                    HelpClass.ApplicationConfig._ftp_server = found.parm_value_string;
                }
                else
                {
                    result = false;
                }

                found = attributes.Find(item => item.parm_name == HelpClass.ApplicationConfig._ATTRIBUTE_PICTURE_TYPE);
                if (found != null)
                {
                    HelpClass.ApplicationConfig._pic_type = found.parm_value_string;
                }
                else
                {
                    result = false;
                }

                found = attributes.Find(item => item.parm_name == HelpClass.ApplicationConfig._ATTRIBUTE_WKS_TYPE);
                if (found != null)
                {
                    HelpClass.ApplicationConfig._wks_type = found.parm_value_string;
                }
                else
                {
                    result = false;
                }

                found = attributes.Find(item => item.parm_name == HelpClass.ApplicationConfig._ATTRIBUTE_BACKUP_DIR);
                if (found != null)
                {
                    HelpClass.ApplicationConfig._backup_dir = found.parm_value_string;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The inner join means a workstation without a config_workstation_idle row gives no
        /// result, and FirstOrDefault then leaves mo_wks null. idle_flag is read as a byte.
        /// </summary>
        private void Get_Idle_Workstation()
        {
            string sql = "\r\nSELECT a.wks_id,a.process_code,b.idle_flag,b.last_user,b.username,b.ip\r\n FROM mes_main.dbo.config_workstation a \r\n inner join mes_main.dbo.config_workstation_idle b\r\n\ton a.wks_id=b.wks_id\r\n where a.wks_id='{0}'\r\n";
            sql = string.Format(sql, QuoteSql(HelpClass.ApplicationConfig._wks_id));
            mo_wks = HelpClass.DBOperation.ExecuteReader<HelpClass.Idle_Workstation>(HelpClass.ApplicationConfig._sMesLevel2Iface, sql, r =>
            {
                try
                {
                    HelpClass.Idle_Workstation wks = new HelpClass.Idle_Workstation();
                    wks.wks_id = r.GetString(r.GetOrdinal("wks_id"));
                    wks.wks_type = r.GetString(r.GetOrdinal("process_code"));
                    wks.IdleFlag = r.GetByte(r.GetOrdinal("idle_flag"));
                    wks.LastUser = r.GetString(r.GetOrdinal("last_user"));
                    wks.LastUserName = r.IsDBNull(r.GetOrdinal("username")) ? "" : r.GetString(r.GetOrdinal("username"));
                    wks.IP = r.IsDBNull(r.GetOrdinal("ip")) ? "" : r.GetString(r.GetOrdinal("ip"));
                    return wks;
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }).FirstOrDefault();
        }

        /// <summary>
        /// The form has no border, so pressing anywhere on it releases the mouse capture and sends
        /// the title-bar move command, and Windows drags the window.
        /// </summary>
        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            HelpClass.WinApi.ReleaseCapture();
            HelpClass.WinApi.SendMessage(this.Handle, WM_SYSCOMMAND, SC_MOVE_HTCAPTION, 0);
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Drops TopMost so the modal dialog is not covered by this top-most window, and restores
        /// it in finally even if the dialog throws. The dialog is disposed explicitly because a
        /// form shown with ShowDialog is not disposed when it closes.
        /// </summary>
        private void ELbadness_Click(object sender, EventArgs e)
        {
            try
            {
                TopMost = false;
                badness dialog = new badness();
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ShowDialog();
                dialog.Dispose();
            }
            finally
            {
                TopMost = true;
            }
        }

        /// <summary>
        /// Runs on both check and uncheck. The timer keeps running after unchecking, and
        /// timer3_Tick tests Checked itself.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            timer3.Interval = 500;
            timer3.Tick += new EventHandler(timer3_Tick);
            timer3.Start();
        }

        /// <summary>
        /// Shows the Occlude dialog modally while keeping this window top-most.
        /// </summary>
        private void btn_Occlude_Click(object sender, EventArgs e)
        {
            TopMost = true;
            Occlude dialog = new Occlude();
            dialog.ShowDialog();
        }
    }
}
