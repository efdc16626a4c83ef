using System.Windows.Forms;

namespace UploadEL
{
    /// <summary>
    /// Dialog opened by Upload_Generic.btn_Occlude_Click. No control raises that handler and
    /// nothing says what the dialog shows, so it is a plain empty form.
    /// </summary>
    public class Occlude : Form
    {
    }
}
