/*
 * Pairs a file name with its path; the one-argument constructor takes the name from the path, so
 * "dir/a.txt" yields Filename "a.txt".
 */
using System.IO;

namespace LannoTix.Core.Models.Local
{
    public class LocalFileData
    {
        public LocalFileData(string path)
        {
            this.Filename = System.IO.Path.GetFileName(path);
            this.Path = path;
        }

        public LocalFileData(string filename, string path)
        {
            this.Filename = filename;
            this.Path = path;
        }
        public string Filename { get; set; }
        public string Path { get; set; }
    }
}
