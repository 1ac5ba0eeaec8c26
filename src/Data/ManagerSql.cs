/*
 * Collects, as static members, the SQL texts for logins and parameters, clients, products, orders,
 * stock, pre-sales, shipping manifests and drop-down lists. Each ManagerSql pairs text that uses
 * @p0, @p1 ... with any values fixed when it was built. Args returns a new list with those fixed
 * values first and the caller's values after them, so for a lookup list built with a table name,
 * that name is always @p0. The static readonly instances are shared by every caller, and Args
 * copies their fixed values rather than changing them.
 */
using System.Collections;

namespace PelriTro.Data
{
    /// <summary>
    /// A query of the Manager's helpers: SQL text with @p0, @p1 ... and the values it carries; the
    /// helpers bind those values, then the caller's, in order.
    /// </summary>
    public class ManagerSql
    {
        private string m_Text;
        private object[] m_Args;

        public ManagerSql(string pText, params object[] pArgs)
        {
            m_Text = pText;
            m_Args = pArgs;
        }

        public string Text
        {
            get { return m_Text; }
        }

        public ArrayList Args(ArrayList pArgs)
        {
            // Copies m_Args, so adding the caller's values never alters a shared instance. For
            // example, ListState.Args(null) gives just "UF", while GetStoredUser("x").Args(list)
            // gives "x" followed by the list's items.
            ArrayList args = new ArrayList(m_Args);
            if (pArgs != null)
                args.AddRange(pArgs);
            return args;
        }

        #region Login and parameters

        public static ManagerSql GetStoredUser(string user)
        {
            // Unlike the static fields, this is built per call, so the login travels with the
            // query as @p0.
            return new ManagerSql("SELECT * FROM USUARIO WHERE login = @p0", user);
        }

        public static ManagerSql GetPermissoes(string login)
        {
            return new ManagerSql("SELECT cod_permissao FROM USUARIO_PERMISSAO WHERE login = @p0", login);
        }

        /// <summary>
        /// Yields the login only when login, store and password all match and the user has gerente
        /// = 1; otherwise it returns no row.
        /// </summary>
        public static readonly ManagerSql ValidaGerente = new ManagerSql("SELECT login FROM USUARIO WHERE login = @p0 AND codigo_loja = @p1 AND senha = @p2 AND gerente = 1");
        public static readonly ManagerSql GetParametros = new ManagerSql("SELECT cod_param AS CodParam, val_param AS ValParam FROM ADMPARAM");
        public static readonly ManagerSql GetSqlParamns = new ManagerSql("SELECT val_param FROM ADMPARAM WHERE cod_param = @p0");
        public static readonly ManagerSql UpdateParam = new ManagerSql("UPDATE ADMPARAM SET val_param = @p1 WHERE cod_param = @p0");
        public static readonly ManagerSql GetCnpjLoja = new ManagerSql("SELECT cnpj FROM LOJA WHERE codigo_loja = @p0");
        public static readonly ManagerSql GetTabelasPreco = new ManagerSql("SELECT codigo_loja, tab_preco, desc_tab_preco FROM LOJA ORDER BY codigo_loja");

        #endregion

        #region Clients and products

        /// <summary>
        /// Finds the client whose code is stored under CLIENTE_PADRAO in ADMPARAM, and returns no
        /// rows when that parameter is missing.
        /// </summary>
        public static readonly ManagerSql GetConsumidor = new ManagerSql("SELECT * FROM SA1 WHERE A1_COD = (SELECT val_param FROM ADMPARAM WHERE cod_param = 'CLIENTE_PADRAO')");
        public static readonly ManagerSql GetCliente = new ManagerSql("SELECT * FROM SA1 WHERE A1_COD = @p0");
        public static readonly ManagerSql GetClienteLoja = new ManagerSql("SELECT * FROM SA1 WHERE A1_COD = @p0 AND A1_LOJA = @p1");
        public static readonly ManagerSql GetInatividadeProduto = new ManagerSql("SELECT p504_inativo FROM p504_produtoMedida WHERE p504_codigo = @p0");
        public static readonly ManagerSql GetPromocao = new ManagerSql("SELECT codigo, percentual FROM PROMOCAO WHERE produto = @p0 AND filial = @p1 AND data_ini <= @p2 AND data_fim >= @p2");
        public static readonly ManagerSql GetPrecoEspecial = new ManagerSql("SELECT E.validade, Z.ZB1_DATA FROM PRECO_ESPECIAL E LEFT JOIN ZB1 Z ON Z.ZB1_NUM = @p2 WHERE E.cliente = @p0 AND E.produto = @p1");

