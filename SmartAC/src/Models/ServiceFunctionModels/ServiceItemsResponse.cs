using System.Collections.Generic;
using Newtonsoft.Json;

namespace SmartAC.Models.ServiceFunctionModels
{
    /// <summary>
    /// Reply of the service-item lookups; the items come under the ResObj key.
    /// </summary>
    public class ServiceItemsResponse
    {
        [JsonProperty("ResObj")]
        public List<ServiceItemModel> ServiceItems { get; set; }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public string StatusCode { get; set; }
    }
}
