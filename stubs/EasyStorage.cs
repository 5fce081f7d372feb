// Stand-in for the EasyStorage save-device library the game saved its files through. A plain
// stand-in: a save device is a folder on this machine, named by the environment variable
// ASKMYAVATAR_SAVE_DIR, or by default a folder under the user's local data folder. Each container
// is a sub-folder of it; files are saved and loaded through streams.
using System;
using System.IO;

namespace EasyStorage
{
    // What to do with the stream of a file being saved or loaded
    public delegate void FileAction(Stream stream);

    public class SaveDevice
    {
        public const string SAVE_DIR_VARIABLE = "ASKMYAVATAR_SAVE_DIR";

        string mRootFolder;
        int mOperationsRunning;

        public SaveDevice()
        {
            mRootFolder = Environment.GetEnvironmentVariable(SAVE_DIR_VARIABLE);
            if (string.IsNullOrEmpty(mRootFolder))
            {
                mRootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AskMyAvatar");
            }
            Directory.CreateDirectory(mRootFolder);
        }

        // Ready while its folder is there
        public bool IsReady
        {
            get { return Directory.Exists(mRootFolder); }
        }

        // True while a save, load or delete is running
        public bool IsBusy
        {
            get { return mOperationsRunning > 0; }
        }

        string GetFilePath(string container_name, string file_name)
        {
            return Path.Combine(mRootFolder, container_name, file_name);
        }

        public bool FileExists(string container_name, string file_name)
        {
            return File.Exists(GetFilePath(container_name, file_name));
        }

        // Writes the file anew through the action
        public void Save(string container_name, string file_name, FileAction save_action)
        {
            mOperationsRunning++;
            try
            {
                Directory.CreateDirectory(Path.Combine(mRootFolder, container_name));
                using (FileStream stream = new FileStream(GetFilePath(container_name, file_name), FileMode.Create, FileAccess.Write))
                {
                    save_action(stream);
                }
            }
            finally
            {
                mOperationsRunning--;
            }
        }

        public void Load(string container_name, string file_name, FileAction load_action)
        {
            mOperationsRunning++;
            try
            {
                using (FileStream stream = new FileStream(GetFilePath(container_name, file_name), FileMode.Open, FileAccess.Read))
                {
                    load_action(stream);
                }
            }
            finally
            {
                mOperationsRunning--;
            }
        }

        public void Delete(string container_name, string file_name)
        {
            File.Delete(GetFilePath(container_name, file_name));
        }
    }
}
