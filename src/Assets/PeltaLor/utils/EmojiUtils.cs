/*
 * Rebuilds a space-separated string: each token containing "U+" is replaced by the character for
 * its hex code point, and other tokens are copied as they are.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Assets.PeltaLor.utils
{
    public class EmojiUtils
    {
        public static string Convert2Utf16(string src)
        {
            string[] emojis = src.Split(' ');
            StringBuilder sb = new StringBuilder();

            foreach (string emoji in emojis)
            {
                if (emoji.Contains("U+"))
                {
                    try
                    {
                        // Takes up to five hex digits after '+', e.g. "U+1F600" gives 0x1F600 and
                        // "U+263A" gives 0x263A.
                        string emojiCode = new string(emoji.Split('+')[1].Take(5).ToArray());
                        // Parsing throws on non-hex or empty text, and ConvertFromUtf32 throws for
                        // values past the Unicode range or in the surrogate range; the catch then
                        // omits that token.
                        int utf32 = int.Parse(emojiCode, NumberStyles.HexNumber);
                        string emojiData = Char.ConvertFromUtf32(utf32);
                        sb.Append(emojiData);
                    }
                    catch (Exception)
                    {
                        //Ignore values that cant be formatted correctly
                    }
                }
                else
                {
                    sb.Append(emoji);
                }
                // Every token, including skipped ones, gets a trailing space, so the result ends
                // with one extra space.
                sb.Append(" ");
            }
            return sb.ToString();
        }
    }
}
