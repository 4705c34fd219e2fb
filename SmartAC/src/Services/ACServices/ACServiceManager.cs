/*
 * Sends AC mapping requests through one shared instance, whose getter also creates the static
 * ACDeviceServices that does the work. A mapping request first cancels the previous mapping
 * request's token source and then stores a new timeout source, so only the newest such call keeps
 * a live token. The count request passes no token source at all.
 */
using SmartAC.common;
using SmartAC.Models.ACServices;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using SmartAC.Services.RESTServices;
using SmartAC.Helper;

namespace SmartAC.Services.ACServices
{
    internal class ACServiceManager
    {
        static ACServiceManager instance;
        /// <summary>
        /// Assigned only inside the Instance getter, so an object built with the public constructor
        /// reaches a null field until Instance has been read once.
        /// </summary>
        static ACDeviceServices aCDeviceServices;
        CancellationTokenSource _policyCTS;
        public static ACServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ACServiceManager();
                    aCDeviceServices = new ACDeviceServices();
                }
                return instance;
            }
        }
        
        public ACServiceManager()
        {
            
        }

        public void CancelRequestTask()
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
        }
        public async Task<SolvimexACResponse> GetConsumerACMapping(SolvimexACRequest solvimexACRequest)
        {
            // Cancelling before replacing cuts off a mapping request that is still awaiting its
            // reply as soon as a newer one begins.
            CancelRequestTask();
            _policyCTS = Utility.GetTimeoutTokenSource();
            return await aCDeviceServices.GetConsumerACMapping(solvimexACRequest, _policyCTS);
        }

        public async Task<ACCountResponse> GetConsumerACMappingCount(SolvimexACRequest solvimexACRequest)
        {
            return await aCDeviceServices.GetConsumerACMappingCount(solvimexACRequest);
        }
    }
}
