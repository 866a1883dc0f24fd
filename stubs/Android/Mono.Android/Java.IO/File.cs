// Stand-in for the Android host (Mono.Android): java.io.File, over a path of this machine.
using Android.Runtime;

namespace Java.IO
{
    [Register("java/io/File")]
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;

        public File(File parent, string child) => Path = System.IO.Path.Combine(parent.Path, child);

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public override string ToString() => Path;
    }
}
