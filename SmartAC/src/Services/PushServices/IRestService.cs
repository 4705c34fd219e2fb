/*
 * Assembly-internal contract for fetching push maintenance and push information lists
 * asynchronously as PushItemModel items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SmartAC.Models.PushServices;

namespace SmartAC.Services.PushServices
{
    interface IRestService
    {
        Task<List<PushItemModel>> GetPushMaintenanceAsync();
        Task<List<PushItemModel>> GetPushInformationAsync();
    }
}
