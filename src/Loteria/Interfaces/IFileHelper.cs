/*
 * Turns a bare file name into a full path in the app's local storage.
 */
namespace Loteria.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
