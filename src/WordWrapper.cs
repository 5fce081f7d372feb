#region Using Statements
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AskMyAvatar
{
    /// <summary>
    /// Breaks text into lines no wider than a width in a font. The line breaks already in the
    /// text are kept; a single word wider than the width stands on a line of its own.
    /// </summary>
    public static class WordWrapper
    {
        public static string WordWrap(string text, int width, SpriteFont font)
        {
            StringBuilder wrapped = new StringBuilder();
            string[] lines = text.Split('\n');
            //
            for (int l = 0; l < lines.Length; l++)
            {
                if (l > 0) wrapped.Append('\n');
                //
                string line = "";
                foreach (string word in lines[l].Split(' '))
                {
                    string candidate = (line.Length == 0) ? word : line + " " + word;
                    if (line.Length > 0 && font.MeasureString(candidate).X > width)
                    {
                        wrapped.Append(line).Append('\n');
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                wrapped.Append(line);
            }
            //
            return wrapped.ToString();
        } // end function WordWrap(string text, int width, SpriteFont font)
        // end class WordWrapper
    }
}
