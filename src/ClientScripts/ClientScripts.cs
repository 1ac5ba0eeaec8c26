namespace PelriTro.ClientScripts
{
    /// <summary>
    /// Descrição resumida de ClientScripts.
    /// </summary>
    public class ClientScripts
    {
        public static string TagScript(string texto)
        {
            return null;
        }

        public static string ResizeWindow(string pWidth, string pHeight, string Page)
        {
            return null;
        }

        public static string ValidCnpjCpf()
        {
            return null;
        }

        /// <summary>
        /// The width and height are taken as strings, so callers pass them already formatted.
        /// </summary>
        public static string WindowOpen(string pWidth, string pHeight, string Page)
        {
            return null;
        }
        /// <summary>
        /// This overload also takes a window name.
        /// </summary>
        public static string WindowOpen(string pWidth, string pHeight, string Page, string Name)
        {
            return null;
        }

        public static string WindowOpenModal(string pWidth, string pHeight, string Page, string Name)
        {
            return null;
        }

        public static string fWindowOpen()
        {
            return null;
        }

        public static string FechaJanela()
        {
            return null;
        }

        public static string FocusJanela()
        {
            return null;
        }
    }
}
