/*
 * Checks how the station handles EL pictures, both at start (the history upload) and as they
 * arrive. Each test places JPEG files under the EL folder, waits for the main window, and compares
 * the FTP folder, the el_hist rows, the backup folder and the shown labels. el_hist rows with
 * el_path 'x' are inserted beforehand and are filtered out of the results.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HelpClass;
using Xunit;

namespace UploadEL.Tests
{
    public class UploadTests : StationTest
    {
        /// <summary>
        /// The dated backup folder is computed once, from the clock when the class is first used.
        /// </summary>
        static readonly string Backup = Root + "/backup/" + DateTime.Now.Year + "/" + DateTime.Now.ToString("yyyy-MM-dd");

        [Fact]
        public void History_UploadsMappedPicturesAtStartAndSortsTheRest()
        {
            // Serials that already have a row get "-2" before the extension when uploaded, as the
            // expected paths show: SN2003_1 becomes SN2003_1-2.jpg.
            Exec("INSERT INTO mes_level2_iface.dbo.el_hist (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path, operator) VALUES ('SN2003', 'ELT01', getdate(), 'A', 'EL', 'x', 'op01'), ('SN2004', 'ELT01', getdate(), 'A', 'EL', 'x', 'op01')");
            Picture("A/SN2001.jpg");
            Picture("A/SN2003_1.jpg");
            Picture("2026.12/A/SN2004.jpg");
            Picture("A/SN9001.jpg");
            Picture("X/SN2002.jpg");
            Picture("B/SN123456789012345678901234567890XYZ.jpg");

            StartAndWait();

            // Only grade folders A and B go up, and a dated parent folder (2026.12) is kept in the
            // path. SN9001 and the X folder do not go up.
            Assert.Equal(new[] { "/EL/ELT01/2026.12/A/SN2004-2.jpg", "/EL/ELT01/A/SN2001.jpg", "/EL/ELT01/A/SN2003_1-2.jpg", "/EL/ELT01/B/SN123456789012345678901234567890XYZ.jpg" },
                Directory.GetFiles(Root + "/ftp", "*", SearchOption.AllDirectories).Select(f => f.Substring((Root + "/ftp").Length)).OrderBy(f => f));
            // The recorded serial keeps only the first 30 characters:
            // SN123456789012345678901234567890XYZ becomes SN followed by 28 digits.
            Assert.Equal(new[] { "SN1234567890123456789012345678|B|/EL/ELT01/B/SN123456789012345678901234567890XYZ.jpg|op01", "SN2001|A|/EL/ELT01/A/SN2001.jpg|op01", "SN2003|A|/EL/ELT01/A/SN2003_1-2.jpg|op01", "SN2004|A|/EL/ELT01/2026.12/A/SN2004-2.jpg|op01" },
                Rows("SELECT serial_nbr, el_grade, el_path, operator FROM mes_level2_iface.dbo.el_hist WHERE el_path<>'x' ORDER BY serial_nbr"));
            Assert.True(File.Exists(Backup + "/A/SN2001.jpg"));
            Assert.True(File.Exists(Backup + "/A/SN9001.jpg"));
            Assert.True(File.Exists(Backup + "/A/SN2004.jpg"));
            // Pictures in a folder that is not a grade go to a separate backup folder, not the
            // dated one.
            Assert.True(File.Exists(Root + "/backup/无效图片/X/SN2002.jpg"));
            // Every picture leaves the EL folder, whether it was uploaded, backed up or sorted
            // away.
            Assert.Empty(Directory.GetFiles(ElPath, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void Live_MappedPictureIsUploadedRecordedBackedUpAndShown()
        {
            // Without this row the upload would keep the plain name, as SN2001 does above.
            Exec("INSERT INTO mes_level2_iface.dbo.el_hist (serial_nbr, wks_id, wks_visit_date, el_grade, process_code, el_path, operator) VALUES ('SN1001', 'ELT01', getdate(), 'A', 'EL', 'x', 'op01')");
            Upload_Generic form = StartAndWait();

            Picture("A/SN1001_3.jpg");
            WaitFor(() => Control<RichTextBox>(form, "rtxSerialNbr").Text == "SN1001_3");

            Assert.Equal(EL_TRANSFER_RESAULT.SUCCESS, EL_Transfer._el_trans_resault);
            Assert.Equal("A", Control<Label>(form, "lbl_EL_Grade").Text);
            // The PMAX, IPM and station name come from the sample data for SN1001.
            Assert.Equal("412.53", Control<Label>(form, "lbl_EL_PMAX").Text);
            Assert.Equal("9.81", Control<Label>(form, "lbl_EL_IPM").Text);
            Assert.Equal("焊接机01", Control<Label>(form, "wksId").Text);
            Assert.True(File.Exists(Root + "/ftp/EL/ELT01/A/SN1001_3-2.jpg"));
            Assert.Equal(new[] { "SN1001|ELT01|A|EL|/EL/ELT01/A/SN1001_3-2.jpg|op01" },
                Rows("SELECT serial_nbr, wks_id, el_grade, process_code, el_path, operator FROM mes_level2_iface.dbo.el_hist WHERE el_path<>'x'"));
            Assert.True(File.Exists(Backup + "/A/SN1001_3.jpg"));
            Assert.False(File.Exists(ElPath + "/A/SN1001_3.jpg"));
        }

        /// <summary>
        /// Each case names the picture, whether the FTP server is unreachable, the expected result,
        /// the text shown, and the grade recorded. A B picture records NG as its grade here.
        /// </summary>
        [Theory]
        [InlineData("B/SN1002.jpg", false, EL_TRANSFER_RESAULT.SUCCESS, "SN1002", "NG")]
        [InlineData("A/SN9001.jpg", false, EL_TRANSFER_RESAULT.PICTURE_PACKED_ERROR, "组件已包装", "A")]
        [InlineData("X/SN1005.jpg", false, EL_TRANSFER_RESAULT.EL_GRADE_NOT_DEFINED, "EL文件夹未定义", "X")]
        [InlineData("A/SN1001.jpg", true, EL_TRANSFER_RESAULT.FTP_TRANSFER_FAIL, "上传失败，请重试", "A")]
        [InlineData("A/SN1001.jpg/", false, EL_TRANSFER_RESAULT.PICTURE_HOLD_ERROR, "图片被占用", "A")]
        public void Live_PictureThatCannotGoUpShowsWhy(string picture, bool ftpDown, EL_TRANSFER_RESAULT result, string shown, string grade)
        {
            // Points FTP_SERVER at a different loopback address, so the upload fails.
            if (ftpDown) Exec("UPDATE mes_level2_iface.dbo.config_wks_attribute SET parm_value_string='127.0.0.2' WHERE parm_name='FTP_SERVER'");
            Directory.CreateDirectory(ElPath + "/X");
            Upload_Generic form = StartAndWait();

            // A folder named like a picture can't be opened as a file.
            if (picture.EndsWith("/")) Directory.CreateDirectory(Path.Combine(ElPath, picture));
            else Picture(picture);
            WaitFor(() => Control<RichTextBox>(form, "rtxSerialNbr").Text == shown);

            Assert.Equal(result, EL_Transfer._el_trans_resault);
            Assert.Equal(grade, EL_Transfer.EL_gread);
            // Only a successful case may leave a file on the FTP side.
            Assert.Equal(result == EL_TRANSFER_RESAULT.SUCCESS ? 1 : 0, Directory.GetFiles(Root + "/ftp", "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void Live_BzhelStationRecordsEachPicturesGrade()
        {
            // On a BZHEL station, the B picture's grade is recorded as B, not NG, and the process
            // code is BZHEL.
            Exec("UPDATE mes_level2_iface.dbo.config_wks_attribute SET parm_value_string='BZHEL' WHERE parm_name='WKS_TYPE'");
            Upload_Generic form = StartAndWait();

            Picture("B/SN1002.jpg");
            WaitFor(() => Control<RichTextBox>(form, "rtxSerialNbr").Text == "SN1002");

            Assert.Equal("B", Control<Label>(form, "lbl_EL_Grade").Text);
            Assert.Equal(new[] { "SN1002|B|BZHEL" }, Rows("SELECT serial_nbr, el_grade, process_code FROM mes_level2_iface.dbo.el_hist"));
        }
    }
}
