/*
 * Plain record of five strings and one integer flag, with no behaviour.
 */
namespace HelpClass
{
    public class Idle_Workstation
    {
        public string wks_id { get; set; }
        public string wks_type { get; set; }
        public int IdleFlag { get; set; }
        public string LastUser { get; set; }
        public string LastUserName { get; set; }
        public string IP { get; set; }
    }
}
