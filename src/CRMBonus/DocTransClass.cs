using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace PelriTro.CRMBonus
{
    /// <summary>
    /// The document sent to the store's local integration service: the order's fields and the
    /// CRM data, signed with the SHA-256 of their values.
    /// </summary>
    public class DocTransClass
    {
        public string PEDIDO { get; set; }
        public string FILIAL { get; set; }
        public string CPF { get; set; }
        public string TELEVENDEDOR { get; set; }
        public string CODCONFAZ { get; set; }
        public string EMPRESA { get; set; }
        public string TOKEN { get; set; }
        public string AUTORIZACAO { get; set; }

        public string SaveToXmlWithSignature()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("DocTransClass"));
            StringBuilder valores = new StringBuilder();
            foreach (string[] campo in new[] {
                new[] { "PEDIDO", PEDIDO }, new[] { "FILIAL", FILIAL }, new[] { "CPF", CPF },
                new[] { "TELEVENDEDOR", TELEVENDEDOR }, new[] { "CODCONFAZ", CODCONFAZ },
                new[] { "EMPRESA", EMPRESA }, new[] { "TOKEN", TOKEN }, new[] { "AUTORIZACAO", AUTORIZACAO } })
            {
                root.AppendChild(doc.CreateElement(campo[0])).InnerText = campo[1] ?? "";
                valores.Append(campo[1]);
            }
            using (SHA256 sha = SHA256.Create())
                root.AppendChild(doc.CreateElement("Signature")).InnerText =
                    Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(valores.ToString())));
            return doc.OuterXml;
        }
    }

    /// <summary>
    /// Decrypts the values the pages keep encrypted (AES, key from the session's editor, account,
    /// password and security procedure; Base64 of the IV followed by the cipher text).
    /// </summary>
    public class CryptEnvelope
    {
        private byte[] m_Chave;

        public CryptEnvelope(string editor, string account, string password, string securityProcedure)
        {
            using (SHA256 sha = SHA256.Create())
                m_Chave = sha.ComputeHash(Encoding.UTF8.GetBytes(editor + "|" + account + "|" + password + "|" + securityProcedure));
        }

        public string DecryptText(string cipher)
        {
            byte[] dados = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_Chave;
                byte[] iv = new byte[16];
                Array.Copy(dados, iv, 16);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(dados, 16, dados.Length - 16));
            }
        }
    }

    public static class ErrorHandler
    {
        /// <summary>
        /// Reports the error to the page through the Manager's result.
        /// </summary>
        public static void RaiseError(PelriTro.Common.Manager manager, string message)
        {
            manager.resultado = "ERR";
            manager.mensagemErro = message;
        }
    }
}