        #endregion

        #region Orders

        /// <summary>
        /// Numbers are cast to INT, so after "9" and "10" the next number is 11. A branch with no
        /// orders starts at 1.
        /// </summary>
        public static readonly ManagerSql GetNextPedido = new ManagerSql("SELECT COALESCE(MAX(CAST(ZB1_NUM AS INT)), 0) + 1 FROM ZB1 WHERE ZB1_FILIAL = @p0");
        public static readonly ManagerSql InsertPedido = new ManagerSql("INSERT INTO ZB1 (ZB1_FILIAL, ZB1_NUM, ZB1_DATA, ZB1_CLIENTE, ZB1_LOJA, ZB1_CLIDSC, ZB1_CODVEN, ZB1_VENDA," +
            " ZB1_PED, ZB1_TIPO, ZB1_BOLETA, ZB1_IMPRESSO, ZB1_CONDPAG, ZB1_ENTREGA, ZB1_STATUS, ZB1_QTDE, ZB1_VALOR, ZB1_QTDTROCA, ZB1_VALTROCA, ZB1_DESCONTO)" +
            " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, (SELECT nome FROM VENDEDOR WHERE codigo = @p6), @p7, @p8, @p9, @p10, @p11, @p2, 'A', 0, 0, 0, 0, 0)");
        public static readonly ManagerSql GetPedido = new ManagerSql("SELECT * FROM ZB1 WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1");
        public static readonly ManagerSql GetDataPedido = new ManagerSql("SELECT ZB1_DATA FROM ZB1 WHERE ZB1_NUM = @p0");
        /// <summary>
        /// Returns every order's seller with the highest numeric order first, so the latest seller
        /// is the first row.
        /// </summary>
        public static readonly ManagerSql GetUltimoVendedor = new ManagerSql("SELECT ZB1_CODVEN FROM ZB1 WHERE ZB1_FILIAL = @p0 ORDER BY CAST(ZB1_NUM AS INT) DESC");
        public static readonly ManagerSql UpdateStatusPedido = new ManagerSql("UPDATE ZB1 SET ZB1_STATUS = @p2 WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1");
        /// <summary>
        /// Skips orders already marked 'C', so a second cancel changes no rows and keeps the first
        /// value in ZB1_GERENTE.
        /// </summary>
        public static readonly ManagerSql CancelaPedido = new ManagerSql("UPDATE ZB1 SET ZB1_STATUS = 'C', ZB1_GERENTE = @p2 WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1 AND ZB1_STATUS <> 'C'");
        public static readonly ManagerSql UpdateTotPedido = new ManagerSql("UPDATE ZB1 SET ZB1_QTDE = @p2, ZB1_VALOR = @p3, ZB1_QTDTROCA = @p4, ZB1_VALTROCA = @p5, ZB1_DESCONTO = @p6" +
            " WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1");
        public static readonly ManagerSql GetItensPedido = new ManagerSql("SELECT * FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND K7_STATUS <> 'CA' ORDER BY CAST(K7_ITEM AS INT)");
        /// <summary>
        /// Unlike GetItensPedido, this also returns a cancelled line.
        /// </summary>
        public static readonly ManagerSql GetItemPedido = new ManagerSql("SELECT * FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND CAST(K7_ITEM AS INT) = CAST(@p2 AS INT)");
        /// <summary>
        /// Returns one row per K7_NATUREZA, with cancelled lines left out.
        /// </summary>
        public static readonly ManagerSql GetTotaisPedido = new ManagerSql("SELECT K7_NATUREZA, SUM(K7_QUANT) AS QTDE, SUM(K7_VALOR) AS VALOR FROM SK7" +
            " WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND K7_STATUS <> 'CA' GROUP BY K7_NATUREZA");
        public static readonly ManagerSql GetEstoque = new ManagerSql("SELECT COALESCE(SUM(qtde), 0) FROM ESTOQUE WHERE loja = @p0 AND produto = @p1 AND cor = @p2 AND tam = @p3");
        public static readonly ManagerSql GetReservado = new ManagerSql("SELECT COALESCE(SUM(K7_QUANT), 0) FROM SK7 JOIN ZB1 ON ZB1_FILIAL = K7_FILIAL AND ZB1_NUM = K7_NUM" +
            " WHERE ZB1_STATUS IN ('A', 'P') AND K7_STATUS <> 'CA' AND K7_NATUREZA <> '2'" +
            " AND K7_FILIAL = @p0 AND K7_PRODUTO = @p1 AND K7_COR = @p2 AND K7_TAM = @p3 AND K7_NUM <> @p4");
        public static readonly ManagerSql MovimentaEstoque = new ManagerSql("UPDATE ESTOQUE SET qtde = qtde + @p2 * COALESCE((SELECT SUM(CASE WHEN K7_NATUREZA = '2' THEN -K7_QUANT ELSE K7_QUANT END)" +
            " FROM SK7 WHERE K7_FILIAL = @p0 AND K7_NUM = @p1 AND K7_STATUS <> 'CA' AND K7_PRODUTO = ESTOQUE.produto AND K7_COR = ESTOQUE.cor AND K7_TAM = ESTOQUE.tam), 0)" +
            " WHERE loja = @p0");
        /// <summary>
        /// Numbers are taken across all branches, unlike GetNextPedido.
        /// </summary>
        public static readonly ManagerSql GetNextPreVenda = new ManagerSql("SELECT COALESCE(MAX(CAST(numero AS INT)), 0) + 1 FROM PREVENDA");
        public static readonly ManagerSql InsertPreVenda = new ManagerSql("INSERT INTO PREVENDA (numero, filial, pedido, vendedor, cliente, cliente_nome, data)" +
            " SELECT @p2, ZB1_FILIAL, ZB1_NUM, ZB1_CODVEN, ZB1_CLIENTE, ZB1_CLIDSC, ZB1_DATA FROM ZB1 WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1;" +
            " UPDATE ZB1 SET ZB1_STATUS = 'P', ZB1_PREVENDA = @p2 WHERE ZB1_FILIAL = @p0 AND ZB1_NUM = @p1");

