/*
 * Lists supported database kinds and the outcome codes an EL picture transfer can report.
 */
namespace HelpClass
{
	public enum DataBaseType
	{
		MySQL, Oracle, SQLServer
	}

	public enum EL_TRANSFER_RESAULT
	{
		SUCCESS, FTP_PERMISSION_DENIED_ERROR, PICTURE_HOLD_ERROR,
		EL_GRADE_NOT_DEFINED, TRANSFER_HIST_PIC_END, FTP_TRANSFER_FAIL,
		PICTURE_SIZE_ERROR, PICTURE_PACKED_ERROR
	}
}
