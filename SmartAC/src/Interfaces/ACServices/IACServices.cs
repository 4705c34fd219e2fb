/*
 * Declares the calls that set up and manage AC units: registering this phone, sending Wi-Fi and
 * optional OTA, certificate and provisioning setup to an adapter, and mapping a unit to the user.
 * It also covers listing and deleting mappings, reading the current state, and waiting for
 * provisioning.
 */
using SmartAC.common;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using static SmartAC.Models.ACServices.DeleteAcMappingModel;
using static SmartAC.Models.ACServices.DeviceConfigModel;
using static SmartAC.Models.ACServices.RegisterMobileDeviceModel;
using SmartAC.ViewModels;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SmartAC.Interfaces.ACServices
{
    public interface IACServices
    {
        Task<RegisterMobileDeviceRespObj> RegisterMobileDevice();

        Task<DeviceConfigGetResponse> ConfigureAC(string Ssid, string Password, OTASetup ota_data = null, CERTSetup cert_data = null, PROVISIONSetup prov_data = null);

        Task<Constants.ACRegistrationStatus> MapACToUser(string acdeviceId);

        Task<SolvimexACResponse> GetConsumerACMapping(SolvimexACRequest solvimexACRequest, CancellationTokenSource _policyCTS);

        Task<CurrentACstateResponse> GetCurrentACState(CurrentACstateRequest currentACstateRequest);

        Task<DeleteAcMappingResponse> DeleteACmapping(DeleteAcMappingRequest deleteAcMappingRequest);

        /// <summary>
        /// The defaults are a progress range of 50 to 80 and a timeout of 150000 ms, which is 150
        /// seconds.
        /// </summary>
        Task<bool> IsACProvisioned(string acUniqueID, AdapterProvisioningBasedViewModel viewModel = null, int startProgress = 50, int endProgress = 80, int timeoutms = 150000, bool isOTA = false);

    }
}
