using System;
using System.IO;

namespace Da.Shared
{
    /// <summary>
    /// A node of the dataset dialog's tree: a folder holds its XER files, a file the projects it
    /// holds (the snapshots). The id is the node's key in the dialog's model (active flags, errors).
    /// </summary>
    public interface IOpenedDatasetNode
    {
        int id { get; }
        string name { get; }
        string path { get; }
        IOpenedDatasetNode[] children { get; }
    }

    public sealed record OpenedFolderNode(int id, string path, IOpenedDatasetNode[] children) : IOpenedDatasetNode
    {
        public string name => Path.GetFileName(Path.TrimEndingDirectorySeparator(path));
    }

    public sealed record OpenedFileNode(int id, string path, IOpenedDatasetNode[] children) : IOpenedDatasetNode
    {
        public string name => Path.GetFileName(path);
    }

    /// <summary>One project of the file path: its PROJECT row id (xerId), its code and name, its data date.</summary>
    public sealed record OpenedSnapshotNode(int id, string path, int xerId, string projectCode, string projectName, DateTime dataDate) : IOpenedDatasetNode
    {
        public string name => projectCode;
        public IOpenedDatasetNode[] children => Array.Empty<IOpenedDatasetNode>();
    }
}
