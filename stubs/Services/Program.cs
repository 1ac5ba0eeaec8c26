// Development and test stand-in for the outside services the PelriTro library calls: the CRM bonus
// service, the store's local integration service (ASMX), the GoFlash loyalty service, and a licence
// server that always refuses. Usage: mono Services.exe <port> <data.json>. State lives in memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelriTro.Stubs
{
    class Reply
    {
        public int Status;
        public string ContentType, Body, Authorization;

        public static Reply Json(int status, JObject body, string authorization = null) =>
            new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Text(body), Authorization = authorization };

        public static string Text(JToken json) => json.ToString(Newtonsoft.Json.Formatting.None);

        public static Reply Message(int status, string mensagem) => Json(status, new JObject { ["mensagem"] = mensagem });

        public static Reply XmlString(int status, string text) => new Reply
        {
            Status = status,
            ContentType = "text/xml; charset=utf-8",
            Body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">"
                + text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;") + "</string>"
        };
    }

    class Redemption { public string Pedido, Cpf; public decimal Valor; }

    static class Program
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);
        static readonly object Gate = new object();
        static readonly JsonSerializerSettings JsonSettings =
            new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };
        static readonly HashSet<string> crmContracts = new HashSet<string>(), crmTokens = new HashSet<string>();
        static readonly Dictionary<string, JToken> authorizations = new Dictionary<string, JToken>();
        static readonly HashSet<string> localClients = new HashSet<string>();
        static readonly Dictionary<string, string> associations = new Dictionary<string, string>();
        static readonly HashSet<string> goflashContracts = new HashSet<string>(), goflashTokens = new HashSet<string>();
        static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();
        static readonly List<Redemption> redemptions = new List<Redemption>();
        static int redemptionCount;

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: mono Services.exe <port> <data.json>");
                return 2;
            }
            var listener = new HttpListener();
            var prefix = "http://127.0.0.1:" + port + "/";
            try
            {
                Load(JsonConvert.DeserializeObject<JObject>(File.ReadAllText(args[1], Utf8), JsonSettings));
                listener.Prefixes.Add(prefix);
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot start: " + e.Message);
                return 1;
            }
            Console.Out.WriteLine("listening " + prefix);
            Console.Out.Flush();
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        static void Load(JObject data)
        {
            foreach (var c in Items(data, "crm", "contratos")) crmContracts.Add(Str(c));
            foreach (var a in Items(data, "crm", "autorizacoes")) authorizations[Str(a["codigo"])] = a;
            foreach (var c in Items(data, "local", "clientes")) localClients.Add(Str(c["cpf"]) + "\n" + Str(c["telefone"]));
            foreach (var c in Items(data, "goflash", "contratos")) goflashContracts.Add(Str(c));
            foreach (var c in Items(data, "goflash", "clientes")) balances[Str(c["cpf"])] = c["saldo"]?.Value<decimal>() ?? 0m;
        }

        static IEnumerable<JToken> Items(JObject data, string section, string name) =>
            data[section]?[name] as JArray ?? Enumerable.Empty<JToken>();

        static string Str(JToken t) =>
            t == null || t.Type == JTokenType.Null ? "" : t.Type == JTokenType.String ? (string)t : Reply.Text(t);

        static void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Utf8)) body = reader.ReadToEnd();
                lock (Gate) reply = Route(context.Request, body);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                reply = Reply.Message(500, "erro_interno");
            }
            try
            {
                var response = context.Response;
                var bytes = Utf8.GetBytes(reply.Body);
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                if (reply.Authorization != null) response.Headers["Authorization"] = reply.Authorization;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                context.Response.Abort();
            }
        }

        static Reply Route(HttpListenerRequest request, string body)
        {
            var seg = request.Url.AbsolutePath.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            bool get = request.HttpMethod == "GET", post = request.HttpMethod == "POST";

            if (seg[0].Equals("licenca", StringComparison.OrdinalIgnoreCase)) return Reply.Message(403, "licenca_recusada");

            if (get && seg.Length == 8 && string.Join("/", seg.Take(5)) == "api/boostCRM/crm.php/crm/token")
            {
                if (seg[6] == "ref") return CrmSession(seg[5], seg[7]);
                if (seg[6] == "autorizacao") return CrmAuthorization(seg[5], seg[7]);
            }

            if (post && seg.Length == 2 && seg[0] == "V_WSG_baseAison.asmx")
            {
                if (seg[1] == "ConsultaCPFTelefoneCadBoostCRM") return Local(body, ConsultaCpfTelefone);
                if (seg[1] == "AssociacaoCRMBoostPost") return Local(body, Associacao);
            }

            if (seg[0] == "goflash")
            {
                if (get && seg.Length == 3 && seg[1] == "saldo")
                    return IsGoFlashToken(request) ? Saldo(seg[2]) : Reply.Message(401, "token_invalido");
                if (post && seg.Length == 2 && seg[1] == "token") return GoFlashToken(body);
                if (post && seg.Length == 2 && new[] { "resgate", "estorno", "cliente" }.Contains(seg[1]))
                    return IsGoFlashToken(request) ? GoFlash(seg[1], body) : Reply.Message(401, "token_invalido");
            }

            return Reply.Message(404, "rota_desconhecida");
        }

        static string NewToken(string prefix)
        {
            var bytes = new byte[8];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return prefix + string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        static JObject Status(string status, string message) => new JObject { ["status"] = status, ["message"] = message };

        static Reply CrmSession(string token, string contrato)
        {
            if (!crmContracts.Contains(contrato)) return Reply.Json(200, Status("erro", "contrato_invalido"));
            if (!crmTokens.Contains(token)) crmTokens.Add(token = NewToken("CRM"));
            return Reply.Json(200, Status("inicio", "sessao_iniciada"), token);
        }

        static Reply CrmAuthorization(string token, string codigo)
        {
            JToken a;
            if (!crmTokens.Contains(token)) return Reply.Json(200, Status("erro", "token_invalido"));
            if (!authorizations.TryGetValue(codigo, out a)) return Reply.Json(200, Status("erro", "autorizacao_invalida"));
            var detail = new JObject
            {
                ["status"] = "detalhe_autorizacao",
                ["customer_email"] = Str(a["email"]),
                ["opcao"] = new JObject { ["opcao_id"] = Str(a["opcao_id"]), ["descricao"] = Str(a["descricao"]) }
            };
            return Reply.Json(200, detail, token);
        }

        static Reply Local(string body, Func<XmlElement, string> handler)
        {
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try { doc.LoadXml(body); }
            catch (XmlException) { return Reply.XmlString(400, "xml_invalido"); }

            var children = doc.DocumentElement.ChildNodes.OfType<XmlElement>().ToList();
            var signatures = children.Where(e => e.LocalName == "Signature").ToList();
            var fields = children.Where(e => e.LocalName != "Signature").ToList();
            string expected;
            using (var sha = SHA256.Create())
                expected = Convert.ToBase64String(sha.ComputeHash(Utf8.GetBytes(string.Concat(fields.Select(e => e.InnerText)))));
            if (signatures.Count != 1 || signatures[0].InnerText.Trim() != expected) return Reply.XmlString(400, "assinatura_invalida");
            return Reply.XmlString(200, handler(doc.DocumentElement));
        }

        static string Field(XmlElement root, string name) => root[name]?.InnerText.Trim() ?? "";

        static string ConsultaCpfTelefone(XmlElement root)
        {
            var result = localClients.Contains(Field(root, "CPF") + "\n" + Field(root, "TELEVENDEDOR"))
                ? new JObject { ["status"] = "valida_pin", ["pin"] = "0", ["mensagem"] = "Operação concluída!" }
                : new JObject { ["status"] = "erro_processamento", ["pin"] = "1", ["mensagem"] = "cliente_nao_cadastrado" };
            return Reply.Text(result);
        }

        static string Associacao(XmlElement root)
        {
            JToken a;
            var codigo = Field(root, "AUTORIZACAO");
            if (!authorizations.TryGetValue(codigo, out a)) return "NAO_ASSOCIADO 00000000000";
            associations[codigo] = Field(root, "CODCONFAZ");
            return "ASSOCIADO " + Str(a["cpf"]);
        }

        static bool IsGoFlashToken(HttpListenerRequest request) =>
            goflashTokens.Contains((request.Headers["Authorization"] ?? "").Trim());

        static JObject ParseObject(string body)
        {
            try { return JsonConvert.DeserializeObject<JToken>(body, JsonSettings) as JObject; }
            catch (JsonException) { return null; }
        }

        static Reply GoFlashToken(string body)
        {
            var json = ParseObject(body);
            if (json == null) return Reply.Message(400, "requisicao_invalida");
            if (!goflashContracts.Contains(Str(json["contrato"]))) return Reply.Message(401, "contrato_invalido");
            var token = NewToken("GF");
            goflashTokens.Add(token);
            return Reply.Json(200, new JObject { ["token"] = token });
        }

        static Reply Saldo(string cpf)
        {
            decimal saldo;
            if (!balances.TryGetValue(cpf, out saldo)) return Reply.Message(404, "cliente_nao_encontrado");
            return Reply.Json(200, new JObject { ["cpf"] = cpf, ["saldo"] = saldo });
        }

        static Reply GoFlash(string operation, string body)
        {
            var json = ParseObject(body);
            if (json == null) return Reply.Message(400, "requisicao_invalida");
            if (operation == "resgate") return Resgate(Str(json["cpf"]), Str(json["pedido"]), json["valor"]);
            if (operation == "estorno") return Estorno(Str(json["pedido"]));

            var cpf = Str(json["CPF"]);
            if (cpf.Trim() == "") return Reply.Message(400, "cpf_obrigatorio");
            if (!balances.ContainsKey(cpf)) balances[cpf] = 0m;
            return Reply.Json(200, new JObject { ["codigo"] = cpf });
        }

        static bool TryAmount(JToken t, out decimal amount)
        {
            var isNumber = t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float || t.Type == JTokenType.String);
            amount = 0m;
            return isNumber && decimal.TryParse(Str(t), NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
        }

        static Reply Resgate(string cpf, string pedido, JToken valorToken)
        {
            decimal saldo, valor;
            if (!balances.TryGetValue(cpf, out saldo)) return Reply.Message(404, "cliente_nao_encontrado");
            if (!TryAmount(valorToken, out valor) || valor <= 0m) return Reply.Message(400, "valor_invalido");
            if (valor > saldo) return Reply.Message(422, "saldo_insuficiente");

            balances[cpf] = saldo -= valor;
            var id = "RG" + (++redemptionCount).ToString("D6", CultureInfo.InvariantCulture);
            redemptions.Add(new Redemption { Pedido = pedido, Cpf = cpf, Valor = valor });
            return Reply.Json(200, new JObject { ["resgate"] = id, ["saldo"] = saldo });
        }

        static Reply Estorno(string pedido)
        {
            var found = redemptions.Where(r => r.Pedido == pedido).ToList();
            if (found.Count == 0) return Reply.Message(404, "resgate_nao_encontrado");
            foreach (var r in found) balances[r.Cpf] += r.Valor;
            redemptions.RemoveAll(r => r.Pedido == pedido);
            return Reply.Json(200, new JObject { ["estorno"] = found.Sum(r => r.Valor), ["saldo"] = balances[found.Last().Cpf] });
        }
    }
}
