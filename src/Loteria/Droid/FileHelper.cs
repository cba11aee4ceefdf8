using System;
using System.IO;
using Loteria.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(Loteria.Droid.FileHelper))]
namespace Loteria.Droid
{
    /// <summary>
    /// Files live in the app's personal folder (on Linux ~/Documents, created if missing).
    /// </summary>
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), filename);
        }
    }
}
