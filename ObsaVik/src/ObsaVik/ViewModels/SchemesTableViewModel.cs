/*
 * Keeps the schemes tab's list in step with the local store and refreshes it from the server. Init
 * drops any earlier store subscription, subscribes again, then awaits a forced refresh through the
 * task cache with the spinner shown around it. Each store emission replaces Schemes, and that one
 * setter also notifies the count text and the empty-state flag that are derived from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// The schemes tab: the schemes matched to the user, each opening its details. The list
    /// follows the local store, which ReloadSchemesAsync refreshes from the server (the page calls
    /// it again on the "ReloadSchemes" message sent after an application).
    /// </summary>
    public class SchemesTableViewModel : DortalixViewModel, IHasBottomBarViewModel
    {
        ISchemeService _schemeService;
        ITaskCacheService _taskCacheService;
        IDisposable _subscription;
        /// <summary>
        /// This starts as an empty list, so Count works before the first emission: HasNoMatches is
        /// true, and the text uses the format with 0.
        /// </summary>
        IReadOnlyList<Scheme> _schemes = new List<Scheme>();
        bool _showNetworkSpinner;
        DelegateCommand<Scheme> _schemeSelectedCommand;
        BottomBarViewModel _bottomBarViewModel;

        public SchemesTableViewModel(ISchemeService schemeService, ITaskCacheService taskCacheService)
        {
            _schemeService = schemeService;
            _taskCacheService = taskCacheService;
        }

        public async Task Init()
        {
            // Disposing first stops a repeated Init from leaving two subscriptions writing
            // Schemes.
            _subscription?.Dispose();
            // ToList snapshots each emission into a list.
            _subscription = _schemeService.Schemes().Subscribe(schemes => Schemes = schemes.ToList());
            // Passing true forces the refresh each time the tab initialises.
            await ReloadSchemesAsync(true);
        }

        public async Task ReloadSchemesAsync(bool forceRefresh)
        {
            ShowNetworkSpinner = true;
            // The spinner stays on for as long as this awaited cache call runs.
            await _taskCacheService.Cache(_schemeService.UpdateSchemesAsync, TaskCacheServiceKeys.SchemeServiceUpdateSchemes, TaskCacheServiceKeys.SuccessPredicate, forceRefresh);
            ShowNetworkSpinner = false;
        }

        public BottomBarViewModel BottomBarViewModel
        {
            // Created on first read, with Schemes marked as the current tab.
            get { return _bottomBarViewModel ?? (_bottomBarViewModel = new BottomBarViewModel { CurrentPage = BottomBarPage.Schemes }); }
        }

        public string Title
        {
            get { return SimpleStrings.SchemesTableTitle; }
        }

        public IReadOnlyList<Scheme> Schemes
        {
            get { return _schemes; }
            // MatchedSchemesText and HasNoMatches read _schemes, so they are notified along with
            // Schemes.
            set { SetProperty(ref _schemes, value, nameof(Schemes), nameof(MatchedSchemesText), nameof(HasNoMatches)); }
        }

        /// <summary>
        /// "1 Matched Scheme", otherwise e.g. "3 Matched Schemes".
        /// </summary>
        public string MatchedSchemesText
        {
            // For example, Count 1 gives the singular label, while Count 3 gives the format filled
            // with 3 and Count 0 gives it filled with 0.
            get { return _schemes.Count == 1 ? SimpleStrings.MatchedSchemesLabel : string.Format(SimpleStrings.MatchedSchemesLabelFormat, _schemes.Count); }
        }

        public bool HasNoMatches
        {
            get { return _schemes.Count == 0; }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set { SetProperty(ref _showNetworkSpinner, value); }
        }

        public DelegateCommand<Scheme> SchemeSelectedCommand
        {
            get
            {
                return _schemeSelectedCommand ?? (_schemeSelectedCommand = new DelegateCommand<Scheme>(
                    scheme => ShowViewModel<SchemeDetailViewModel>(new { schemeId = scheme.Id })));
            }
        }
    }
}
