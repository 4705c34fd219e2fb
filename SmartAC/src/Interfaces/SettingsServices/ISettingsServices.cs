/*
 * Declares the settings calls: listing time zones by country ID, fetching a consumer's settings by
 * consumer ID, and saving settings.
 */
using System.Threading.Tasks;
using static SmartAC.Models.Userservices.UserSettingsModel;

namespace SmartAC.Interfaces.SettingsServices
{
    public interface ISettingsServices
    {
        Task<GetTimeZoneListResponse> GetTimeZoneList(string countryId);

        Task<GetConsumerSettingResponse> GetConsumerSetting(string consumerId);

        Task<SaveConsumerSettingsResponse> SaveUserSettings(SaveConsumerSettingsRequest userSettingsReqObj);
    }
}
