using SQLite;

namespace Communication.Data
{
    public class Database
    {
        static CommunicationDatabase m_connection;

        public static CommunicationDatabase Connection // The database connection en
        {
            get
            {
                // Created on first read, not thread safe; two threads reading at once can each
                // build a separate connection.
                if (m_connection == null)
                {
                    m_connection = new CommunicationDatabase(); // if the connectio is null, createit
                }
                return m_connection;
            }
        }
    }
}
