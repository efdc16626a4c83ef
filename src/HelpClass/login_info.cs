/*
 * Plain record of four login strings: user, password, nickname and station code.
 */
namespace HelpClass
{
    public class login_info
    {
        public string username { get; set; }
        public string password { get; set; }
        public string nickname { get; set; }
        public string station_code { get; set; }
    }
}
