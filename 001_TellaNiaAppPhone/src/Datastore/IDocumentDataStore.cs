/*
 * Contract for stored documents by integer ID, plus listing all of them and writing a document's
 * bytes to a file that the returned document points to.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TellaNia.App.Phone.Datastore
{
    public interface IDocumentDataStore<T>
    {
        Task<bool> AddDocumentAsync(T document);

        Task<bool> UpdateDocumentAsync(T document);

        Task<bool> DeleteDocumentAsync(int id);

        Task<T> GetDocumentAsync(int id);

        Task<List<T>> GetDocumentsAsync(bool forceRefresh = false);

        Task<T> WriteDocumentFileAsync(byte[] byteArray, T document);
    }
}
