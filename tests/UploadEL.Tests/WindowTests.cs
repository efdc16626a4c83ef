/*
 * Starts the main window, sends a left-button press to its drag handler, then clicks Exit and
 * checks that no main window is still open.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace UploadEL.Tests
{
    public class WindowTests : StationTest
    {
        [Fact]
        public void Window_DragRunsAndExitClosesIt()
        {
            Upload_Generic form = StartAndWait();

            // The handler is private, so it is called by reflection with a left press at 5,5.
            typeof(Upload_Generic).GetMethod("MainForm_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Control<Button>(form, "btnExit").PerformClick();
            WaitFor(() => !form.Visible);

            Assert.Null(OpenForm<Upload_Generic>());
        }
    }
}
