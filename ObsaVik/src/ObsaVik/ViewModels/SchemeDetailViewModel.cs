/*
 * Presents one scheme on the detail screen. Init loads the scheme by id from the scheme service,
 * and read-only properties turn its fields into display strings and visibility flags for binding.
 * The apply command picks a path from the scheme's application method: an email method opens a
 * modal review screen for this scheme id, and any other method shows an external link dialog. That
 * dialog's link action, SubmitExternalApplication, records the application with the scheme service
 * and then raises DidSubmitExternalApplication. Nearly every member reads the loaded scheme, so
 * Init has to run before the properties or commands are used.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DORTALIX.ViewModels;
using DORTALIX.Commands;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Newtonsoft.Json;
using MvvmCross.Core.ViewModels;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    public class SchemeDetailViewModel : DortalixViewModel
    {
        public event EventHandler DidSubmitExternalApplication; // fired after the application has been submitted

        #region IoC objects
        ISchemeService _schemeService;
        IUserFeedbackService _userFeedbackService;
        IOpenUrlService _openUrlService;
        #endregion

        #region Models
        /// <summary>
        /// Set only by Init; the properties and commands below dereference it.
        /// </summary>
        Scheme _scheme;
        #endregion

        #region Properties
        public string JobTitle { get { return _scheme.Name; } }
        public string JobSectorType
        {
            get
            {
                //Set Year to nothing if not set for az 1737
                var startyear = Scheme.IsAcceptableDate(_scheme.StartDate) ? _scheme.StartDate.Year.ToString() : null;

                // Sector, type and start year are joined with " | " and blanks are skipped; e.g.
                // "Law", "" and 2019-09-01 give "Law | 2019", and a 1970 start drops the year.
                var sectorType = new string[] { _scheme.JobSector, _scheme.JobType, startyear };
                return String.Join(" | ", sectorType.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());
            }
        }
        /// <summary>
        /// Joined with a bare comma, unlike the ", " used by Scheme.DetailsSummary; null locations
        /// give null rather than an empty string.
        /// </summary>
        public string JobLocations { get { return _scheme.Locations == null ? null : string.Join(",", _scheme.Locations); } }

        public string CompanyName { get { return _scheme.Company; } }
        public string CompanyTagline { get { return _scheme.CompanyTagLine; } }
        public string CompanyURL { get { return _scheme.CompanyUrl; } }
        public string CompanyURLLabel { get { return SimpleStrings.CompanyURLLabel; } }
        public string SchemeDetails { get { return _scheme.Details; } }
        public string SchemeCertification { get { return _scheme.SchemeCertification; } }
        public string Places { get { return _scheme.PlacesAvailable; } }
        /// <summary>
        /// Only MinValue counts as unset here, so unlike JobSectorType a 1970 date is still
        /// formatted; the format string comes from SimpleStrings.
        /// </summary>
        public string EstimatedStartDate { get { return _scheme.EstimatedStartDate != DateTime.MinValue ? _scheme.EstimatedStartDate.ToString(SimpleStrings.StartDateCloseDateFormat) : string.Empty; } }
        public string EntryRequirements { get { return _scheme.EntryRequirements; } }
        public string StartingSalary { get { return _scheme.StartingSalary; } }
        /// <summary>
        /// Follows the same MinValue-only rule as EstimatedStartDate.
        /// </summary>
        public string ClosingDate { get { return _scheme.ClosingDate != DateTime.MinValue ? _scheme.ClosingDate.ToString(SimpleStrings.StartDateCloseDateFormat) : string.Empty; } }
        public string CompanyProfile { get { return _scheme.CompanyProfile; } }
        public string UKEmployees { get { return _scheme.UKEmployees; } }
        public string UKOffices { get { return _scheme.UKOffices; } }
        public string GraduateIntake { get { return _scheme.GraduateIntake; } }

        public string FacebookLink { get { return _scheme.CompanyFacebookLink; } }
        /// <summary>
        /// Each Hide/Show pair is an exact negation, so views can bind either visibility form; both
        /// null and empty links hide.
        /// </summary>
        public bool HideFacebookLink { get { return (String.IsNullOrEmpty(_scheme.CompanyFacebookLink)); } }
        public bool ShowFacebookLink { get { return (!HideFacebookLink); } }

        public string TwitterLink { get { return _scheme.CompanyTwitterLink; } }
        public bool HideTwitterLink { get { return (String.IsNullOrEmpty(_scheme.CompanyTwitterLink)); } }
        public bool ShowTwitterLink { get { return (!HideTwitterLink); } }

        /// <summary>
        /// A null or empty certification hides the certified marker, the negation of
        /// Scheme.HasCertification.
        /// </summary>
        public bool HideCertified { get { return (string.IsNullOrEmpty(_scheme.SchemeCertification)); } }

        /// <summary>
        /// Shows the check box, whether the user has already applied
        /// </summary>
        /// <value><c>true</c> if show applied; otherwise, <c>false</c>.</value>
        public bool ShowApplied { get { return _scheme.UserApplied; } }
        public bool NotApplied { get { return !_scheme.UserApplied; } } // for xaml - no "not" operator
 
        /// <summary>
        /// Enables the apply button, unless HowToApply == "EMAIL" and the person has already applied
        /// </summary>
        /// <value><c>true</c> if this instance is enable apply link button; otherwise, <c>false</c>.</value>
        public bool EnableApplyButton
        {
            get
            {
                // The match is case-insensitive through ToUpper; e.g. "Email" with UserApplied
                // true disables the button, while any other method keeps it enabled even after
                // applying.
                if (_scheme.HowToApply.ToUpper() == "EMAIL")
                {
                    return (!_scheme.UserApplied);
                }
                return true;
            }
        } 

        // logo stuff
        public bool HasCachedLogo { get { return _scheme.HasCachedLogo; } }
        public byte[] SchemeLogoData { get { return _scheme.SchemeLogoData; } }

        #endregion

        #region UI commands
        DelegateCommand _applyCommand;
        public DelegateCommand ApplyCommand
        {
            get
            {
                // Built on first access and cached, as are the other commands below.
                return _applyCommand ?? (_applyCommand = new DelegateCommand(NavigateToReviewApplicationOrExternalURL));
            }
        }

        DelegateCommand _emailDetailsCommand;
        public DelegateCommand EmailDetailsCommand
        {
            get
            {
                return _emailDetailsCommand ?? (_emailDetailsCommand = new DelegateCommand(EmailDetails));
            }
        }

        DelegateCommand _submitAndCloseCommand = null;
        public DelegateCommand SubmitAndCloseCommand
        {
            get
            {
                return _submitAndCloseCommand ?? (_submitAndCloseCommand = new DelegateCommand(SubmitExternalApplication));
            }
        }

        DelegateCommand _facebookIconCommand = null;
        public DelegateCommand FacebookIconCommand
        {
            get
            {
                // The lambda reads FacebookLink each time it runs, so it opens the link of the
                // scheme loaded at that moment.
                return _facebookIconCommand ?? (_facebookIconCommand = new DelegateCommand(() => _openUrlService.OpenUrl(FacebookLink)));
            }
        }

        DelegateCommand _twitterIconCommand = null;
        public DelegateCommand TwitterIconCommand
        {
            get
            {
                return _twitterIconCommand ?? (_twitterIconCommand = new DelegateCommand(() => _openUrlService.OpenUrl(TwitterLink)));
            }
        }

        DelegateCommand _companyWebsiteCommand = null;
        public DelegateCommand CompanyWebsiteCommand
        {
            get
            {
                return _companyWebsiteCommand ?? (_companyWebsiteCommand = new DelegateCommand(() => _openUrlService.OpenUrl(CompanyURL)));
            }
        }
        #endregion
        #region Constructors
        public SchemeDetailViewModel(
            ISchemeService schemeService,
            IUserFeedbackService userFeedbackService,
            IOpenUrlService openUrlService)
        {
            _schemeService = schemeService;
            _userFeedbackService = userFeedbackService;
            _openUrlService = openUrlService;
        }
        #endregion

        #region Methods

        public void Init(string schemeId)
        {
            // Blocks on the service task's Result until the scheme is loaded; a failure surfaces
            // here wrapped in an AggregateException.
            _scheme = _schemeService.Scheme(schemeId).Result;
        }

        void EmailDetails()
        {
            ShowViewModel<StandardErrorViewModel>(new StandardErrorViewModelDetails
            {
                ErrorMessage = "Email details action has not been created.",
                DefaultErrorMessageKey = string.Empty
            });
        }

        void NavigateToReviewApplicationOrExternalURL()
        {
            // Uses the same case-insensitive "EMAIL" test as EnableApplyButton, so the button
            // state and the path chosen here agree.
            if (_scheme.HowToApply.ToUpper() == "EMAIL")
            {  // MODAL Stack
                NavigateToReviewApplication();
            }
            else
            {
                NavigateToExternalURL();
            }
        }

        /// <summary>
        /// Navigates user to the review application with the current scheme data.  The schemeId is used to identify the scheme the user is wanting to review on the navigation stack.
        /// </summary>
        void NavigateToReviewApplication()
        {
            // The schemeId is passed as the navigation parameter, and the bundle maps the
            // navigation mode key to modal rather than the clear-stack value used by the bottom
            // bar.
            var parameter = new { schemeId = _scheme.Id };
            var bundle = new MvxBundle(new Dictionary<string, string> { { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeModal } });
            ShowViewModel<ReviewApplicationViewModel>(parameter, bundle);
        }

        void NavigateToExternalURL()
        {
            // The dialog's Ok button is labelled Cancel, and SubmitExternalApplication is passed
            // as the link action, so the application is recorded through the link action rather
            // than here.
            _userFeedbackService.ShowLink(new UserFeedbackDetails
            {
                Message = SimpleStrings.AlertForExternalURLJobApply,
                LinkLabel = SimpleStrings.ContinueToApply,
                LinkUrlString = _scheme.LinkToApply,
                Ok = SimpleStrings.Cancel,
                LinkAction = SubmitExternalApplication
            });
        }

        public void SubmitExternalApplication()
        {
            // A missing scheme or id skips both the service call and the event.
            if (_scheme == null || _scheme.Id == null)
                return;

            // The value returned by ApplyToScheme is not used, so the event below fires as soon as
            // the call returns.
            _schemeService.ApplyToScheme(_scheme);

            // just fire the event and have whoever is interested wait for it
            if (DidSubmitExternalApplication != null)
            {
                // Because of the null check above, nothing is raised when no handler is attached.
                DidSubmitExternalApplication(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
