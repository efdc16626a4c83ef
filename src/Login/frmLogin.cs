using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace Login
{
    /// <summary>
    /// Sign-in dialog shown before the main window: the user name and plain-text password are
    /// checked against mes_auth, and the signed-in user is written into el_hist.operator.
    /// </summary>
    public partial class frmLogin : Form
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The signed-in user; empty until a sign-in succeeds.
        /// </summary>
        public static string send_user = "";

        public frmLogin()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string userName = txtUserName.Text.Trim();
            if (userName == "")
            {
                MessageBox.Show("请输入用户名");
                return;
            }

            HelpClass.login_info user;
            try
            {
                user = GetLoginInfo(userName);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                MessageBox.Show("数据库连接失败：" + ex.Message);
                return;
            }

            // The password is stored as plain text and compared exactly.
            if (user == null || user.password != txtPassword.Text)
            {
                MessageBox.Show("用户名或密码错误");
                return;
            }

            send_user = user.username;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Reads the user's row from mes_auth, or null when there is none.
        /// </summary>
        private static HelpClass.login_info GetLoginInfo(string userName)
        {
            HelpClass.ApplicationConfig._sMesAuth = HelpClass.ApplicationConfig._sMesAuth.Replace("MSSQLADDRESS", ConfigurationManager.AppSettings["ServerIP"]);
            string sql = "SELECT username,password,nickname,station_code FROM dbo.users WHERE username=@username";
            using (SqlConnection connection = new SqlConnection(HelpClass.ApplicationConfig._sMesAuth))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.Add("@username", SqlDbType.NVarChar, 50).Value = userName;
                connection.Open();
                using (SqlDataReader r = command.ExecuteReader())
                {
                    if (!r.Read())
                    {
                        return null;
                    }
                    HelpClass.login_info user = new HelpClass.login_info();
                    user.username = r.GetString(r.GetOrdinal("username"));
                    user.password = r.IsDBNull(r.GetOrdinal("password")) ? "" : r.GetString(r.GetOrdinal("password"));
                    user.nickname = r.IsDBNull(r.GetOrdinal("nickname")) ? "" : r.GetString(r.GetOrdinal("nickname"));
                    user.station_code = r.IsDBNull(r.GetOrdinal("station_code")) ? "" : r.GetString(r.GetOrdinal("station_code"));
                    return user;
                }
            }
        }
    }
}
