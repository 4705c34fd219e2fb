/*
 * Fetches service items for a country and brand through a shared singleton that tracks one
 * cancellation source for the request in progress. Each new fetch cancels the earlier one before
 * starting. Failures come back as a response with IsSuccess false. A token-expired message
 * triggers one alert and a return to login.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Polly;
using Newtonsoft.Json;

using SmartAC.Models;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.ViewModels;
using SmartAC.Services.ServiceFunctionServices;
using SmartAC.Models.ServiceFunctionModels;

namespace SmartAC.Services.ServiceFunctionServices
{
    class ServiceFunctionManager
    {
        #region Public Properties
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        static ServiceFunctionManager instance;
        public static ServiceFunctionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceFunctionManager();
                }
                return instance;
            }
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Set for each fetch and cleared when it ends, so CancelRequestTask does nothing while no
        /// fetch is running.
        /// </summary>
        CancellationTokenSource _policyCTS;
        #endregion

        #region Constructor

        #endregion

        #region Public Methods

        public void CancelRequestTask()
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
        }

        public async Task<ServiceItemsResponse> GetServiceItems(string countryId, string brandId)
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
            var policyCTS = _policyCTS = Utility.GetTimeoutTokenSource();
            var serviceResponse = new ServiceItemsResponse();
            try
            {
                var cService = new ServiceFunctionServices();
                serviceResponse = await cService.GetServiceItems(countryId, brandId, _policyCTS);
            }
            catch (Exception ex)
            {
                // Any exception leaves the empty response built above, marked as failed.
                serviceResponse.IsSuccess = false;
                // The App.IsTokenExpired flag keeps several failing requests from each showing the
                // alert and reopening login.
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)App.Current).InitializeLoginPage();
                }
            }
            finally
            {
                // A newer fetch keeps its own source.
                if (_policyCTS == policyCTS)
                    _policyCTS = null;
            }
            return serviceResponse;
        }

        #endregion
    }
}
