/*
 * Starts the station the way the program does and checks each way that start can fail. The first
 * test calls Program.Main by reflection, so its message loop runs on the test thread and Operator
 * steps sign in and then exit. The theory breaks one setting per case and expects that check's
 * message, no watchers, and _bConfig_OK false.
 */
using System.Reflection;
using System.Windows.Forms;
using HelpClass;
using Xunit;

namespace UploadEL.Tests
{
    public class StartTests : StationTest
    {
        static string ThisIp()
        {
            System.Net.IPAddress address = IpFinder.GetIPAddress();
            // An empty string stands for no address, so the row comparisons below still have a
            // string to match.
            return address == null ? "" : address.ToString();
        }

        [Fact]
        public void Main_SignsInStartsAndClaimsTheWorkstation()
        {
            Login.frmLogin.send_user = "";
            Upload_Generic main = null;
            string shownId = null;
            var op = new Operator(
                () =>
                {
                    Login.frmLogin login = OpenForm<Login.frmLogin>();
                    if (login == null) return false;
                    Control<TextBox>(login, "txtUserName").Text = "op01";
                    Control<TextBox>(login, "txtPassword").Text = "123456";
                    Control<Button>(login, "btnLogin").PerformClick();
                    return true;
                },
                () =>
                {
                    // The window is found once and added to Forms, so that Dispose stops its claim
                    // timer.
                    main = main ?? OpenForm<Upload_Generic>();
                    if (main != null && !Forms.Contains(main)) Forms.Add(main);
                    // The step waits until the history upload has ended and the workstation row is
                    // claimed (idle_flag 0) with this machine's IP.
                    if (main == null || Control<RichTextBox>(main, "rtxSerialNbr").Text == "正在上传历史图片" || !Rows("SELECT ip FROM config_workstation_idle WHERE wks_id='ELT01' AND idle_flag=0").Contains(ThisIp())) return false;
                    shownId = Control<Label>(main, "lbl_WKS_ID").Text;
                    Control<Button>(main, "btnExit").PerformClick();
                    return true;
                });
            using (op)
            {
                // Main blocks here until the exit click in the second step ends its message loop.
                typeof(Upload_Generic).Assembly.GetType("Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }

            Assert.Empty(op.Messages);
            Assert.Equal("op01", Login.frmLogin.send_user);
            Assert.Equal("ELT01", shownId);
            // The row reads idle_flag, last_user, username and ip, in that order.
            Assert.Equal(new[] { "0|ELT01|ELT01|" + ThisIp() }, Rows("SELECT idle_flag, last_user, username, ip FROM config_workstation_idle WHERE wks_id='ELT01'"));
        }

        [Fact]
        public void LoadConfig_UnreadableConfigGivesAnEmptyOneInsteadOfFailing()
        {
            string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "UploadEL.json");
            string shipped = System.IO.File.ReadAllText(path);
            // Cuts the JSON off after a key, so the file cannot be parsed.
            System.IO.File.WriteAllText(path, "{ \"ftpUser\": ");
            try
            {
                LoadConfig();
                Assert.Null(ApplicationConfig._FTP_USER);
            }
            finally
            {
                // Puts the shipped file back even when the assert fails, since later tests load
                // the same file.
                System.IO.File.WriteAllText(path, shipped);
            }
        }

        [Theory]
        [InlineData("no WKS_ID", "请设置设备ID")]
        [InlineData("EL path missing", "请设置EL监控路径")]
        [InlineData("database down", "数据库连接失败，请检查服务器地址: ")]
        [InlineData("held from another IP", "当前设备号已被使用，请检查数据库配置")]
        [InlineData("unknown workstation", "未找到设备，请检查数据库配置")]
        [InlineData("attribute missing", "请检查config_wks_attribute的配置")]
        [InlineData("backup folder can't be made", "无法创建EL备份目录，请检查备份路径的设置")]
        public void Start_StopsAtAFailingCheckWithItsMessage(string failure, string message)
        {
            // Each case changes only one input. The default case points BACKUP_DIR at a path the
            // start then fails to create as a folder.
            switch (failure)
            {
                case "no WKS_ID": SetIni("WKS_ID", ""); break;
                case "EL path missing": SetIni("EL_PATH", Root + "/missing"); break;
                // Port 1 with a 3 s timeout makes the database check fail quickly.
                case "database down": ApplicationConfig._sMesLevel2Iface = "server=127.0.0.1,1;User id=mes;Password=x;database=mes_level2_iface;Connect Timeout=3;"; break;
                case "held from another IP": Exec("UPDATE config_workstation_idle SET idle_flag=0, ip='198.51.100.7' WHERE wks_id='ELT01'"); break;
                case "unknown workstation": SetIni("WKS_ID", "ELT99"); break;
                case "attribute missing": Exec("DELETE FROM mes_level2_iface.dbo.config_wks_attribute WHERE parm_name='PIC_TYPE'"); break;
                default: Exec("UPDATE mes_level2_iface.dbo.config_wks_attribute SET parm_value_string='/proc/uploadel-backup' WHERE parm_name='BACKUP_DIR'"); break;
            }

            Upload_Generic form;
            var op = new Operator();
            using (op)
            {
                form = Start();
            }

            Assert.Equal(new[] { message }, op.Messages);
            // A failed start must leave the config flag unset and no file watchers registered.
            Assert.False((bool)Field(form, "_bConfig_OK"));
            Assert.Empty(EL_Watcher._FileWatcherList);
        }
    }
}
