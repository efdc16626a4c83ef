/*
 * Checks that a refused sign-in shows exactly one message box with the expected text, leaves
 * frmLogin.send_user empty and keeps the login form visible. An Operator with no steps only reads
 * and closes the message boxes, so the click can return.
 */
using System.Windows.Forms;
using Xunit;

namespace UploadEL.Tests
{
    public class SignInTests : StationTest
    {
        [Theory]
        [InlineData("op01", "654321", "用户名或密码错误")]
        [InlineData(" ", "123456", "请输入用户名")]
        public void SignIn_RefusesAndStays(string user, string password, string message)
        {
            Login.frmLogin.send_user = "";
            var login = new Login.frmLogin();
            Forms.Add(login);
            login.Show();
            Control<TextBox>(login, "txtUserName").Text = user;
            Control<TextBox>(login, "txtPassword").Text = password;

            var op = new Operator();
            using (op)
            {
                Control<Button>(login, "btnLogin").PerformClick();
            }

            Assert.Equal(new[] { message }, op.Messages);
            Assert.Equal("", Login.frmLogin.send_user);
            Assert.True(login.Visible);
        }
    }
}
