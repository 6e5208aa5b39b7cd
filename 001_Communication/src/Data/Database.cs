using SQLite;

namespace Communication.Data
{
    public class Database
    {
        static CommunicationDatabase m_connection;

        public static CommunicationDatabase Connection // The database connection
        {
            get
            {
                // Created on first read, not thread safe; two threads reading at once can each
                // build a separate connection.
                if (m_connection == null)
                {
                    m_connection = new CommunicationDatabase(); // if the connection is null, create it
                }
                return m_connection;
            }
        }
    }
}
