using System.Collections.Generic;
using Newtonsoft.Json;

namespace SmartAC.Models.MessageServices
{
    /// <summary>
    /// Reply of the CMS item lookups; the items come under the ResObj key.
    /// </summary>
    public class CmsItemsResponse
    {
        [JsonProperty("ResObj")]
        public List<SqliteItemModel> CmsItems { get; set; }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public string StatusCode { get; set; }
    }
}
