/*
 * Stores text files under the device's local application data folder using synchronous file calls.
 * IsAcync returns false, and the Async methods just run the synchronous ones and wrap their result
 * in an already completed task.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SOLNONEX.Firearm.Interfaces;

namespace SOLNONEX.Firearm.Services.Storage
{
    /// <summary>
    /// Files in the app's local data folder. A file that does not exist loads as an empty string.
    /// </summary>
    public class SaveAndLoad : ISaveAndLoad
    {
        public bool IsAcync()
        {
            return false;
        }

        public void SaveText(string filename, string text)
        {
            var path = GetPath(filename);
            // Creating the directory first lets a filename that contains subfolders be saved;
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public string LoadText(string filename)
        {
            var path = GetPath(filename);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public Task SaveTextAsync(string filename, string text)
        {
            SaveText(filename, text);
            return Task.CompletedTask;
        }

        public Task<string> LoadTextAsync(string filename)
        {
            return Task.FromResult(LoadText(filename));
        }

        private static string GetPath(string filename)
        {
            // SpecialFolderOption.Create makes the data folder if it is missing, so the path can
            // be used on the first run.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), filename);
        }
    }
}
