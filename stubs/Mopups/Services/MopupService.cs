// Stand-in for the Mopups library (not served): the popup stack. A pushed page is shown over the
// current page; the host program reads PopupStack (last = topmost) to show and hit-test it.
using System.Collections.Generic;
using System.Threading.Tasks;
using Mopups.Pages;

namespace Mopups.Services
{
    public class MopupService
    {
        #region Fields

        private readonly List<PopupPage> _PopupStack = new List<PopupPage>();

        #endregion

        #region Properties

        public static MopupService Instance { get; } = new MopupService();

        /// <summary>A copy of the pages shown, bottom first.</summary>
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_PopupStack)
                    return _PopupStack.ToArray();
            }
        }

        #endregion

        #region Methods

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_PopupStack)
                _PopupStack.Add(page);
            return Task.CompletedTask;
        }

        /// <summary>Removes this page from the pages shown.</summary>
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            lock (_PopupStack)
                _PopupStack.Remove(page);
            return Task.CompletedTask;
        }

        /// <summary>Removes every page shown; nothing happens when none is.</summary>
        public Task PopAllAsync(bool animate = true)
        {
            lock (_PopupStack)
                _PopupStack.Clear();
            return Task.CompletedTask;
        }

        #endregion
    }
}
