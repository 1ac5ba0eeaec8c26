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
    }
}
