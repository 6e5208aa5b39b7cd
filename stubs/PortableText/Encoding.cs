// Stand-in for the Portable.Text.Encoding package (not served here): it hands on to the code pages
// of System.Text.
namespace Portable.Text
{
    /// <summary>
    /// A text encoding chosen by code page; the work is done by System.Text.
    /// </summary>
    public class Encoding
    {
        readonly System.Text.Encoding encoding;

        static Encoding()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        Encoding(System.Text.Encoding encoding)
        {
            this.encoding = encoding;
        }

        /// <summary>
        /// UTF-16, little endian.
        /// </summary>
        public static Encoding Unicode
        {
            get { return new Encoding(System.Text.Encoding.Unicode); }
        }

        /// <summary>
        /// Throws for a code page that System.Text does not know.
        /// </summary>
        public static Encoding GetEncoding(int codePage)
        {
            return new Encoding(System.Text.Encoding.GetEncoding(codePage));
        }

        public byte[] GetBytes(string text)
        {
            return encoding.GetBytes(text);
        }

        public string GetString(byte[] bytes)
        {
            return encoding.GetString(bytes);
        }
    }
}
