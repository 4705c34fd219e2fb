// Stand-in for Rg.Plugins.Popup's PopupNavigation: the process-wide stack of open popups.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        PopupNavigation()
        {
        }

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        // Raised after every push or pop, so the phone stand-in can redraw.
        public event EventHandler Changed;

        /// <summary>
        /// The animate flag is ignored. Each method here raises Changed at once and returns a task
        /// that has already finished. Rg.Plugins.Popup's navigation instead waits for the platform
        /// and, when animate is true, for the page's animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(page)));
            }
            if (_stack.Contains(page))
            {
                return Task.FromException(new InvalidOperationException("The page has been pushed already. Pop or remove the page before pushing it again."));
            }
            _stack.Add(page);
            if (page.Parent == null)
            {
                page.Parent = Application.Current;
            }
            ((IPageController)page).SendAppearing();
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                return Task.FromException(new InvalidOperationException("No Page in PopupStack"));
            }
            Remove(_stack[_stack.Count - 1]);
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                return Task.FromException(new InvalidOperationException("No Page in PopupStack"));
            }
            while (_stack.Count > 0)
            {
                Remove(_stack[_stack.Count - 1]);
            }
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null || !_stack.Contains(page))
            {
                return Task.FromException(new InvalidOperationException("The page has not been pushed yet or has been removed already"));
            }
            Remove(page);
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        void Remove(PopupPage page)
        {
            _stack.Remove(page);
            ((IPageController)page).SendDisappearing();
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }
        }
    }
}
