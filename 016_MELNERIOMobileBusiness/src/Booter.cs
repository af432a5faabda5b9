using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Boots the app's data on a worker thread: preferences read and counted, spots, zones and
    /// favourites from the cache, or from the server when the cache is empty (retrying, with the
    /// no-connection events, while it is unreachable), default favourite, FID migration. Then it
    /// runs the actions queued with LaunchActionWhenStarted on their dispatchers, and refreshes the
    /// lists from the server when they came from the cache.
    /// </summary>
    public class Booter
    {
        #region Events
        public event Action PreferencesLoaded;
        public event Action DisplayNoConnectionRequested;
        public event Action HideNoConnectionRequested;
        #endregion

        #region Fields
        /// <summary>
        /// Wait between two tries of the server while it is unreachable.
        /// </summary>
        static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(3);

        List<(Action, Action<Action>)> _ActionsWhenStarted = new List<(Action, Action<Action>)>();
        bool _IsStarted;
        #endregion

        #region Methods
        public Task Start()
        {
            return Task.Run(Boot);
        }

        /// <summary>
        /// Runs action through dispatcher once the boot is done, at once when it already is.
        /// </summary>
        public void LaunchActionWhenStarted(Action action, Action<Action> dispatcher)
        {
            lock (_ActionsWhenStarted)
            {
                if (!_IsStarted)
                {
                    _ActionsWhenStarted.Add((action, dispatcher));
                    return;
                }
            }
            dispatcher(action);
        }

        void Boot()
        {
            using (new FunctionLogger("Booter.Boot"))
            {
                Magma.LoadPreferencesFromCacheAndIncrement();
                PreferencesLoaded?.Invoke();

                bool fromCache = Magma.LoadSpotsAndZonesFromCache();
                if (fromCache)
                {
                    Magma.LoadFavoritesFromCache();
                    Magma.MigrateSurfSpotToNewVersionIfNecessary();
                }
                else
                {
                    bool noConnectionShown = false;
                    // Raised at each failed try, so a page that subscribes late still shows it.
                    while (!Magma.UpdateFromInternet())
                    {
                        DisplayNoConnectionRequested?.Invoke();
                        noConnectionShown = true;
                        Thread.Sleep(RetryDelay);
                    }
                    if (noConnectionShown)
                        HideNoConnectionRequested?.Invoke();
                }
                Magma.SetDefaultFavoriteIfNecessary();

                List<(Action, Action<Action>)> actions;
                lock (_ActionsWhenStarted)
                {
                    _IsStarted = true;
                    actions = new List<(Action, Action<Action>)>(_ActionsWhenStarted);
                    _ActionsWhenStarted.Clear();
                }
                foreach (var (action, dispatcher) in actions)
                    dispatcher(action);

                if (fromCache)
                    Magma.UpdateFromInternet();
            }
        }
        #endregion
    }
}
