/*
 * Declares a disposable coordinator contract. It is started asynchronously, takes whitelist edits
 * of process names, a startup auto-apply switch and page visibility, and publishes
 * AMDX3DCCDStateSnapshot values through GetLatestSnapshot and the SnapshotUpdated event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace torveNex.App.Common.AMDX3DCCD
{
    public interface IAMDX3DCCDCoordinator : IDisposable
    {
        Task StartAsync();
        void RequestRefresh();
        void UpdateWhitelist(IReadOnlyCollection<string> names);
        void AddToWhitelist(IReadOnlyCollection<string> processNames);
        void RemoveFromWhitelist(string processName);
        void SetAutoApplyWhitelistCcdOnStartup(bool enabled);
        void SetPageVisible(bool isVisible);
        void ApplyWhitelistBinding();
        void ClearWhitelistBinding();
        AMDX3DCCDStateSnapshot GetLatestSnapshot();
        event Action<AMDX3DCCDStateSnapshot> SnapshotUpdated;
    }
}
