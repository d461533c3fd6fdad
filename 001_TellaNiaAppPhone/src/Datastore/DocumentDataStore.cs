/*
 * Persists Dokument rows by integer ID in BramedexApp.db and writes document content to a
 * temporary file in the documents folder. The CRUD methods run synchronously behind completed
 * tasks, and all of them except GetDocumentsAsync log failures before rethrowing them.
 */
using TellaNia.App.Phone.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using SQLite;
using Xamarin.Essentials;

namespace TellaNia.App.Phone.Datastore
{
    public class DocumentDataStore : BaseDataStore, IDocumentDataStore<Dokument>
    {
        SQLiteConnection Connection { get; set; }

        /// <summary>
        /// Folder for the temporary document file; it is the same documents folder that holds the
        /// database.
        /// </summary>
        string TempfilePath { get; set; }

        public DocumentDataStore()
        {
            TempfilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var file = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            var path = Path.Combine(file, "BramedexApp.db");

            Connection = new SQLiteConnection(path, true);

            Connection.CreateTable<Dokument>();
        }

        public async Task<bool> AddDocumentAsync(Dokument dokument)
        {
            try
            {
                Connection.Insert(dokument);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> UpdateDocumentAsync(Dokument dokument)
        {
            try
            {
                Connection.Update(dokument);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<bool> DeleteDocumentAsync(int id)
        {
            try
            {
                // Deleting an ID that has no row removes nothing and still returns true.
                Connection.Delete<Dokument>(id);

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<Dokument> GetDocumentAsync(int id)
        {
            try
            {
                // Find returns null when no row has this ID.
                return await Task.FromResult(Connection.Find<Dokument>(id));
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }

        public async Task<List<Dokument>> GetDocumentsAsync(bool forceRefresh = false)
        {
            // Returns every row with no filter or order; a failure here propagates without being
            // logged.
            return await Task.FromResult(Connection.Query<Dokument>("select * from Dokument"));
        }

        public async Task<Dokument> WriteDocumentFileAsync(byte[] byteArray, Dokument dokument)
        {
            try
            {
                // Every document with the same extension shares one file, for example Extension
                // "pdf" gives temp.pdf, so each write replaces the previous content.
                var fileName = $"temp.{dokument.Extension}";

                // Only the object's Path is set here; the row is not saved, so a caller must call
                // UpdateDocumentAsync to keep the new path.
                dokument.Path = Path.Combine(TempfilePath, fileName);

                File.WriteAllBytes(dokument.Path, byteArray);

                return dokument;
            }
            catch (Exception e)
            {
                await LogDataStore.AddLogAsync(new Log(e));

                throw e;
            }
        }
    }
}
