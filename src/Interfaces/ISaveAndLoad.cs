using System.Threading.Tasks;

namespace SOLNONEX.Firearm.Interfaces
{
    /// <summary>
    /// Text files kept on the device. IsAcync tells the callers which pair of methods to use.
    /// </summary>
    public interface ISaveAndLoad
    {
        bool IsAcync();

        void SaveText(string filename, string text);

        string LoadText(string filename);

        Task SaveTextAsync(string filename, string text);

        Task<string> LoadTextAsync(string filename);
    }
}
