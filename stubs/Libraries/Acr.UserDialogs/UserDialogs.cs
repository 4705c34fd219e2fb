// Stand-in for Acr.UserDialogs: the dialog members the app calls; the phone (stubs/Host) sets the implementation.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }

    /// <summary>
    /// Only these members exist here; the library's IUserDialogs also has prompts, date pickers and
    /// progress dialogs, and its MaskType more values than Black.
    /// </summary>
    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);

        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        void Toast(string message, TimeSpan? dismissTimer = null);
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }
    }

    public enum MaskType
    {
        Black
    }
}
