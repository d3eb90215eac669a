// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
using System.IO;

using vs2012lib.Fenrevia.Dms.Triedy;

namespace vs2012lib.General
{
    public class TFile
    {
        private TFile()
        {
        }

        public static TFile Instance { get; } = new TFile();

        public void Create_File_From_DMSFile1(string path, DMSFile file)
        {
            File.WriteAllBytes(path, file.Content);
        }
    }
}
