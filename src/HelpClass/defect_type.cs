/*
 * Plain record of an integer id, a name and a boolean flag.
 */
namespace HelpClass
{
    public class defect_type
    {
        public int defect_type_id { get; set; }
        public string defect_type_name { get; set; }
        public bool need_ChangeCell_flag { get; set; }
    }
}
