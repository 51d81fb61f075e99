/*
 * Stores viz documents per sheet id and version inside Folder: documents are saved from a stream,
 * fetched by version, listed per sheet, deleted singly or all together, and cleaned up.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Seldavex.Mobile.Domain;

namespace Seldavex.Mobile.Core
{
    public interface ISheetVizCache
    {
        IFolder Folder { get; }

        Task SaveVizDocument(string sheetId, long version, Stream document, CancellationToken cancellationToken);

        Task<VizDocument> GetVizDocumentVersion(string sheetId, long version, CancellationToken cancellationToken);

        IEnumerable<VizDocument> GetVizDocuments(string sheetId);

        Task DeleteVizDocumentVersion(string sheetId, long version, CancellationToken cancellationToken);

        Task DeleteVizDocuments(string sheetId, CancellationToken cancellationToken);

        void CleanupCache();
    }
}
