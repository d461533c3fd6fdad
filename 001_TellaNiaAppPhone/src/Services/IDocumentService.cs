using TellaNia.App.Phone.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Services
{
    /// <summary>
    /// Contract for documents, their file content, thumbnails and stamps. File and thumbnail come
    /// back as raw byte arrays, and saves report success as a bool with details available from
    /// GetError.
    /// </summary>
    public interface IDocumentService<T>
    {
        /// <summary>
        /// Gets the Document Async.
        /// </summary>
        /// <param name="id"><see cref="int"/>Id<see cref="id"/> used when gatting the Document record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<T> GetDocumentAsync(int id, bool forceRefresh = false);

        /// <summary>
        /// Gets the Document File Async.
        /// </summary>
        /// <param name="id"><see cref="int"/>Id<see cref="id"/> used when gatting the Document record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<byte[]> GetDocumentFileAsync(int id, bool forceRefresh = false);

        /// <summary>
        /// Gets the Document Thumbnail Async.
        /// </summary>
        /// <param name="id"><see cref="int"/>Id<see cref="id"/> used when gatting the Document record.</param>
        /// <returns><see cref="Task"/>.</returns>
        Task<byte[]> GetDocumentThumbnailAsync(int id, bool forceRefresh = false);

        /// <summary>
        /// Search Document.
        /// </summary>
        /// <returns><see cref="Task"/><see cref="Node"/>.</returns>
        Task<Node> SearchDocumentAsync(string text, string von, string bis, bool datetoggle, bool groupdatetoggle, int offset, int count, bool forceRefresh = false);
        
        /// <summary>
        /// Search Document.
        /// </summary>
        /// <returns><see cref="Task"/><see cref="Node"/>.</returns>
        Task<Node> SearchDocumentAsync(int mappe, bool forceRefresh = false);

        /// <summary>
        /// Saves changes to a <see cref="Dokument"/>.
        /// </summary>
        /// <param name="dokument"><see cref="Dokument"/>.</param>
        /// <param name="archiv"><see cref="Archiv"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PutDocumentAsync(Dokument dokument, Archiv archiv);

        /// <summary>
        /// Gets the <see cref="Stempel"/> list.
        /// </summary>
        Task<List<Stempel>> GetDocumentStempelAsync(bool forceRefresh = false);

        /// <summary>
        /// Saves changes to a list of <see cref="Stempel"/>.
        /// </summary>
        /// <param name="stamps">List of <see cref="Stempel"/>.</param>
        /// <returns>The result produced by the ICrudService</returns>
        Task<bool> PutDocumentStempelAsync(List<Stempel> stamps);

        /// <summary>
        /// Get Error
        /// </summary>
        Error GetError();
    }
}
