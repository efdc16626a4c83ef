using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using HelpClass;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UploadEL.Tests
{
    /// <summary>
    /// Runs the station's own code against the stand-ins that test.sh starts (SQL Server stand-in
    /// with the schema and sample data, FTP server, Xvfb), and puts back what a test changed.
    /// </summary>
    public abstract class StationTest : IDisposable
    {
        protected const string Root = "/tmp/uploadel";
        protected const string ElPath = Root + "/EL";
        protected const string MesMain = "server=127.0.0.1;User id=mes;Password=x;database=mes_main;";
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly string ShippedIni;
        readonly string level2Iface = ApplicationConfig._sMesLevel2Iface;
        protected readonly List<Form> Forms = new List<Form>();

        static StationTest()
        {
            // xunit's app domain gives its base folder without the trailing separator that the program's has.
            ApplicationConfig._iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");
            ShippedIni = File.ReadAllText(ApplicationConfig._iniPath);
        }

        protected StationTest()
        {
            LoadConfig();
            File.WriteAllText(ApplicationConfig._iniPath, ShippedIni);
            Exec(@"DELETE FROM mes_level2_iface.dbo.el_hist;
DELETE FROM mes_main.dbo.defects;
UPDATE mes_main.dbo.config_workstation_idle SET idle_flag=1, ip='' WHERE wks_id='ELT01';
DELETE FROM mes_level2_iface.dbo.config_wks_attribute WHERE wks_id='ELT01';
INSERT INTO mes_level2_iface.dbo.config_wks_attribute (wks_id, parm_name, parm_value_string) VALUES
('ELT01','FTP_SERVER','127.0.0.1'), ('ELT01','PIC_TYPE','jpg'), ('ELT01','WKS_TYPE','EL'), ('ELT01','BACKUP_DIR','" + Root + "/backup');");
            foreach (string dir in new[] { ElPath, Root + "/backup", Root + "/ftp" })
            {
                foreach (string sub in Directory.GetDirectories(dir)) Directory.Delete(sub, true);
            }
            Directory.CreateDirectory(ElPath + "/A");
            Directory.CreateDirectory(ElPath + "/B");
            Login.frmLogin.send_user = "op01";
            EL_Transfer._el_trans_resault = EL_TRANSFER_RESAULT.SUCCESS;
            EL_Transfer._last_trans_file = "";
            EL_Transfer._last_el_grade = "";
        }

        public void Dispose()
        {
            foreach (Form form in Forms)
            {
                // The claim timer re-arms itself at the end of each run: a run under way re-arms a
                // timer that does nothing, and the form's own is stopped.
                FieldInfo claim = form.GetType().GetField("m_timer_RefreshIdleWks", Any);
                if (claim != null)
                {
                    var timer = (System.Threading.Timer)claim.GetValue(form);
                    claim.SetValue(form, new System.Threading.Timer(state => { }));
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                form.Dispose();
            }
            foreach (FileSystemWatcher watcher in EL_Watcher._FileWatcherList) watcher.Dispose();
            EL_Watcher._FileWatcherList.Clear();
            typeof(EL_Watcher).GetField("NEW_PICTURE_CREATED", Any).SetValue(null, (EventHandler)((s, e) => { }));
            typeof(EL_Transfer).GetField("EL_TRANSFER_OVER", Any).SetValue(null, (EventHandler)((s, e) => { }));
            ApplicationConfig._sMesLevel2Iface = level2Iface;
            File.WriteAllText(ApplicationConfig._iniPath, ShippedIni);
            // Takes the quit message that a failed start or the exit button posted, as the ended program would.
            Application.DoEvents();
        }

        /// <summary>Program.LoadConfig: reads UploadEL.json beside UploadEL.exe.</summary>
        protected static void LoadConfig()
        {
            typeof(Upload_Generic).Assembly.GetType("Program").GetMethod("LoadConfig").Invoke(null, null);
        }

        /// <summary>Starts the main window as Program.Main does after the sign-in.</summary>
        protected Upload_Generic Start()
        {
            var form = new Upload_Generic();
            Forms.Add(form);
            form.Show();
            return form;
        }

        /// <summary>Starts the main window and waits for the history upload to end.</summary>
        protected Upload_Generic StartAndWait()
        {
            Upload_Generic form = Start();
            WaitFor(() => Control<RichTextBox>(form, "rtxSerialNbr").Text != "正在上传历史图片");
            return form;
        }

        protected static void SetIni(string key, string value)
        {
            File.WriteAllText(ApplicationConfig._iniPath, Regex.Replace(ShippedIni, "^" + key + "=.*$", key + "=" + value, RegexOptions.Multiline));
        }

        protected static void Picture(string relativePath)
        {
            string path = Path.Combine(ElPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        }

        protected static object Field(object target, string name)
        {
            return target.GetType().GetField(name, Any).GetValue(target);
        }

        protected static T Control<T>(Form form, string name)
        {
            return (T)Field(form, name);
        }

        protected static T OpenForm<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        /// <summary>Pumps the test thread's messages until the condition holds.</summary>
        protected static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException("condition not met in " + seconds + " s");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        protected static void Exec(string sql)
        {
            using (var connection = new SqlConnection(MesMain))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        protected static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new SqlConnection(MesMain))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (SqlDataReader r = command.ExecuteReader())
                {
                    while (r.Read())
                    {
                        rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => r.IsDBNull(i) ? "NULL"
                            : r.GetValue(i) is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(r.GetValue(i)))));
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Acts for the operator while the station runs a modal loop on the test's thread: every
        /// 50 ms it reads and closes each open message box, then takes the next step once it can; a
        /// step that throws or does not come in 30 s ends the program.
        /// </summary>
        protected sealed class Operator : IDisposable
        {
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            readonly Queue<Func<bool>> steps;
            readonly DateTime deadline = DateTime.Now.AddSeconds(30);
            public readonly List<string> Messages = new List<string>();

            public Operator(params Func<bool>[] steps)
            {
                this.steps = new Queue<Func<bool>>(steps);
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        Messages.Add((string)Field(box, "msgbox_text"));
                        box.Close();
                    }
                    try
                    {
                        if (this.steps.Count > 0 && this.steps.Peek()()) this.steps.Dequeue();
                        if (this.steps.Count > 0 && DateTime.Now > deadline) throw new TimeoutException("the operator's step did not come in 30 s");
                    }
                    catch (Exception ex)
                    {
                        // Ends the modal loops, so that the test goes on to fail on what it finds.
                        Messages.Add(ex.ToString());
                        this.steps.Clear();
                        Application.Exit();
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }
    }
}
