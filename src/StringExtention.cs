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
    }
}
