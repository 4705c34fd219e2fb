/*
 * Contract for fetching a consumer's regular or Estia program settings by consumer ID, and for
 * posting program settings for a group list or for a single air conditioner.
 */
using SmartAC.Models.SchedulerModels;
using SmartAC.Models.SchedulerModels.ResponseModel;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SmartAC.Services.SchedulerServices
{
    public interface ISchedulerService
    {
        Task<ConsumerProgramSetting> GetConsumerProgramSettingsAsync(string consumerId);

        Task<ConsumerProgramSetting> GetConsumerEstiaProgramSettingsAsync(string consumerId);

        /// <summary>
        /// Both post methods return a PostBaseResponse.
        /// </summary>
        Task<PostBaseResponse> PostGroupProgramSettingsAsync(List<AcGroupProgramSettings> groupList);

        Task<PostBaseResponse> PostAcProgramSettingAsync(AcProgramSetting acProgram);

    }
}