        #endregion

        #region Shipping manifests

        public static readonly ManagerSql GetNextRomaneio = new ManagerSql("SELECT COALESCE(MAX(romaneio_entrega_id), 0) + 1 FROM ROMANEIO");
        public static readonly ManagerSql InsertRomaneio = new ManagerSql("INSERT INTO ROMANEIO (romaneio_entrega_id, filial_origem, filial_destino, responsavel, status, data_inclusao)" +
            " VALUES (@p0, @p1, @p2, @p3, 'A', @p4)");
        public static readonly ManagerSql UpdateStatusRomaneio = new ManagerSql("UPDATE ROMANEIO SET status = @p2 WHERE romaneio_entrega_id = @p0 AND status = @p1");
        public static readonly ManagerSql GetRomaneiosAbertos = new ManagerSql("SELECT * FROM ROMANEIO WHERE status = 'A' AND filial_origem = @p0");
        public static readonly ManagerSql GetRomaneiosFechados = new ManagerSql("SELECT * FROM ROMANEIO WHERE status = 'F' AND (@p0 IS NULL OR romaneio_entrega_id = @p0)");
        public static readonly ManagerSql GetItemRomaneio = new ManagerSql("SELECT * FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = @p0 AND item = @p1");
        public static readonly ManagerSql GetItemRomaneioProduto = new ManagerSql("SELECT item FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = @p0 AND produto = @p1" +
            " AND cor = @p2 AND tam = @p3 AND tipo = @p4 AND status <> 'CA'");
        public static readonly ManagerSql GetNextItemRomaneio = new ManagerSql("SELECT COALESCE(MAX(item), 0) + 1 FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = @p0");
        /// <summary>
        /// Takes eight values; desconto starts at 0 and status at 'A'.
        /// </summary>
        public static readonly ManagerSql InsertItemRomaneio = new ManagerSql("INSERT INTO ROMANEIO_ITEM (romaneio_entrega_id, item, produto, cor, tam, qtde, preco, desconto, tipo, status)" +
            " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 0, @p7, 'A')");
        public static readonly ManagerSql SomaItemRomaneio = new ManagerSql("UPDATE ROMANEIO_ITEM SET qtde = qtde + @p2 WHERE romaneio_entrega_id = @p0 AND item = @p1");
        public static readonly ManagerSql UpdateItemRomaneio = new ManagerSql("UPDATE ROMANEIO_ITEM SET qtde = @p2, preco = @p3, desconto = @p4 WHERE romaneio_entrega_id = @p0 AND item = @p1");
        public static readonly ManagerSql CancelItemRomaneio = new ManagerSql("UPDATE ROMANEIO_ITEM SET status = 'CA' WHERE romaneio_entrega_id = @p0 AND item = @p1");
        /// <summary>
        /// Deletes every line with that product, cor and tam in the manifest, whatever its item
        /// number or status.
        /// </summary>
        public static readonly ManagerSql RemoveItemRomaneio = new ManagerSql("DELETE FROM ROMANEIO_ITEM WHERE romaneio_entrega_id = @p0 AND produto = @p1 AND cor = @p2 AND tam = @p3");

