/*
 * Declares a callback type that takes one string and returns nothing.
 */
namespace UploadEL
{
    public delegate  void ChangeTextHandler(string str);
}
