/*
 * Loads the signed-in user's store, seller, price table, discount limits and screen permissions
 * into one object, keyed by the user held in the request cookie. The constructor runs SetConfig
 * only when the cookie carries a user. SetConfig reads the permission checks, the stored user row
 * and many system parameters, each parameter through its own GetSQLParam query, and then ends in
 * ValidProcedures. ChangeParam writes a parameter and reloads everything through SetConfig. Each
 * value is also exposed through a public get/set property, so callers can override it after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelriTro.Data;
using System.Web.Security;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using Newtonsoft.Json.Linq;
using System.Net;

namespace PelriTro.Common
{
    public class Config
    {
        /// <summary>
        /// Supplies the request context, permission checks and database access; it is passed in by
        /// the caller, not created here.
        /// </summary>
        private Manager manager;

        /// <summary>
        /// Raw unkeyed value of the request cookie, as returned by Cookie.GetCookie; it is the key
        /// for the stored-user query.
        /// </summary>
        private string m_User;
        private string m_CodLoja;
        private string m_NomeLoja;
        private string m_CodMatriz;
        private string m_NomeMatriz;
        private string m_CodVendedor;
        private string m_NomeVendedor;
        /// <summary>
        /// Falls back to "1" when the user row has no value.
        /// </summary>
        private string m_SequenciaCliente;
        /// <summary>
        /// Empty when the row has no table, and null until a user row has been loaded; ConfigIsOk
        /// depends on that null.
        /// </summary>
        private string m_TabPreco;
        private bool m_PegaCliente;
        private bool m_PegaBoleta;
        private string m_CodOperacao;
        private string m_NomeOperacao;
        /// <summary>
        /// These discount amounts come from the user row, and each falls back to 0 when its column
        /// is null.
        /// </summary>
        private double m_DescOperacao;
        private double m_DescLimite;
        private double m_DescLimiteItem;
        private double m_DescLimiteGerente;
        private double m_DescLimiteItemGerente;
        private double m_DescGoFlash;
        /// <summary>
        /// Starts as the row's tipo_desconto or "P", and a non-empty TIPO_DESCONTO_OPERACAO
        /// parameter then overrides it.
        /// </summary>
        private string m_TipoDescontoOperacao;
        private bool m_UtilizaPrecoPorFilial;
        private bool m_AltDesc;
        private bool m_AltPreco;
        private bool m_AltPrecoBruto;
        private bool m_IsBackOffice;
        private bool m_AbreEstoque;
        private bool m_AbreClientes;
        private bool m_AbreReports;
        private bool m_AbreConfiguracoes;
        private bool m_AbrePedidos;
        private bool m_AbreConsulta;
        private bool m_AbreConfere;
        private bool m_AbrePrecos;
        private bool m_AbreCaixa;
        private bool m_PreVenda;
        private bool m_UsaCMC7;
        private bool m_Desconto100;
        private bool m_BloqueiaEstoque;
        private bool m_Abate_transito;
        private bool m_BloqueiaTipoCliente;
        private string m_OrdenaBancos;
        private bool m_utilizaMinimoParcelasCartao;
        private bool m_BloqueiaReabertura;
        private bool m_UsaCrediario;
        private bool m_BloqueiaPedidoRetroativo;
        private bool m_DescontoNoItem;
        private bool m_UtilizaPrecoLiquido;
        private string m_License;
        private bool m_UtilizaGoFlash;
        private string m_Erro;

        /// <summary>
        /// Without a cookie user, every field keeps its language default (null strings, false
        /// flags, 0 amounts). SetConfig is not run in that case, so ValidProcedures does not run
        /// either.
        /// </summary>
        public Config(Manager pManager)
        {
            manager = pManager;

            if (Cookie.GetCookie(manager.Context) != "")
            {
                SetConfig();
            }
        }

        /// <summary>
        /// Rebuilds all loaded values. It is called from the constructor and again from
        /// ChangeParam, and each call repeats every query below.
        /// </summary>
        public void SetConfig()
        {
            // Permission flags are read before the user row, so they are set even when no row is
            // found.
            this.m_AbreClientes = manager.User.Permissions.Check("FVNDCLIE");
            this.m_AbreReports = manager.User.Permissions.Check("FVNDREPO");
            this.m_AbreConfiguracoes = manager.User.Permissions.Check("FVNDCONF");
            this.m_AbrePedidos = manager.User.Permissions.Check("FVNDPEDI");
            this.m_AbreConsulta = manager.User.Permissions.Check("FVNDCONS");
            this.m_AbreConfere = manager.User.Permissions.Check("FVNDCONFE");
            this.m_AbrePrecos = manager.User.Permissions.Check("FVNDPREC");
            this.m_AbreCaixa = manager.User.Permissions.Check("FVNDCAIX");
            this.m_AbreEstoque = manager.User.Permissions.Check("FVNDESTO");
            
            // These three are reset on every call so an earlier load cannot leave them on; only
            // the parameter block below or ValidProcedures can turn them back on.
            this.m_IsBackOffice = false;
            this.m_UsaCMC7 = false;
            this.m_PreVenda = false;


            // The cookie is re-read from manager.Context here rather than kept from the
            // constructor, so a context set through the Context property is used.
            m_User = Cookie.GetCookie(manager.Context);
            DataTable conf = manager.GetDataTable(ManagerSql.GetStoredUser(m_User));

            // With no matching row, the store, seller, price and parameter fields keep their
            // previous values (or defaults on first load); only the permissions and the three
            // resets above change.
            if (conf.Rows.Count > 0)
            {
                this.m_CodLoja = conf.Rows[0]["codigo_loja"].ToString();
                this.m_NomeLoja = conf.Rows[0]["loja"].ToString();
                this.m_CodMatriz = conf.Rows[0]["cod_matriz"].ToString();
                this.m_NomeMatriz = conf.Rows[0]["nome_matriz"].ToString();
                this.m_CodVendedor = conf.Rows[0]["codigo_vendedor"].ToString();
                this.m_NomeVendedor = conf.Rows[0]["vendedor"].ToString();
                this.m_SequenciaCliente = (conf.Rows[0]["seq_cliente"] == DBNull.Value) ? "1" : conf.Rows[0]["seq_cliente"].ToString();
                this.m_TabPreco = conf.Rows[0]["tab_preco"] == DBNull.Value ? "" :  conf.Rows[0]["tab_preco"].ToString();
                // Any non-null value other than "0" counts as true, so "1", "S" or even "N" all
                // enable it; null gives false.
                this.m_PegaCliente = (conf.Rows[0]["pega_cpf"] == DBNull.Value) ? false : (conf.Rows[0]["pega_cpf"].ToString() == "0" ? false : true);
                this.m_PegaBoleta = (conf.Rows[0]["pega_boleta"] == DBNull.Value) ? false : (conf.Rows[0]["pega_boleta"].ToString() == "0" ? false : true);
                this.m_CodOperacao = (conf.Rows[0]["cod_operacao"] == DBNull.Value) ? "" : conf.Rows[0]["cod_operacao"].ToString();
                this.m_NomeOperacao = (conf.Rows[0]["nome_operacao"] == DBNull.Value) ? "" : conf.Rows[0]["nome_operacao"].ToString();
                this.m_DescOperacao = (conf.Rows[0]["desconto_obs"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desconto_obs"]);
                this.m_DescLimite = (conf.Rows[0]["desc_limite"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desc_limite"]);
                this.m_DescLimiteItem = (conf.Rows[0]["desc_limite_item"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desc_limite_item"]);
                this.m_DescLimiteGerente = (conf.Rows[0]["desc_limite_gerente"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desc_limite_gerente"]);
                this.m_DescLimiteItemGerente = (conf.Rows[0]["desc_limite_item_gerente"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desc_limite_item_gerente"]);
                this.m_DescGoFlash = (conf.Rows[0]["desc_goflash"] == DBNull.Value) ? 0 : Convert.ToDouble(conf.Rows[0]["desc_goflash"]);
                this.m_TipoDescontoOperacao = (conf.Rows[0]["tipo_desconto"] == DBNull.Value) ? "P" : conf.Rows[0]["tipo_desconto"].ToString();
                // Parameters compared with "N" default to true: GetSQLParam returns "" for a
                // missing parameter, and "" is not "N". Parameters compared with "S" default to
                // false.
                this.m_UtilizaPrecoPorFilial = GetSQLParam("UTILIZA_PRECO_POR_FILIAL") == "N" ? false : true;
                // The altera_* columns give true when null, but a non-null value enables them only
                // when it is exactly "S".
                this.m_AltDesc = (conf.Rows[0]["altera_desconto_goflash"] == DBNull.Value) ? true : (
                    conf.Rows[0]["altera_desconto_goflash"].ToString() == "S" ? true : false);
                this.m_AltPreco = (conf.Rows[0]["altera_preco_tabela"] == DBNull.Value) ? true : (
                    conf.Rows[0]["altera_preco_tabela"].ToString() == "S" ? true : false);
                this.m_AltPrecoBruto = (conf.Rows[0]["altera_preco_bruto_item"] == DBNull.Value) ? true : (
                    conf.Rows[0]["altera_preco_bruto_item"].ToString() == "S" ? true : false);
                this.m_IsBackOffice = GetSQLParam("GOFLASH_BACKOFFICE") == "S" ? true : false;
                this.m_UsaCMC7 = GetSQLParam("LEITORA_CMC7") == "S" ? true : false;
                this.m_BloqueiaEstoque = GetSQLParam("BLOQUEIA_ESTOQUE") == "N" ? false : true;
                this.m_Abate_transito = GetSQLParam("ABATE_TRANSITO") != "N";
                this.m_BloqueiaTipoCliente = GetSQLParam("BLOQUEIA_SEQUENCIA_CLIENTE") == "S" ? true : false;

                // Desconto 100%
                this.m_Desconto100 = manager.User.Permissions.Check("FVNDDESC");
                
                // Kept as the raw parameter text; "" when the parameter is missing.
                this.m_OrdenaBancos = GetSQLParam("ORDENA_BANCOS");
                this.m_utilizaMinimoParcelasCartao = GetSQLParam("UTILIZA_MINIMO_PARCELAS_CARTAO") == "N" ? false : true;
                this.m_BloqueiaReabertura = GetSQLParam("BLOQUEIA_REABERTURA") == "N" ? false : true;
                // Written with != "S", which still means only an exact "S" enables it; a missing
                // parameter gives false.
                this.m_UsaCrediario = GetSQLParam("FVND_USA_CREDIARIO_POSTAL") != "S" ? false : true;
                this.m_BloqueiaPedidoRetroativo = GetSQLParam("BLOQUEIA_PEDIDO_RETROATIVO") == "S" ? true : false;
                this.m_DescontoNoItem = GetSQLParam("UTILIZA_DESCONTO_NO_ITEM") == "S" ? true : false;
                this.m_UtilizaPrecoLiquido = GetSQLParam("UTILIZA_PRECO_LIQUIDO") == "S" ? true : false;
                this.m_License = GetSQLParam("GOFLASH_COOKIE");
                // Read after the row-based value, so a set parameter wins; an empty parameter
                // leaves the row value or "P".
                string tipoDescontoOperacao = GetSQLParam("TIPO_DESCONTO_OPERACAO");
                if (tipoDescontoOperacao != "")
                    this.m_TipoDescontoOperacao = tipoDescontoOperacao;
                // Set to true on every load that finds a row; nothing in this class sets it to
                // false.
                this.m_UtilizaGoFlash = true;
                // Stored as raw text with no number conversion; "" when the parameter is missing.
                this.LimiteDiasConsignacao = GetSQLParam("LIMITE_DIAS_PARA_ADIAMENTO_CONSIG");
            }

            // Runs whether or not a user row was found.
            ValidProcedures();
        }

        /// <summary>
        /// Prepares a database object and then calls Updates.AtualizaSQL. When that call returns
        /// true, it refreshes the screen permissions, forces PreVenda on and UsaCMC7 off, and
        /// overrides the values SetConfig just set.
        /// </summary>
        private void ValidProcedures()
        {
            // SELECT INTO creates ADMTABOP_Snipped as a copy of ADMTABOP only when no user table
            // of that name exists. Later calls therefore leave the existing copy unchanged.
            manager.RunNonQuery("IF  NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[ADMTABOP_Snipped]') AND type in (N'U')) select * into ADMTABOP_Snipped from  ADMTABOP");

            Updates u = new Updates();
            if (u.AtualizaSQL())
            {
                // AbreEstoque and Desconto100 are not re-read here; they keep the values set in
                // SetConfig.
                this.m_AbreClientes = manager.User.Permissions.Check("FVNDCLIE");
                this.m_AbreReports = manager.User.Permissions.Check("FVNDREPO");
                this.m_AbreConfiguracoes = manager.User.Permissions.Check("FVNDCONF");
                this.m_AbrePedidos = manager.User.Permissions.Check("FVNDPEDI");
                this.m_AbreConsulta = manager.User.Permissions.Check("FVNDCONS");
                this.m_AbreConfere = manager.User.Permissions.Check("FVNDCONFE");
                this.m_AbrePrecos = manager.User.Permissions.Check("FVNDPREC");
                this.m_AbreCaixa = manager.User.Permissions.Check("FVNDCAIX");
                this.m_PreVenda = true;
                this.m_UsaCMC7 = false;
            }

        }

        /// <summary>
        /// Refreshes only the card minimum-installment flag, reading it from the full parameter
        /// list instead of a single-parameter query.
        /// </summary>
        public void ValidaParam()
        {
            List<Param> resultado = manager.ExecuteReader<Param>(ManagerSql.GetParametros, DalMapping.List);

            // When the parameter is absent, ?. yields null, null is not "N", and the flag becomes
            // true, which matches the default used in SetConfig.
            this.m_utilizaMinimoParcelasCartao = resultado.FirstOrDefault(p => p.CodParam.Equals("UTILIZA_MINIMO_PARCELAS_CARTAO"))?.ValParam == "N" ? false : true;


        }

        /// <summary>
        /// Returns the val_param text of the first row for the given parameter name. It returns ""
        /// when the reader is null or yields no rows, and a database NULL also becomes "" through
        /// ToString.
        /// </summary>
        public string GetSQLParam(string strParam)
        {
            string strValue = "";

            ArrayList lstParam = new ArrayList();
            lstParam.Add(strParam);

            IDataReader dr = manager.GetReader(ManagerSql.GetSqlParamns, lstParam);

            if (dr != null && dr.Read())
            {
                strValue = dr["val_param"].ToString();
            }
            // Closes the reader whether or not a row was read, since the reader is not handed back
            // to the caller.
            if (dr != null && !dr.IsClosed)
            {
                dr.Close();
            }
            return strValue;
        }

        /// <summary>
        /// Passes the name and then the value to the update query, in that order. It then reloads
        /// the whole configuration, so flags derived from parameters pick up the new value at once;
        /// the reload also re-runs ValidProcedures.
        /// </summary>
        public void ChangeParam(string strParam, string strValue)
        {
            ArrayList lstParam = new ArrayList();
            lstParam.Add(strParam);
            lstParam.Add(strValue);

            manager.RunNonQuery(ManagerSql.UpdateParam, lstParam);
            SetConfig();
        }

        /// <summary>
        /// With per-store pricing on, takes the store's entry from TabelaPreco and keeps only the
        /// text before the first '|', so "A|B" gives "A". When per-store pricing is off or that
        /// entry is empty, it returns the table from the user row.
        /// </summary>
        public string GetTabPreco()
        {
            if (UtilizaPrecoPorFilial)
            {
                TabelaPreco tab = new TabelaPreco(this.manager);

                if (tab.Frm_Controls(tab.IndexTabPreco(this.CodLoja), true) != "")
                {
                    return tab.Frm_Controls(tab.IndexTabPreco(this.CodLoja), true).Split('|')[0];
                }
            }

            return this.m_TabPreco;
        }

        /// <summary>
        /// True only when the ADM_PED_TELA_WF parameter is not "S" and a user row has been loaded.
        /// m_TabPreco stays null until SetConfig finds a row, and an empty table code still counts
        /// as loaded.
        /// </summary>
        public bool ConfigIsOk()
        {
            return (this.manager.GetValue(ManagerSql.GetSqlParamns, "ADM_PED_TELA_WF", "val_param") != "S"
                    && m_TabPreco != null);

        }

        #region setGetParams
        /// <summary>
        /// Setters change only this object, not the database, and the next SetConfig overwrites
        /// most of them.
        /// </summary>
        public bool UsaCMC7
        {
            get { return m_UsaCMC7; }
            set { m_UsaCMC7 = value; }
        }

        public string NomeOperacao
        {
            get { return m_NomeOperacao; }
            set { m_NomeOperacao = value; }
        }

        public bool AbreEstoque
        {
            get { return m_AbreEstoque; }
            set { m_AbreEstoque = value; }
        }

        public string SequenciaCliente
        {
            get { return m_SequenciaCliente; }
            set { m_SequenciaCliente = value; }
        }

        /// <summary>
        /// Write-only: it replaces the manager's context, and values already loaded stay as they
        /// are until SetConfig runs again.
        /// </summary>
        public HttpContext Context
        {

            set { manager.Context = value; }
        }

        public bool UtilizaPrecoPorFilial
        {
            get { return m_UtilizaPrecoPorFilial; }
            set { m_UtilizaPrecoPorFilial = value; }
        }

        public bool AbreClientes
        {
            get { return m_AbreClientes; }
            set { m_AbreClientes = value; }
        }

        public bool AbreReports
        {
            get { return m_AbreReports; }
            set { m_AbreReports = value; }
        }

        public bool AbreConfiguracoes
        {
            get { return m_AbreConfiguracoes; }
            set { m_AbreConfiguracoes = value; }
        }

        public bool AbrePedidos
        {
            get { return m_AbrePedidos; }
            set { m_AbrePedidos = value; }
        }

        public bool AbreConsulta
        {
            get { return m_AbreConsulta; }
            set { m_AbreConsulta = value; }
        }

        public bool AbreConfere
        {
            get { return m_AbreConfere; }
            set { m_AbreConfere = value; }
        }

        public bool AbrePrecos
        {
            get { return m_AbrePrecos; }
            set { m_AbrePrecos = value; }
        }

        public bool AbreCaixa
        {
            get { return m_AbreCaixa; }
            set { m_AbreCaixa = value; }
        }

        public bool PreVenda
        {
            get { return m_PreVenda; }
            set { m_PreVenda = value; }
        }

        public bool PegaBoleta
        {
            get { return m_PegaBoleta; }
            set { m_PegaBoleta = value; }
        }

        public string CodLoja
        {
            get { return m_CodLoja; }
            set { m_CodLoja = value; }
        }

        public string TabPreco
        {
            get { return m_TabPreco; }
            set { m_TabPreco = value; }
        }

        public bool PegaCliente
        {
            get { return m_PegaCliente; }
            set { m_PegaCliente = value; }
        }

        public string UserID
        {
            get { return m_User; }
            set { m_User = value; }
        }

        public string CodVendedor
        {
            get { return m_CodVendedor; }
            set { m_CodVendedor = value; }
        }

        public bool AltDesc
        {
            get { return m_AltDesc; }
            set { m_AltDesc = value; }
        }

        public bool AltPreco
        {
            get { return m_AltPreco; }
            set { m_AltPreco = value; }
        }

        public string CodOperacao
        {
            get { return m_CodOperacao; }
            set { m_CodOperacao = value; }
        }

        public double DescLimite
        {
            get { return m_DescLimite; }
            set { m_DescLimite = value; }
        }

        public double DescLimiteItem
        {
            get { return m_DescLimiteItem; }
            set { m_DescLimiteItem = value; }
        }

        public double DescLimiteGerente
        {
            get { return m_DescLimiteGerente; }
            set { m_DescLimiteGerente = value; }
        }

        public double DescLimiteItemGerente
        {
            get { return m_DescLimiteItemGerente; }
            set { m_DescLimiteItemGerente = value; }
        }

        public double DescGoFlash
        {
            get { return m_DescGoFlash; }
            set { m_DescGoFlash = value; }
        }

        public double DescOperacao
        {
            get { return m_DescOperacao; }
            set { m_DescOperacao = value; }
        }

        public string NomeVendedor
        {
            get { return m_NomeVendedor; }
            set { m_NomeVendedor = value; }
        }

        public string NomeLoja
        {
            get { return m_NomeLoja; }
            set { m_NomeLoja = value; }
        }

        public string Erro
        {
            get { return m_Erro; }
            set { m_Erro = value; }
        }

        public string NomeMatriz
        {
            get { return m_NomeMatriz; }
            set { m_NomeMatriz = value; }
        }

        public string CodMatriz
        {
            get { return m_CodMatriz; }
            set { m_CodMatriz = value; }
        }

        public bool IsBackOffice
        {
            get { return m_IsBackOffice; }
            set { m_IsBackOffice = value; }
        }

        public bool BloqueiaEstoque
        {
            get { return m_BloqueiaEstoque; }
            set { m_BloqueiaEstoque = value; }
        }

        public bool BloqueiaTipoCliente
        {
            get { return m_BloqueiaTipoCliente; }
            set { m_BloqueiaTipoCliente = value; }
        }

        public bool AbateTransito
        {
            get { return m_Abate_transito; }
            set { m_Abate_transito = value; }
        }

        public bool AltPrecoBruto
        {
            get { return m_AltPrecoBruto; }
            set { m_AltPrecoBruto = value; }
        }

        public bool Desconto100
        {
            get { return m_Desconto100; }
            set { m_Desconto100 = value; }
        }

        public string OrdenaBancos
        {
            get { return m_OrdenaBancos; }
            set { m_OrdenaBancos = value; }
        }

        public bool UtilizaMinimoParcelasCartao
        {
            get { return m_utilizaMinimoParcelasCartao; }
            set { m_utilizaMinimoParcelasCartao = value; }
        }

        public bool BloqueiaReabertura
        {
            get { return m_BloqueiaReabertura; }
            set { m_BloqueiaReabertura = value; }
        }

        public bool UsaCrediario
        {
            get { return m_UsaCrediario; }
            set { m_UsaCrediario = value; }
        }

        public bool BloqueiaPedidoRetroativo
        {
            get { return m_BloqueiaPedidoRetroativo; }
            set { m_BloqueiaPedidoRetroativo = value; }
        }

        public bool DescontoNoItem
        {
            get { return m_DescontoNoItem; }
            set { m_DescontoNoItem = value; }
        }

        public bool UtilizaPrecoLiquido
        {
            get { return m_UtilizaPrecoLiquido; }
            set { m_UtilizaPrecoLiquido = value; }
        }

        /// <summary>
        /// Returns m_License, the raw parameter text stored by SetConfig; "" when that parameter is
        /// missing.
        /// </summary>
        public string Lisence
        {
            get { return m_License; }

            set { m_License = value; }
        }

        public string TipoDescontoOperacao
        {
            get { return m_TipoDescontoOperacao; }
            set { m_TipoDescontoOperacao = value; }
        }

        public bool UtilizaGoFlash
        {
            get { return m_UtilizaGoFlash; }

            set { m_UtilizaGoFlash = value; }
        }

        /// <summary>
        /// Filled by SetConfig with raw parameter text, not a number.
        /// </summary>
        public string LimiteDiasConsignacao { get; set; }

        #endregion
    }
}
