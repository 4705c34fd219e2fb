using System;
using System.Threading;
using System.Threading.Tasks;
using SmartAC.Helper;
using SmartAC.Models.MessageServices;
using SmartAC.Resx;
using SmartAC.ViewModels;

namespace SmartAC.Services.CmsServices
{
    /// <summary>
    /// Fetches the CMS messages for a country and brand into the local store, one fetch at a time.
    /// </summary>
    class CmsServiceManager
    {
        #region Public Properties
        static CmsServiceManager instance;
        public static CmsServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CmsServiceManager();
                }
                return instance;
            }
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Set for each fetch and cleared when it ends.
        /// </summary>
        CancellationTokenSource _policyCTS;
        #endregion

        #region Public Methods

        public void CancelRequestTask()
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
        }

        /// <summary>
        /// Stores the fetched items (keeping the read mark of those already stored) and returns the
        /// number of unread items in the store.
        /// </summary>
        public async Task<int> GetCmsItems(string countryId, string brandId)
        {
            if (_policyCTS != null)
            {
                _policyCTS.Cancel();
            }
            var policyCTS = _policyCTS = Utility.GetTimeoutTokenSource();
            try
            {
                var cService = new CmsServices();
                CmsItemsResponse response = await cService.GetCmsItems(countryId, brandId, policyCTS);
                if (response != null && response.IsSuccess && response.CmsItems != null)
                {
                    foreach (SqliteItemModel item in response.CmsItems)
                    {
                        await App.CmsDatabase.SaveFetchedItemAsync(item);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(ex.Message) && ex.Message.Contains(AppResources.TokenExpired) && !App.IsTokenExpired)
                {
                    BasePageModel.ShowAlert(ex.Message);
                    App.IsTokenExpired = true;
                    ((App)App.Current).InitializeLoginPage();
                }
                else
                {
                    Utility.HandleExceptionWithoutAlert(ex);
                }
            }
            finally
            {
                if (_policyCTS == policyCTS)
                    _policyCTS = null;
            }
            return await App.CmsDatabase.CountUnreadItemsAsync();
        }

        #endregion
    }
}
