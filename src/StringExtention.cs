using System.Linq;

namespace SelbeRel._0_
{
    static class StringExtention
    {
        /// <summary>
        /// Turns a subject into a file name: drops the characters a Windows file name can't hold
        /// </summary>
        public static string clean(string text)
        {
            return new string(text.Where(c => c >= ' ' && "\\/:*?\"<>|".IndexOf(c) < 0).ToArray());
        }

        /// <summary>
        /// Turns a value into one CSV field: quoted, its quotes doubled, when it holds a comma, a quote or a line break
        /// </summary>
        public static string csvField(string text)
        {
            text = text ?? "";
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
