/*
 * Exercises the loyalty integrations against the services and database started by the StandIns
 * fixture: the GoFlash balance, redemption, refund and client registration calls, and the
 * CustomerCRM token, customer identification and bonus lookups. All tests here share that single
 * fixture, so balances and registrations made on the services process persist across tests unless
 * a test undoes them. The CRM tests build their session through Sessao and encrypt values through
 * Cifra, whose key is derived from the same editor, account and code values that Sessao stores.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using PelriTro.Common;
using PelriTro.CRMBonus;
using PelriTro.Data;
using Xunit;

namespace PelriTro.Tests
{
    /// <summary>
    /// The collection name binds this class to the shared StandIns instance; xUnit runs the tests
    /// of one collection one after another, so they do not race on the shared services.
    /// </summary>
    [Collection("StandIns")]
    public class FidelidadeTests
    {
        [Fact]
        public void GoFlashBalanceRedemptionAndRefund()
        {
            // Each step depends on the one before. The 10.00 redemption takes the balance from 50
            // to 40, so a 40.01 redemption exceeds it and is refused with null. Refunding
            // transaction 000777 returns the 10 and restores 50, leaving the services as later
            // tests expect.
            GoFlashValidation goFlash = StandIns.Page().GoFlash;
            string token = goFlash.GetToken(StandIns.Page());
            Assert.NotNull(token);
            Assert.Equal("50", goFlash.GetSaldo(token, "52998224725"));
            Assert.NotNull(goFlash.SetResgate(token, "52998224725", "000777", "10.00", "100.00"));
            Assert.Equal("40", goFlash.GetSaldo(token, "52998224725"));
            Assert.Null(goFlash.SetResgate(token, "52998224725", "000777", "40.01", "100.00"));
            Assert.Equal("10", goFlash.EstornoCreditoCliente(token, "000777"));
            Assert.Equal("50", goFlash.GetSaldo(token, "52998224725"));
            Assert.Null(goFlash.GetSaldo(token, "39053344705"));
            Assert.Null(goFlash.GetSaldo("token-falso", "52998224725"));
        }

        [Fact]
        public void GoFlashRegistersAStoreClient()
        {
            GoFlashValidation goFlash = StandIns.Page().GoFlash;
            // An unknown store client code gives null rather than an empty client.
            Assert.Null(goFlash.GetCliente("999999"));
            ClienteFidelidade cliente = goFlash.GetCliente("000002");
            Assert.Equal("MARIA DIAS", cliente.ClienteVarejo);
            Assert.Equal("maria@cli.com", cliente.Email);
            // Registration returns the CPF it was sent, and a newly registered CPF then reports a
            // zero balance; the registration stays on the services process for the rest of the
            // run.
            cliente.CPF = "11144477735";
            Assert.Equal("11144477735", goFlash.SendCliente(cliente));
            Assert.Equal("0", goFlash.GetSaldo(goFlash.GetToken(StandIns.Page()), "11144477735"));
        }

        /// <summary>
        /// Logs in and fills the session with the values the CRM tests run against: a one-row
        /// dadosDefault table holding a server version, the contract, and the editor, account and
        /// cryptographic code. Changing those last three breaks Cifra, which hashes the same values
        /// into its key.
        /// </summary>
        private static Manager Sessao(string contrato)
        {
            Manager manager = StandIns.Login("ana");
            DataTable dados = new DataTable();
            dados.Columns.Add("L18_VERSAO_SERVIDOR");
            dados.Rows.Add("1.0");
            manager.Session["dadosDefault"] = new TableControl(dados);
            manager.Session["Contrato"] = contrato;
            manager.Session["Editor"] = "loja";
            manager.Session["Account"] = "01";
            manager.Session["Codigo_Criptografico"] = "segredo";
            return manager;
        }

        /// <summary>
        /// Encrypts with AES under a 32-byte key, the SHA-256 of the editor, account and code from
        /// Sessao plus the manager's procedure constant. The output is the random 16-byte IV
        /// followed by the ciphertext, Base64-encoded, so a reader must take the first 16 bytes as
        /// the IV.
        /// </summary>
        private static string Cifra(string texto)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("loja|01|segredo|" + Manager.SECURITY_PROCEDURE_CONTRASENHA));
                byte[] dados = Encoding.UTF8.GetBytes(texto);
                byte[] cifra = aes.CreateEncryptor().TransformFinalBlock(dados, 0, dados.Length);
                byte[] tudo = new byte[16 + cifra.Length];
                aes.IV.CopyTo(tudo, 0);
                cifra.CopyTo(tudo, 16);
                return Convert.ToBase64String(tudo);
            }
        }

        [Fact]
        public void TheCrmIssuesAndRenewsTheSessionToken()
        {
            Manager manager = Sessao("CRM01");
            string token = CustomerCRM.GetToken(manager);
            Assert.StartsWith("CRM", token);
            manager.Session["token"] = token;
            // Authentication completes with the token issued for the session's contract; a session
            // for another contract gets no authorization and is not identified.
            CustomerCRM crm = new CustomerCRM(manager).GetAuthentication();
            Assert.True(crm.CRMInicio.Completed);
            Assert.Equal(token, crm.CRMInicio.Authotization);
            Assert.True(crm.IsIdenticationCRM);

            crm = new CustomerCRM(Sessao("OUTRO")).GetAuthentication();
            Assert.Null(crm.CRMInicio.Authotization);
            Assert.False(crm.IsIdenticationCRM);
        }

        [Fact]
        public void TheLocalServiceIdentifiesAClientByCpfAndPhone()
        {
            Manager manager = Sessao("CRM01");
            // The first call sends a plain CPF with an encrypted phone and is identified with PIN
            // "0"; replacing the CPF with a different, encrypted number is not identified and
            // gives PIN "1".
            CustomerCRM crm = new CustomerCRM(manager) { CPF = "52998224725", Celular = Cifra("11987654321") };
            Assert.True(crm.GetPinCutomerCRM(crm, manager.Pedido, manager).IsIdenticationCRM);
            Assert.Equal("0", crm.CRMValidaPIN.PIN);

            crm.CPF = Cifra("11144477735");
            Assert.False(crm.GetPinCutomerCRM(crm, manager.Pedido, manager).IsIdenticationCRM);
            Assert.Equal("1", crm.CRMValidaPIN.PIN);
        }

        [Fact]
        public void ABonusAuthorizationIsAssociatedOrRefused()
        {
            Manager manager = Sessao("CRM01");
            // A valid authorization code fills the bonus with the customer's CPF, bonus id,
            // description and email; an unknown code leaves CRMBonusValidated false and reports
            // the error through the manager's resultado and mensagemErro.
            PadraoCRMBonus bonus = new PadraoCRMBonus { Authorization = CustomerCRM.GetToken(manager), Cod_autorizacao = "AUT100" };
            bonus = CustomerCRM.ConsultaCRMBonus(bonus, manager.Pedido, manager);
            Assert.True(bonus.CRMBonusValidated);
            Assert.Equal("52998224725", bonus.Customer_CPF);
            Assert.Equal("7", bonus.BonusId);
            Assert.Equal("Bonus de 10 reais na proxima compra", bonus.BonusDescription);
            Assert.Equal("maria@cli.com", bonus.Customer_Email);

            bonus.Cod_autorizacao = "AUT999";
            bonus = CustomerCRM.ConsultaCRMBonus(bonus, manager.Pedido, manager);
            Assert.False(bonus.CRMBonusValidated);
            Assert.Equal("ERR", manager.resultado);
            Assert.Equal("autorizacao invalida", manager.mensagemErro);
        }
    }
}
