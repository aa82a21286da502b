// Stand-in for the IWshRuntimeLibrary COM interop assembly (Windows Script Host). There is no COM
// here: CreateShortcut hands back a shortcut whose Save writes its fields to the file as plain lines.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string _pathLink;

            public WshShortcut(string pathLink)
            {
                _pathLink = pathLink;
            }

            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }
            public string Description { get; set; }

            public void Save()
            {
                File.WriteAllLines(_pathLink, new[] { "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory, "Description=" + Description });
            }
        }
    }
}
