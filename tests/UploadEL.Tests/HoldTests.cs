using System.Windows.Forms;
using Xunit;

namespace UploadEL.Tests
{
    public class HoldTests : StationTest
    {
        const string Defects = "SELECT serial_nbr, wks_id, create_date, defect_type_id, defect_position FROM mes_main.dbo.defects ORDER BY defect_type_id";

        static System.Func<bool> Hold(string serial)
        {
            return () =>
            {
                badness dialog = OpenForm<badness>();
                if (dialog == null) return false;
                if (serial != null) Control<TextBox>(dialog, "txtSerialNbr").Text = serial;
                Control<Button>(dialog, "btnHold").PerformClick();
                return true;
            };
        }

        [Fact]
        public void Hold_OpensByItselfForAnNgGradeAndCopiesTheTestersDefects()
        {
            Upload_Generic form = StartAndWait();
            Control<CheckBox>(form, "checkBox1").Checked = true;

            using (new Operator(Hold(null)))
            {
                Picture("B/SN1002.jpg");
                WaitFor(() => Rows(Defects).Count > 0 && OpenForm<badness>() == null);
            }

            Assert.Equal(new[] { "SN1002|ELT01|2026-12-01 08:30:00|101|A3", "SN1002|ELT01|2026-12-01 08:30:05|102|B5" }, Rows(Defects));
        }

        [Fact]
        public void Hold_ADefectNameThatIsNotConfiguredAddsNothing()
        {
            Upload_Generic form = StartAndWait();

            using (new Operator(Hold("SN1003")))
            {
                Control<Button>(form, "ELbadness").PerformClick();
            }

            Assert.Null(OpenForm<badness>());
            Assert.Empty(Rows(Defects));
        }
    }
}
