/*
 * Plain record of six string properties, with no logic or validation.
 */
namespace HelpClass
{
    public class BL_DATA
    {
        public string LOT_ID { get; set; }
        public string JTH { get; set; }
        public string TIME { get; set; }
        public string BLX { get; set; }
        public string BLWZ { get; set; }
        public string BLid { get; set; }
    }
}
