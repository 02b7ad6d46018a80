// Stand-in for the three Nintendo SDK types that src/nn/fs/Directory.cs names (nn.Result,
// nn.fs.DirectoryEntry, nn.fs.OpenDirectoryMode), so that the file compiles. Nothing calls the
// native file system here.
namespace nn
{
    public struct Result
    {
        public int innerValue;
    }
}

namespace nn.fs
{
    public struct DirectoryEntry
    {
    }

    public enum OpenDirectoryMode
    {
        Directory = 1,
        File = 2,
        All = 3
    }
}
