// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
namespace vs2012lib.Fenrevia.Dms.Triedy
{
    /// <summary>
    /// A file's content.
    /// </summary>
    public class DMSFile
    {
        public DMSFile(byte[] content)
        {
            this.Content = content;
        }

        public byte[] Content { get; }
    }
}
