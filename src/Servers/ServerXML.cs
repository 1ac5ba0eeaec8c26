using System.Xml;

namespace PelriTro.Servers
{
    /// <summary>
    /// Reads the database server of a work station from the server XML file (Servidor.xml, next to
    /// the application's binaries): the first Servidor element whose WorkStationID matches, or else
    /// the first one without a WorkStationID.
    /// </summary>
    public class ServerXML
    {
        private string m_DataSource = "";
        private string m_InitialCatalog = "";
        private string m_UserId = "";
        private string m_UserPassword = "";

        public ServerXML(string pWorkStationID)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(PelriTro.Data.DataConnection.PadraoServidorXmlArquivo);

            XmlElement server = null;
            foreach (XmlElement element in doc.GetElementsByTagName("Servidor"))
            {
                string workStation = element.GetAttribute("WorkStationID");
                if (workStation == pWorkStationID)
                {
                    server = element;
                    break;
                }
                if (workStation == "" && server == null)
                    server = element;
            }
            if (server == null)
                return;

            m_DataSource = server.GetAttribute("DataSource");
            m_InitialCatalog = server.GetAttribute("InitialCatalog");
            m_UserId = server.GetAttribute("UserId");
            m_UserPassword = server.GetAttribute("UserPassword");
        }

        public string DataSource
        {
            get { return m_DataSource; }
        }

        public string InitialCatalog
        {
            get { return m_InitialCatalog; }
        }

        public string UserId
        {
            get { return m_UserId; }
        }

        public string UserPassword
        {
            get { return m_UserPassword; }
        }
    }
}
