/*
 * Record holding an id, a parameter name and its value as string, date text or integer.
 */
namespace HelpClass
{
    public class Wks_Attribute
    {
        public string wks_id { get; set; }
        public string parm_name { get; set; }
        public string parm_value_string { get; set; }
        public string parm_value_date { get; set; }
        public int parm_value_int { get; set; }
    }
}