        #endregion

        #region Drop-down lists

        public static ManagerSql ListItemsStoreSalers(bool customer)
        {
            // The store is the ADMPARAM value LOJA, and customer adds the atende_cliente = 1
            // filter. Nothing is bound.
            return new ManagerSql("SELECT nome AS Nome, codigo AS texto FROM VENDEDOR WHERE codigo_loja = (SELECT val_param FROM ADMPARAM WHERE cod_param = 'LOJA')" +
                (customer ? " AND atende_cliente = 1" : "") + " ORDER BY nome");
        }

        public static ManagerSql GetListCoins()
        {
            return GetListLookupOf("MOEDA");
        }

        public static ManagerSql GetListStores(bool ativas)
        {
            return new ManagerSql("SELECT nome AS Nome, codigo_loja AS texto FROM LOJA" + (ativas ? " WHERE ativa = 1" : "") + " ORDER BY codigo_loja");
        }

        private static ManagerSql GetListLookupOf(string tabela)
        {
            // The table name is carried as @p0, so Args supplies it even when the caller passes no
            // values.
            return new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM LOOKUP WHERE tabela = @p0 ORDER BY codigo", tabela);
        }

        public static readonly ManagerSql ListClient = new ManagerSql("SELECT A1_CGC AS cgc_cpf, A1_NOME AS razao_social FROM SA1 ORDER BY A1_NOME");
        public static readonly ManagerSql ListSalers = new ManagerSql("SELECT nome AS Nome, codigo AS texto FROM VENDEDOR WHERE @p0 = '' OR gerente = 1 ORDER BY nome");
        public static readonly ManagerSql ListVendedoresTodasFiliais = new ManagerSql("SELECT nome AS Nome, codigo AS texto FROM VENDEDOR ORDER BY nome");
        public static readonly ManagerSql ListRomaneio = new ManagerSql("SELECT romaneio_entrega_id, data_inclusao, filial_destino AS Destino FROM ROMANEIO" +
            " WHERE status <> 'C' ORDER BY romaneio_entrega_id");
        public static readonly ManagerSql ListPreVendasVendedor = new ManagerSql("SELECT cliente_nome AS Nome, numero AS texto, PREVENDA.* FROM PREVENDA" +
            " WHERE (@p0 IS NULL OR vendedor = @p0) AND (@p1 IS NULL OR data >= @p1) AND (@p2 IS NULL OR data <= @p2) ORDER BY numero");
        public static readonly ManagerSql ListPreVendaComClient = new ManagerSql("SELECT * FROM PREVENDA WHERE cliente = @p0 ORDER BY numero");
        public static readonly ManagerSql ListPreVendaSemClient = new ManagerSql("SELECT * FROM PREVENDA WHERE cliente IS NULL OR cliente = '' ORDER BY numero");
        public static readonly ManagerSql GetInfoProduct = new ManagerSql("SELECT DISTINCT p.p504_descricao AS Nome, p.p504_codigo AS texto FROM p504_produtoMedida p" +
            " JOIN p502_tabelapreco t ON t.p503_codigo = p.p503_codigo AND t.p502_codigo = @p2" +
            " WHERE p.p504_descricao LIKE @p0 AND (@p1 IS NULL OR p.p500_codigo = @p1) AND (@p3 = 'true' OR p.p504_inativo = 0) ORDER BY p.p504_descricao");
        public static readonly ManagerSql GetBanks = new ManagerSql("SELECT descricao AS nome_banco, codigo AS text FROM LOOKUP WHERE tabela = 'BANCO' ORDER BY codigo");
        public static readonly ManagerSql GetPaymentTerms = new ManagerSql("SELECT p060_descricao AS Nome, P060_COND_PAGAMENTO AS texto FROM p060_condpagto WHERE p060_ativo = 1 ORDER BY P060_COND_PAGAMENTO");
        public static readonly ManagerSql GetPaymentTermsConfig = new ManagerSql("SELECT p060_descricao AS Nome, P060_COND_PAGAMENTO AS texto FROM p060_condpagto ORDER BY P060_COND_PAGAMENTO");
        public static readonly ManagerSql GetPaymentTermsEnjoy = new ManagerSql("SELECT p060_descricao AS Nome, P060_COND_PAGAMENTO AS texto FROM p060_condpagto WHERE p060_enjoy = 1 ORDER BY P060_COND_PAGAMENTO");
        public static readonly ManagerSql GetPayments = new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM FORMA_PAGAMENTO WHERE ativo = 1 ORDER BY codigo");
        public static readonly ManagerSql GetPaymentsConfig = new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM FORMA_PAGAMENTO ORDER BY codigo");
        public static readonly ManagerSql GetPaymentsEnjoy = new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM FORMA_PAGAMENTO WHERE enjoy = 1 ORDER BY codigo");
        public static readonly ManagerSql GetAdminCards = new ManagerSql("SELECT nome AS Nome, codigo AS texto FROM ADMCARTAO WHERE credito = @p0 ORDER BY codigo");
        public static readonly ManagerSql GetAdminCardsConfig = new ManagerSql("SELECT nome AS Nome, codigo AS texto FROM ADMCARTAO WHERE credito = @p0 AND prazo = @p1 ORDER BY codigo");
        public static readonly ManagerSql GetListOperations = new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM ADMTABOP ORDER BY codigo");
        public static readonly ManagerSql ListTypeCustomer = GetListLookupOf("TIPOCLI");
        public static readonly ManagerSql ListTypeCustomerCode = new ManagerSql("SELECT codigo, descricao FROM LOOKUP WHERE tabela = 'TIPOCLI' ORDER BY codigo");
        public static readonly ManagerSql GetListLookup = new ManagerSql("SELECT descricao AS Nome, codigo AS texto FROM LOOKUP WHERE tabela = @p0 ORDER BY codigo");
        public static readonly ManagerSql ListState = GetListLookupOf("UF");
        public static readonly ManagerSql GetPeriodo = GetListLookupOf("PERIODO");
        public static readonly ManagerSql Get_Filiais = new ManagerSql("SELECT A1_NOME AS Nome, A1_FILIAL AS texto FROM FILIAIS ORDER BY A1_FILIAL");

        #endregion
    }
}
