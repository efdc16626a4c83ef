/*
 * Drives the defect hold dialog (badness) through Operator steps and checks the rows it leaves in
 * mes_main.dbo.defects. Hold builds one such step: it waits for the dialog, can type a serial into
 * it, and clicks its hold button. The first test sets the main form's checkBox1 and feeds NG
 * pictures, so the dialogs open by themselves. The second test opens the dialog with the main
 * form's ELbadness button and counts the defects copied for the lot.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UploadEL.Tests
{
    public class HoldTests : StationTest
    {
        const string Defects = "SELECT serial_nbr, wks_id, create_date, defect_type_id, defect_position FROM mes_main.dbo.defects ORDER BY defect_type_id";

        /// <summary>
        /// The step returns false while no dialog is open, so Operator tries it again on its next
        /// 50 ms tick; a null serial leaves the text box as it is.
        /// </summary>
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
        public void Hold_OpensByItselfForEachNgGradeAndCopiesTheTestersDefects()
        {
            Upload_Generic form = StartAndWait();
            Control<CheckBox>(form, "checkBox1").Checked = true;
            // Holds the first dialog so the last step can tell a second, newer dialog apart from
            // it.
            badness first = null;

            // A second NG picture comes while the first one's dialog is open.
            using (new Operator(() => (first = OpenForm<badness>()) != null,
                () => { Picture("B/SN1002_2.jpg"); return true; },
                () => Control<RichTextBox>(form, "rtxSerialNbr").Text == "SN1002_2" && Hold(null)(),
                () => OpenForm<badness>() != first && Hold(null)()))
            {
                // This first NG picture opens the first dialog. The second picture is dropped
                // while that dialog is still open, and each dialog is then held in turn.
                Picture("B/SN1002.jpg");
                // Four rows means both holds ran, with two defects copied by each.
                WaitFor(() => Rows(Defects).Count == 4 && OpenForm<badness>() == null);
            }

            // The two defects (101 at A3 and 102 at B5) appear once per hold, sorted by
            // defect_type_id.
            Assert.Equal(new[] { "SN1002|ELT01|2026-12-01 08:30:00|101|A3", "SN1002|ELT01|2026-12-01 08:30:00|101|A3",
                "SN1002|ELT01|2026-12-01 08:30:05|102|B5", "SN1002|ELT01|2026-12-01 08:30:05|102|B5" }, Rows(Defects));
        }

        [Theory]
        [InlineData("SN1003", 0)] // a defect name that is not configured adds nothing
        [InlineData("SN1004", 31)]
        public void Hold_TheButtonCopiesTheLotsDefectsWhenAllAreConfigured(string serial, int added)
        {
            // Gives SN1004 31 configured defect rows, which are the 31 rows its case expects.
            Exec("DELETE FROM el_local.dbo.el_defect WHERE LOT_ID='SN1004'; INSERT INTO el_local.dbo.el_defect (LOT_ID, JTH, TIME, BLX, BLWZ) VALUES "
                + string.Join(",", Enumerable.Range(1, 31).Select(i => "('SN1004', 'EL01', '2026-12-01 10:00:00', N'隐裂', 'A" + i + "')")));
            Upload_Generic form = StartAndWait();

            using (new Operator(Hold(serial)))
            {
                Control<Button>(form, "ELbadness").PerformClick();
            }

            // The dialog must be closed after the hold, whatever was added.
            Assert.Null(OpenForm<badness>());
            Assert.Equal(added, Rows(Defects).Count);
        }
    }
}
