/*
 * Abstracts a file-system tree: a folder resolves relative paths to subfolders and named files,
 * with CreateOption deciding whether a missing one may be created, and lists files by pattern,
 * optionally through subfolders. Files open asynchronously as streams and report their path and
 * last UTC write time; IFileFactory gets a file by full path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Seldavex.Mobile.Core
{
    public interface IFolder
    {
        string FolderPath { get; }

        bool FolderExists(string relativeFolderPath);

        IFolder GetFolder(string relativeFolderPath, CreateOption createOption);

        void DeleteFolder();

        void DeleteContents();

        bool FileExists(string filename);
        /// <summary>
        /// Defaults to Never, so a file is not created unless the caller asks.
        /// </summary>
        IFile GetFile(string filename, CreateOption createOption = CreateOption.Never);

        IEnumerable<IFile> GetFiles(bool recursivelySearchSubFolders, string searchPattern);
    }

    public interface IFile
    {
        string Filename { get; }

        string FilePath { get; }

        System.Threading.Tasks.Task<Stream> OpenStream(OpenOption openOption, System.Threading.CancellationToken cancellationToken = default);

        void DeleteFile();

        DateTime GetLastWriteTimeUtc();
    }

    public enum OpenOption
    {
        ReadOnly,
        ReadWrite
    }

    public enum CreateOption
    {
        Never,
        IfNeeded
    }

    public interface IFileFactory
    {
        IFile GetFile(string filePath, CreateOption createOption);
    }
}
