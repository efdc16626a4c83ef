using System;
using System.Linq;
using System.Windows.Forms;

namespace UploadEL
{
    /// <summary>
    /// EL扣留: holds the module in the box by copying the defects that the EL tester recorded for it
    /// into the MES (Upload_Generic.GetTs). The box starts with the last transferred serial.
    /// </summary>
    public partial class badness : Form
    {
        public badness()
        {
            InitializeComponent();
            txtSerialNbr.Text = HelpClass.EL_Transfer._last_serial_nbr;
        }

        private void btnHold_Click(object sender, EventArgs e)
        {
            Upload_Generic main = Application.OpenForms.OfType<Upload_Generic>().FirstOrDefault();
            if (main != null)
            {
                main.GetTs(txtSerialNbr.Text.Trim());
            }
            Close();
        }
    }
}
