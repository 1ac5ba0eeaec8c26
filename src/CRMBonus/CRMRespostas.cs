/*
 * Data shapes for the CRM bonus exchange. Root holds a reply's status and message, plus the
 * customer's e-mail and a RootOpcao bonus option for an authorization. Every other class carries
 * an Authotization string, with CRMInicio adding a completion flag and CRMValidaPIN a PIN and a
 * message.
 */
namespace PelriTro.CRMBonus
{
    /// <summary>
    /// A CRM service reply: its status and message, and for an authorization its customer and
    /// bonus option.
    /// </summary>
    public class Root
    {
        /// <summary>
        /// The lower-case property names are spelled exactly like the reply's fields.
        /// </summary>
        public string status { get; set; }
        public string message { get; set; }
        public string customer_email { get; set; }
        public RootOpcao opcao { get; set; }
    }

    public class RootOpcao
    {
        public string opcao_id { get; set; }
        public string descricao { get; set; }
    }

    /// <summary>
    /// Completed records whether the start step finished, next to the authorization it returned.
    /// </summary>
    public class CRMInicio
    {
        public bool Completed { get; set; }
        public string Authotization { get; set; }
    }

    public class CRMValidaPIN
    {
        public string PIN { get; set; }
        public string Mensagem { get; set; }
        public string Authotization { get; set; }
    }

    public class CRMBonus
    {
        public string Authotization { get; set; }
    }

    public class CRMCampanhaDisponivel
    {
        public string Authotization { get; set; }
    }

    public class CRMPINResgate
    {
        public string Authotization { get; set; }
    }

    public class CRMFinalizaCompra
    {
        public string Authotization { get; set; }
    }

    public class CRMCancelaBonus
    {
        public string Authotization { get; set; }
    }

    public class CRMVendasTotais
    {
        public string Authotization { get; set; }
    }

    public class CRMReenviaPIN
    {
        public string Authotization { get; set; }
    }
}
