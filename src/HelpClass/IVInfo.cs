/*
 * Plain record of two decimals, one string id and one integer.
 */
namespace HelpClass
{
    public class IVInfo
    {

        public decimal pmax { get; set; }
        public decimal ipm { get; set; }
        public string wksId { get; set; }
        public int yield { get; set; }
    }
}
