/*
 * Resolves a product code from a scanned barcode, from product, colour and size codes, from an
 * order item, or from a caller-built FROM clause. It then loads that product's price and cost from
 * the price tables through a shared Common.Manager. Each lookup resets the item fields, reads the
 * smallest matching p504 code into Produto, and ends by calling verificaInatividadeProduto, which
 * decides the result and sets Inativo. The price and cost methods read Produto, CorProduto and
 * TamProduto as set by the caller or a lookup. The VariaCor and VariaCustoCor flags switch them
 * between a per-colour quotation and a price-table value. Most failures report through the
 * manager's resultado and mensagemErro fields rather than by exceptions.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using PelriTro.Common;
using PelriTro.Data;

namespace PelriTro.Produtos
{
    [Serializable]
    public partial class Item
    {
        /// <summary>
        /// Provides the connection and transaction checks, table-name resolution, readers, and the
        /// price adjustment GetPreco.
        /// </summary>
        private Common.Manager manager;
        /// <summary>
        /// Input for the parameterless GetProdBipado and GetProdBipadoSydarix; the overloads that
        /// take a barcode do not update it.
        /// </summary>
        private string m_Barra;
        private string m_Produto;
        /// <summary>
        /// Colour and size codes that the price and cost queries match against the price table and
        /// the product row.
        /// </summary>
        private string m_CorProduto, m_TamProduto, m_GrdProduto, m_GradeProduto;
        private double m_PrecoProduto;
        private double m_CustoProduto;
        private double m_DescPrecoItem;
        private string m_Ponteiro;
        /// <summary>
        /// These four flags choose the shape of the price and cost queries: the Cor flags switch to
        /// the colour quotation table, and VariaCustoTam switches the cost query's size filter.
        /// </summary>
        private bool m_VariaTam;
        private bool m_VariaCor;
        private bool m_VariaCustoTam;
        private bool m_VariaCustoCor;
        private string m_DescProd, m_DescCorProd;
        /// <summary>
        /// Set only by verificaInatividadeProduto and ClearItem.
        /// </summary>
        private bool m_Inativo;

        public Item(Common.Manager pManager)
        {
            manager = pManager;
        }

        /// <summary>
        /// Doubles single quotes so values keep their quotes inside the concatenated SQL literals;
        /// null stays null.
        /// </summary>
        private static string escapaTexto(string pTexto)
        {
            return pTexto == null ? null : pTexto.Replace("'", "''");
        }

        /// <summary>
        /// Resets fields to empty strings rather than null, so later queries compare against ''
        /// values. DescProd and Ponteiro are not reset.
        /// </summary>
        public void ClearItem()
        {
            Produto = "";
            GradeProduto = "";
            GrdProduto = "";
            CorProduto = "";
            DescCorProd = "";
            TamProduto = "";
            PrecoProduto = 0;
            DescPrecoItem = 0;
            CustoProduto = 0;
            VariaTam = false;
            VariaCor = false;
            VariaCustoTam = false;
            VariaCustoCor = false;
            Barra = "";
            Inativo = false;
        }

        /// <summary>
        /// Matches the barcode exactly. Because the select is an aggregate without GROUP BY, the
        /// database returns one row even when nothing matches, with a null code. DBNull's ToString
        /// gives an empty string, so that case reaches verificaInatividadeProduto with "" instead
        /// of taking the false branch.
        /// </summary>
        public bool GetProdBipado()
        {
            // Connection and transaction checks run around the query build, in the same order in
            // every lookup overload.
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codBarra='" + escapaTexto(Barra) + "'";

            manager.validaTransacao("Item");

            // The reader is not in a using block, so each branch disposes it by hand before
            // returning or before the inactivity query runs.
            IDataReader r = manager.GetReader(qry);

            // Cleared before reading so a failed lookup leaves no code or price from an earlier
            // product.
            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                r.Dispose();
                return false;
            }

            // The lookup's result is the inactivity check's result: true only when the product has
            // a row and its flag is zero.
            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Checks the product's row: a product with no row, or an inactive one, is refused, and an
        /// inactive one sets Inativo.
        /// </summary>
        public bool verificaInatividadeProduto(string produto)
        {
            // Passes the product code as a single parameter in the list rather than concatenating
            // it into the query.
            DataTable dt = manager.GetDataTable(ManagerSql.GetInatividadeProduto, new System.Collections.ArrayList { produto });
            if (dt.Rows.Count == 0)
                return false;
            // Any nonzero value in the first column means inactive; for example, 1 sets Inativo
            // true and the method returns false. When no row comes back, Inativo keeps its earlier
            // value.
            Inativo = Fatores.StrToDouble(dt.Rows[0][0]) != 0;
            return !Inativo;
        }

        /// <summary>
        /// Same as the parameterless lookup, but the barcode comes from pBarra.
        /// </summary>
        public bool GetProdBipado(string pBarra)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codBarra='" + escapaTexto(pBarra) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                r.Dispose();
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Filters by product and colour. The minimum over one product code is that code itself, so
        /// this confirms the pair exists before the inactivity check.
        /// </summary>
        public bool GetProdBipado(string pProd, string pCor)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codigo='" + escapaTexto(pProd) + "'";
            qry += " and p.p500_codigo='" + escapaTexto(pCor) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                r.Dispose();
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Adds the size to the product and colour filter.
        /// </summary>
        public bool GetProdBipado(string pProd, string pCor, string pTam)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codigo='" + escapaTexto(pProd) + "'";
            qry += " and p.p500_codigo='" + escapaTexto(pCor) + "'";
            qry += " and p.p501_codTamanho='" + escapaTexto(pTam) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                r.Dispose();
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Prefix match: LIKE with a trailing % accepts any barcode that starts with Barra. With
        /// several matches, min() picks the smallest product code.
        /// </summary>
        public bool GetProdBipadoSydarix()
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codBarra like '" + escapaTexto(Barra) + "%'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        public bool GetProdBipadoSydarix(string pBarra, bool isGiftCard)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codBarra ";

            // Gift cards need the whole barcode to match; other barcodes match by prefix.
            if (!isGiftCard)
                qry += "like '" + escapaTexto(pBarra) + "%'";
            else  // condição para buscar gift
                qry += "= '" + escapaTexto(pBarra) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Builds the same query as GetProdBipado(pProd, pCor).
        /// </summary>
        public bool GetProdBipadoSydarix(string pProd, string pCor)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codigo='" + escapaTexto(pProd) + "'";
            qry += " and p.p500_codigo='" + escapaTexto(pCor) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Builds the same query as GetProdBipado(pProd, pCor, pTam).
        /// </summary>
        public bool GetProdBipadoSydarix(string pProd, string pCor, string pTam)
        {
            manager.validaConexao();
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p";
            qry += " where p.p504_codigo='" + escapaTexto(pProd) + "'";
            qry += " and p.p500_codigo='" + escapaTexto(pCor) + "'";
            qry += " and p.p501_codTamanho='" + escapaTexto(pTam) + "'";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read() == true)
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Finds the product of one order item by its RL003_ID. This select has no aggregate, so an
        /// unknown id returns no row and takes the false branch. Only Produto is reset here;
        /// colour, size and price keep their earlier values.
        /// </summary>
        public bool GetProdByItem(int pItem)
        {
            manager.validaConexao();

            // pItem is an int, so it is interpolated directly without escaping.
            var qry = $@"SELECT P504.P504_CODIGO FROM {manager.getNameTable("RL003_PEDIDO_SAI_ITEM", manager.storeName)} s
                         JOIN {manager.getNameTable("P504_PRODUTOMEDIDA", manager.storeName)} P504
                                   ON P504.P504_CODIGO = S.P504_CODIGO
                                   WHERE S.RL003_ID = {pItem}";

            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";

            if (r.Read())
            {
                Produto = r["P504_CODIGO"].ToString();
                r.Dispose();
            }
            else
            {
                r.Dispose();
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// The caller supplies everything after FROM, including tables, aliases and conditions. The
        /// column reference p.p504_codigo requires a table aliased p.
        /// </summary>
        public bool GetProd(string pQuery)
        {
            string qry = "select p504_codigo=min(p.p504_codigo)";
            qry += " from " + pQuery;

            manager.validaConexao();
            manager.validaTransacao("Item");

            IDataReader r = manager.GetReader(qry);

            Produto = "";
            CorProduto = "";
            TamProduto = "";
            GradeProduto = "";
            GrdProduto = "";
            PrecoProduto = 0;

            if (r.Read())
            {
                Produto = r["p504_codigo"].ToString();
                r.Dispose();
            }
            else
            {
                // Reports the failure through the manager's fields before returning false.
                manager.resultado = "ERR";
                manager.mensagemErro = "10";
                return false;
            }

            return verificaInatividadeProduto(Produto);
        }

        /// <summary>
        /// Checks only that the product exists and is active. It uses the one-argument
        /// getNameTable, unlike the store-qualified lookups above, and has no aggregate, so a
        /// missing product takes the false branch.
        /// </summary>
        public bool ValidProduto(string pProduto)
        {
            manager.validaConexao();
            manager.validaTransacao("Item");

            string qry = "select p.p500_Codigo ";
            // Reads only that a row exists; the p500_Codigo value selected is not used.
            qry += " from " + manager.getNameTable("p504_produtoMedida") + " as p";
            qry += " where p.p504_codigo ='" + escapaTexto(pProduto) + "'";

            IDataReader r = manager.GetReader(qry);
            if (!r.Read())
            {
                manager.resultado = "ERR";
                manager.mensagemErro = "10";
                r.Dispose();
                return false;
            }
            r.Dispose();

            return verificaInatividadeProduto(pProduto);
        }

        /// <summary>
        /// Loads the sale price from price table '01' into PrecoProduto.
        /// </summary>
        public void GetPrecoProd()
        {
            string qry = "";

            if (VariaCor)
                qry += "select cp.cotacao ";
            else
                qry += "select tbp.p502_preco ";

            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p, ";
            qry += manager.getNameTable("p502_tabelapreco", manager.storeName) + " as tbp, ";
            qry += manager.getNameTable("p503_grupoTabPreco", manager.storeName) + " as g";

            if (VariaCor)
                qry += ", p500_placaCor as cp ";

            qry += " Where p.p504_codigo = '" + escapaTexto(Produto) + "'";
            // Without VariaCor, the product size is also filtered by manager.TamsErr, so a row
            // only comes back when TamProduto equals TamsErr.
            qry += " and   p.p501_codTamanho = '" + escapaTexto(TamProduto) + "'";
            // Combined with the OR group below, a group priced without colour (P503_IndPorCor = 0)
            // only matches when CorProduto equals manager.CoresErr.
            qry += " and   tbp.p500_codigo = '" + escapaTexto(CorProduto) + "'";
            qry += " and   tbp.p502_codigo = '01'";
            qry += " and   tbp.p503_codigo = g.p503_codigo  ";
            qry += " and   g.p503_codigo = p.p503_codigo ";

            qry += " and   ( (g.P503_IndPorCor = 1 ";
            qry += " and tbp.p500_codigo = '" + escapaTexto(CorProduto) + "' )";
            qry += " or   (g.P503_IndPorCor = 0 ";
            qry += " and tbp.p500_codigo = '" + manager.CoresErr + "' ) ) ";

            if (VariaCor)
            {
                qry += " and   p.p500_codigo = '" + escapaTexto(CorProduto) + "' ";
                qry += " and	cp.P500_codigo = '" + escapaTexto(CorProduto) + "' ";//NECESSARIO POIS CHEGA NESTE PONTO COM S NA TBP.P500_CODIGO MESMO SENDO 01, ESTAVA DANDO ERRO 10.
            }
            else
            {
                qry += " and   p.p500_codigo = '" + manager.CoresErr + "' ";
                qry += " and   p.p501_codTamanho = '" + manager.TamsErr + "' ";
            }
            IDataReader r = manager.GetReader(qry);
            if (r.Read())
            {
                // The colour quotation is divided by DescFinanceiro applied to
                // manager.valPerCurrency (rounded with the Best style) and 100. The price-table
                // value is used as read.
                if (VariaCor)
                    PrecoProduto = ((double)(r[0])) / Fatores.DescFinanceiro(Fatores.nRound(manager.valPerCurrency, Fatores.RoundStyle.Best), 100);
                else
                    PrecoProduto = (double)(r[0]);

                // Both branches then pass through manager.GetPreco.
                PrecoProduto = manager.GetPreco(PrecoProduto);
            }
            else
            {
                // With no row, the price becomes 0 and no error is reported, unlike the overload
                // that takes a table code.
                PrecoProduto = 0;
            }
            r.Dispose();
            manager.clearResults();
        }

        /// <summary>
        /// Same query as GetPrecoProd(), but the price-table code comes from the caller instead of
        /// the fixed '01'.
        /// </summary>
        public void GetPrecoProd(string TabPreco)
        {
            string qry = "";

            if (VariaCor)
                qry += "select cp.cotacao ";
            else
                qry += "select tbp.p502_preco ";
            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p,";
            qry += " " + manager.getNameTable("p502_tabelapreco", manager.storeName) + " as tbp,";
            qry += " " + manager.getNameTable("p503_grupoTabPreco", manager.storeName) + " as g";

            if (VariaCor)
                qry += ", p500_placaCor as cp ";

            qry += " Where p.p504_codigo = '" + escapaTexto(Produto) + "'";
            qry += " and   p.p501_codTamanho = '" + escapaTexto(TamProduto) + "'";
            qry += " and   tbp.p500_codigo = '" + escapaTexto(CorProduto) + "'";
            qry += " and   tbp.p502_codigo = '" + escapaTexto(TabPreco) + "'";
            qry += " and   tbp.p503_codigo = g.p503_codigo  ";
            qry += " and   g.p503_codigo = p.p503_codigo ";

            qry += " and   ( (g.P503_IndPorCor = 1 ";
            qry += " and tbp.p500_codigo = '" + escapaTexto(CorProduto) + "' )";
            qry += " or   (g.P503_IndPorCor = 0 ";
            qry += " and tbp.p500_codigo = '" + manager.CoresErr + "' ) ) ";

            if (VariaCor)
            {
                qry += " and   p.p500_codigo = '" + escapaTexto(CorProduto) + "' ";
                qry += " and	cp.p500_codigo = '" + escapaTexto(CorProduto) + "' ";// NECESSARIO POIS CHEGA NESTE PONTO COM S NA TBP.P500_CODIGO MESMO SENDO 01, ESTAVA DANDO ERRO 10.
            }
            else
            {
                qry += " and   p.p500_codigo = '" + manager.CoresErr + "' ";
                qry += " and   p.p501_codTamanho = '" + manager.TamsErr + "' ";
            }

            IDataReader r = manager.GetReader(qry);
            if (r.Read())
            {
                if (VariaCor)
                    PrecoProduto = ((double)(r[0])) / Fatores.DescFinanceiro(Fatores.nRound(manager.valPerCurrency, Fatores.RoundStyle.Best), 100);
                else
                    PrecoProduto = (double)(r[0]);

                PrecoProduto = manager.GetPreco(PrecoProduto);
            }
            else
            {
                // With no row, PrecoProduto keeps whatever it held before this call.
                manager.resultado = "ERR";
                manager.mensagemErro = "10";
            }
            r.Dispose();
            manager.clearResults();
        }

        /// <summary>
        /// Reads from the table code in manager.tabPrecoCusto. The size filter follows
        /// VariaCustoTam instead of being applied twice, as in the price methods.
        /// </summary>
        public void GetCustoProd()
        {
            // Informacao de custo
            // Por enquanto, preco minimo de venda
            string qry = "";

            if (VariaCustoCor)
                qry += "select custoProduto = cp.cotacao ";
            else
                qry += "select custoProduto = tbp.p502_preco ";

            qry += " from " + manager.getNameTable("p504_produtoMedida", manager.storeName) + " as p, ";
            qry += manager.getNameTable("p502_tabelaPreco", manager.storeName) + " as tbp, ";
            qry += manager.getNameTable("p503_grupoTabPreco", manager.storeName) + " as g";

            if (VariaCustoCor)
                qry += ", p500_placaCor as cp ";

            qry += " where p.p504_codigo = '" + escapaTexto(Produto) + "'";
            // When the cost does not vary by size, the manager's TamsErr size code is used instead
            // of TamProduto.
            if (VariaCustoTam)
                qry += " and   p.p501_codTamanho = '" + escapaTexto(TamProduto) + "'";
            else
                qry += " and   p.p501_codTamanho = '" + manager.TamsErr + "'";
            qry += " and   tbp.p500_codigo = '" + escapaTexto(CorProduto) + "'";
            qry += " and   tbp.p502_codigo = '" + manager.tabPrecoCusto + "'";
            qry += " and   tbp.p503_codigo = g.p503_codigo  ";
            qry += " and   g.p503_codigo = p.p503_codigo ";

            qry += " and   ( (g.P503_IndPorCor = 1 ";
            qry += " and tbp.p500_codigo = '" + escapaTexto(CorProduto) + "' ) ";
            qry += " or   (g.P503_IndPorCor = 0 ";
            qry += " and tbp.p500_codigo = '" + manager.CoresErr + "' ) ) ";

            if (VariaCustoCor)
            {
                qry += " and   p.p500_codigo = '" + escapaTexto(CorProduto) + "' ";
                qry += " and  	cp.p500_codigo = '" + escapaTexto(CorProduto) + "' ";//NECESSARIO POIS CHEGA NESTE PONTO COM S NA TBP.P500_CODIGO MESMO SENDO 01, ESTAVA DANDO ERRO 10.
            }
            else
                qry += " and   p.p500_codigo = '" + manager.CoresErr + "' ";


            IDataReader r = manager.GetReader(qry);
            if (r.Read())
            {
                // Both branches read the value unchanged, with no division as in the price
                // methods; manager.GetPreco below is the only adjustment.
                if (VariaCustoCor)
                    CustoProduto = ((double)(r[0])); // Nao precisa passar desconto, pois ja esta em produto
                else
                    CustoProduto = (double)(r[0]);

                CustoProduto = manager.GetPreco(CustoProduto);
            }
            else
            {
                // With no row, CustoProduto keeps its earlier value, and the failure is reported
                // through the manager.
                manager.resultado = "ERR";
                manager.mensagemErro = "10";
            }
            r.Dispose();
            manager.clearResults();
        }

        #region Propriedades

        public string CorProduto
        {
            get { return m_CorProduto; }
            set { m_CorProduto = value; }
        }

        public bool VariaCor
        {
            get { return m_VariaCor; }
            set { m_VariaCor = value; }
        }

        public bool VariaTam
        {
            get { return m_VariaTam; }
            set { m_VariaTam = value; }
        }

        public bool VariaCustoCor
        {
            get { return m_VariaCustoCor; }
            set { m_VariaCustoCor = value; }
        }

        public bool VariaCustoTam
        {
            get { return m_VariaCustoTam; }
            set { m_VariaCustoTam = value; }
        }

        public string DescProd
        {
            get { return m_DescProd; }
            set { m_DescProd = value; }
        }

        public double PrecoProduto
        {
            get { return m_PrecoProduto; }
            set { m_PrecoProduto = value; }
        }

        public double CustoProduto
        {
            get { return m_CustoProduto; }
            set { m_CustoProduto = value; }
        }

        public double DescPrecoItem
        {
            get { return m_DescPrecoItem; }
            set { m_DescPrecoItem = value; }
        }

        /// <summary>
        /// Every lookup sets this first to "", then to the code found, which can also be "" when an
        /// aggregate query matches nothing.
        /// </summary>
        public string Produto
        {
            get { return m_Produto; }
            set { m_Produto = value; }
        }

        /// <summary>
        /// True after verificaInatividadeProduto finds a nonzero flag.
        /// </summary>
        public bool Inativo
        {
            get { return m_Inativo; }
            set { m_Inativo = value; }
        }

        public string GradeProduto
        {
            get { return m_GradeProduto; }
            set { m_GradeProduto = value; }
        }

        public string GrdProduto
        {
            get { return m_GrdProduto; }
            set { m_GrdProduto = value; }
        }

        public string DescCorProd
        {
            get { return m_DescCorProd; }
            set { m_DescCorProd = value; }
        }

        public string Ponteiro
        {
            get { return m_Ponteiro; }
            set { m_Ponteiro = value; }
        }

        public string TamProduto
        {
            get { return m_TamProduto; }
            set { m_TamProduto = value; }
        }

        /// <summary>
        /// Read by GetProdBipado() and GetProdBipadoSydarix().
        /// </summary>
        public string Barra
        {
            get { return m_Barra; }
            set { m_Barra = value; }
        }
        #endregion
    }
}
