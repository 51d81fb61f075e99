/*
 * Wraps an existing directory as an IFolder. Relative names are resolved against its path with
 * Path.Combine, and file lookups are handed to the injected IFileFactory. Child folders from
 * GetFolder share that same factory, so a whole tree uses one file implementation. The constructor
 * rejects a path that does not exist yet, which is why GetFolder creates the directory before
 * building the child. Deletion removes or empties the tree recursively, with a guard on the
 * Documents root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Seldavex.Mobile.Core
{
    /// <summary>
    /// Represents a folder on a platform file system.
    /// </summary>
    public class PlatformFolder : IFolder
    {
        readonly string folderPath;
        readonly IFileFactory fileFactory;

        #region Static Methods

        /// <summary>
        /// Gets the root folder path.
        /// </summary>
        public static string GetRootFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Gets the file path for a named resource.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="resourceType">Resource type.</param>
        public static string GetPathForResource(string resourceName, string resourceType)
        {
            return string.Empty;
        }

        #endregion

        #region Constructors

        public PlatformFolder(string folderPath, IFileFactory fileFactory)
        {
            if (folderPath == null)
                throw new ArgumentNullException(nameof(folderPath));
            if (folderPath == string.Empty)
                throw new ArgumentException("Folder Path can not be empty.", nameof(folderPath));
            // A folder object is never built for a missing directory.
            if (!Directory.Exists(folderPath))
                throw new ArgumentException("Folder does not exist: " + folderPath, nameof(folderPath));
            if (fileFactory == null)
                throw new ArgumentNullException(nameof(fileFactory));

            this.folderPath = folderPath;
            this.fileFactory = fileFactory;
        }

        #endregion

        #region IFolder Implementation

        public string FolderPath
        {
            get { return folderPath; }
        }

        public bool FolderExists(string relativeFolderPath)
        {
            if (relativeFolderPath == null)
                throw new ArgumentNullException(nameof(relativeFolderPath));
            if (relativeFolderPath == string.Empty)
                throw new ArgumentException("Folder Path can not be empty.", nameof(relativeFolderPath));

            // If relativeFolderPath is rooted, Path.Combine returns it unchanged and the check
            // runs on that absolute path.
            return Directory.Exists(Path.Combine(folderPath, relativeFolderPath));
        }

        public IFolder GetFolder(string relativeFolderPath, CreateOption createOption)
        {
            if (relativeFolderPath == null)
                throw new ArgumentNullException(nameof(relativeFolderPath));
            if (relativeFolderPath == string.Empty)
                throw new ArgumentException("Folder Path can not be empty.", nameof(relativeFolderPath));

            var folderFullPath = Path.Combine(folderPath, relativeFolderPath);

            if (!Directory.Exists(folderFullPath))
            {
                // A missing folder with CreateOption.Never yields null, not an exception.
                if (createOption == CreateOption.Never)
                    return null;

                // CreateDirectory also creates missing intermediate folders, so "a/b" works even
                // when "a" does not exist yet.
                Directory.CreateDirectory(folderFullPath);
            }

            return new PlatformFolder(folderFullPath, fileFactory);
        }

        public void DeleteFolder()
        {
            // The comparison is exact and ordinal, so a trailing separator or another spelling of
            // the Documents path does not match.
            if (folderPath == GetRootFolderPath())
                throw new InvalidOperationException("Can't delete root folder!");

            try
            {
                Directory.Delete(folderPath, true);
            }
            catch (DirectoryNotFoundException)
            {
                // The caught exception is replaced by a new one of the same type, so callers get
                // the type without the original message.
                throw new DirectoryNotFoundException();
            }
            catch (FileNotFoundException)
            {
                throw new FileNotFoundException();
            }
        }

        public void DeleteContents()
        {
            try
            {
                // Top-level files go first, then each subfolder with its contents. The folder
                // itself remains.
                var folder = new DirectoryInfo(FolderPath);

                foreach (var file in folder.GetFiles())
                {
                    file.Delete();
                }

                foreach (var directory in folder.GetDirectories())
                {
                    directory.Delete(true);
                }
            }
            catch (DirectoryNotFoundException)
            {
                throw new DirectoryNotFoundException();
            }
            catch (FileNotFoundException)
            {
                throw new FileNotFoundException();
            }
        }

        public bool FileExists(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (filename == string.Empty)
                throw new ArgumentException("File name can not be empty.", nameof(filename));

            return File.Exists(Path.Combine(folderPath, filename));
        }

        public IFile GetFile(string filename, CreateOption createOption)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (filename == string.Empty)
                throw new ArgumentException("File name can not be empty.", nameof(filename));

            var fullFilePath = Path.Combine(folderPath, filename);

            // The injected factory decides whether a missing file is created or null is returned.
            return fileFactory.GetFile(fullFilePath, createOption);
        }

        public IEnumerable<IFile> GetFiles(bool recursivelySearchSubFolders, string searchPattern)
        {
            // searchPattern takes EnumerateFiles wildcards such as "*.json". AllDirectories also
            // searches every subfolder.
            var filePaths = Directory.EnumerateFiles(FolderPath, searchPattern, recursivelySearchSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);

            // The sequence is lazy: files are listed and wrapped only as the caller iterates.
            // EnumerateFiles yields paths that start with FolderPath, and when those are rooted,
            // Path.Combine in GetFile keeps them as they are.
            return filePaths.Select(filePath => GetFile(filePath, CreateOption.Never));
        }

        #endregion
    }
}
