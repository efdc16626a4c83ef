/*
 * Plain record of two strings, one of them a pallet number.
 */
namespace HelpClass
{
    public class final_Grade
    {
        public string finalGrade { get; set; }
        public string pallet_nbr { get; set; }
    }
}
