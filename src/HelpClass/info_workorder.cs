/*
 * Plain record that wraps a single work order string.
 */
namespace HelpClass
{
    public class info_workorder
    {
        public string workorder { get; set; }
    }
}
