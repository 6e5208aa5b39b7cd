/*
 * Supplies SQLite connections for the ISQLite interface. GetConnection looks for the database file
 * in the documents folder and, if it is absent, copies a database bundled as an Android raw
 * resource there through ReadWriteStream. Later calls find the file and skip the copy, so changes
 * made to it persist. Each call opens and returns a new connection.
 */
using Android.App;
using Communication;
using SQLite;
using System;

namespace Evteria.Models
{
    internal class SQLite_Android : ISQLite
    {
        public SQLite_Android()
        {
        }

        #region ISQLite implementation

        public SQLiteConnection GetConnection()
        {
            var appPath = Environment.CurrentDirectory;
            var filename = "TodoSQLite.db3";

            var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var dbFilePath = System.IO.Path.Combine(documentsPath, filename);
            System.Console.WriteLine(dbFilePath);

            if (!System.IO.File.Exists(dbFilePath))
            {
                var rawStream = Android.App.Application.Context.Resources.OpenRawResource(Resource.Raw.TodoSQLite);

                // create a write stream

                System.IO.FileStream writeStream = new System.IO.FileStream(dbFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                // write to the stream
                ReadWriteStream(rawStream, writeStream);
            }

            // In sqlite-net, the true argument makes DateTime values stored as ticks; the caller
            // owns the returned connection.
            return new SQLiteConnection(dbFilePath, true);
        }

        /// <summary>
        /// helper method to get the database out of /raw/ and into the user filesystem
        /// </summary>
        private void ReadWriteStream(System.IO.Stream readStream, System.IO.Stream writeStream)
        {
            // Copies in 256-byte chunks until Read returns 0; Write uses bytesRead, so a final
            // short read of 100 bytes writes only those 100.
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            // Both streams are closed here, so the caller must not use either afterward.
            readStream.Close();
            writeStream.Close();
        }

        #endregion ISQLite implementation
    }
}
