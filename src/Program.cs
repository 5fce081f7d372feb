#region Using Statements
using System;
using System.IO;
#endregion

namespace AskMyAvatar
{
    public static class Program
    {
        /// <summary>
        /// The data files are opened relative to the title's folder, as on the console.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (AskMyAvatarGame game = new AskMyAvatarGame())
            {
                game.Run();
            }
        }
    }
}
