// Stand-in for the phone's dialogs (Acr.UserDialogs and Page.DisplayAlert/ActionSheet): pending on the screen, answered by typing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    sealed class Dialog
    {
        public string Kind;
        public string Title;
        public string Message;
        public List<string> Buttons;
        public Action<string> Answer;
    }

    sealed class Dialogs : IUserDialogs
    {
        readonly Phone _phone;
        readonly List<Dialog> _pending = new List<Dialog>();
        string _loading;
        (string Text, DateTime Until) _toast;

        public Dialogs(Phone phone)
        {
            _phone = phone;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                Open("alert", a.Title, a.Message, new[] { a.Accept, a.Cancel }, text => a.SetResult(a.Accept != null && text == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                Open("action sheet", a.Title, null, a.Buttons.Concat(new[] { a.Destruction, a.Cancel }), a.SetResult));
        }

        public bool HasPending
        {
            get
            {
                lock (_pending)
                {
                    return _pending.Count > 0;
                }
            }
        }

        public void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        public void Answer(string text)
        {
            Dialog dialog;
            string button;
            lock (_pending)
            {
                dialog = _pending.LastOrDefault();
                button = dialog?.Buttons.FirstOrDefault(b => string.Equals(b, text.Trim(), StringComparison.OrdinalIgnoreCase));
                if (button != null)
                {
                    _pending.Remove(dialog);
                }
            }
            if (dialog == null)
            {
                _phone.Print("no dialog is open");
            }
            else if (button == null)
            {
                _phone.Print($"the {dialog.Kind} has no button \"{text}\": {string.Join(" | ", dialog.Buttons)}");
            }
            else
            {
                dialog.Answer(button);
            }
        }

        public void Describe(StringBuilder screen)
        {
            lock (_pending)
            {
                if (_loading != null)
                {
                    screen.AppendLine($"... loading: {_loading}");
                }
                if (_toast.Text != null && DateTime.UtcNow < _toast.Until)
                {
                    screen.AppendLine($"... toast: {_toast.Text}");
                }
                foreach (var dialog in _pending)
                {
                    screen.AppendLine($"*** {dialog.Kind}: {dialog.Title}");
                    if (!string.IsNullOrEmpty(dialog.Message))
                    {
                        screen.AppendLine("    " + dialog.Message.Replace("\n", "\n    "));
                    }
                    screen.AppendLine("    buttons: " + string.Join(" | ", dialog.Buttons));
                }
            }
        }

        void Open(string kind, string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            var dialog = new Dialog
            {
                Kind = kind,
                Title = title,
                Message = message,
                Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).Distinct().ToList(),
                Answer = answer,
            };
            lock (_pending)
            {
                _pending.Add(dialog);
            }
            _phone.Changed();
        }

        Task<T> Show<T>(string kind, string title, string message, IEnumerable<string> buttons, Func<string, T> result)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Open(kind, title, message, buttons, text => done.TrySetResult(result(text)));
            return done.Task;
        }

        public void Alert(string message, string title = null, string okText = null) =>
            Open("alert", title, message, new[] { okText ?? "OK" }, _ => { });

        /// <summary>
        /// cancelToken is ignored, so the task ends only on a typed answer; Acr.UserDialogs
        /// dismisses the dialog and cancels the task when the token is cancelled.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            Show("alert", title, message, new[] { okText ?? "OK" }, _ => true);

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) =>
            ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);

        /// <summary>
        /// As in AlertAsync and ActionSheetAsync, cancelToken is ignored here.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var ok = okText ?? "OK";
            return Show("confirm", title, message, new[] { ok, cancelText ?? "Cancel" }, text => text == ok);
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) =>
            Show("action sheet", title, null, buttons.Concat(new[] { destructive, cancel }), text => text);

        /// <summary>
        /// onCancel, cancelText and maskType are ignored, so no cancel button appears and onCancel
        /// is never called, while Acr.UserDialogs offers a cancel button when onCancel is given.
        /// </summary>
        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
            {
                ShowLoading(title, maskType);
            }
            return new Hide(this);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (_pending)
            {
                _loading = title ?? "";
            }
            _phone.Print($"[loading] {title}");
            _phone.Changed();
        }

        public void HideLoading()
        {
            lock (_pending)
            {
                if (_loading == null)
                {
                    return;
                }
                _loading = null;
            }
            _phone.Print("[loading done]");
            _phone.Changed();
        }

        public void Toast(string message, TimeSpan? dismissTimer = null)
        {
            lock (_pending)
            {
                _toast = (message, DateTime.UtcNow + (dismissTimer ?? TimeSpan.FromSeconds(3)));
            }
            _phone.Print($"[toast] {message}");
            _phone.Changed();
        }

        sealed class Hide : IDisposable
        {
            readonly Dialogs _dialogs;

            public Hide(Dialogs dialogs)
            {
                _dialogs = dialogs;
            }

            public void Dispose() => _dialogs.HideLoading();
        }
    }
}
