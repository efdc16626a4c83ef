/*
 * Plain record of six strings; the cell quantity is held as text rather than a number.
 */
namespace HelpClass
{
    public class serial_info
    {
        public string wks_id { get; set; }
        public string pallet_nbr { get; set; }
        public string sale_order { get; set; }
        public string product_code { get; set; }
        public string serial_status { get; set; }
        public string cell_qty { get; set; }
    }
}
