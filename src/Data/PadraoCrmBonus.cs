/*
 * Carries a CRM bonus result for a branch and customer: status, message and customer data mapped
 * from JSON, plus bonus and authorization details.
 */
using PelriTro.CRMBonus;
using Newtonsoft.Json;

namespace PelriTro.Data
{
    public class PadraoCRMBonus
    {
        [JsonProperty("filial")]
        public string Filial { get; set; }

        [JsonProperty("status")]
        public bool Status { get; set; }

        [JsonProperty("message")]
        public string  Message { get; set; }

        [JsonProperty("customerCRM")]
        public CustomerCRM CustomerCRM { get; set; }

        /// <summary>
        /// These properties have no JsonProperty attribute, so Json.NET matches them by their
        /// property names.
        /// </summary>
        public string Authorization { get; set; }
        public string Cod_autorizacao { get; set; }
        public string Customer_CPF { get; set; }
        public string Customer_Email { get; set; }
        public string BonusId { get; set; }
        public string BonusName { get; set; }
        public string BonusDescription { get; set; }
        public bool CRMBonusValidated { get; set; }
    }
}
