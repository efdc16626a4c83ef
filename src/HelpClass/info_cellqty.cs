/*
 * Two plain records: one holds a quantity as text, the other two strings.
 */
namespace HelpClass
{
    public class info_cellqty
    {
        public string CellQty { get; set; }
    }
    public class info_wks
    {
        public string wks_type { get; set; }
        public string pallet_nbr { get; set; }
    }
}
