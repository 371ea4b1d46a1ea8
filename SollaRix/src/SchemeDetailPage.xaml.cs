/*
 * Shows one scheme's details from the SchemeDetailViewModel set as the binding context. When the
 * context changes, its values are copied once into the named controls, the descriptions are built
 * as formatted text, and the apply button's colour, text and enabled state are set. Later, only a
 * ShowApplied change is acted on, by toggling the applied banner again.
 */
using System;
using System.ComponentModel;
using System.IO;
using Xamarin.Forms;
using ObsaVik.Services;
using ObsaVik.ViewModels;
using SollaRix.Views;
using ObsaVik.Extensions;
using ObsaVik;

namespace SollaRix
{
	public partial class SchemeDetailPage : ContentPage
	{
		public SchemeDetailPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			// The apply button's background colours are read later by key from this dictionary.
			Resources = Application.Current.Resources;

			InitializeComponent();
		}
			
		void LoadCopy(SchemeDetailViewModel viewModel)
		{
			var formattedStrings = new SchemeDetailFormattedString(viewModel);

			_schemeDescriptionLabel.FormattedText = formattedStrings.SchemeDetails();
			_companyDescriptionLabel.FormattedText = formattedStrings.CompanyDetails();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Expects the binding context to be a SchemeDetailViewModel; every read below goes
			// through this reference.
			var viewModel = BindingContext as SchemeDetailViewModel;

			_smallChiselView.Text = viewModel.JobTitle;

			_subtitle.Text = viewModel.CompanyName;

			if (viewModel.SchemeLogoData != null)
			{
				// The factory opens a new MemoryStream over the logo bytes each time it is called,
				// so both logo images can share one source.
				var image = ImageSource.FromStream(() => new MemoryStream(viewModel.SchemeLogoData));
				_imageCompanyLogo1.Source = image;
				_imageCompanyLogo2.Source = image;
			}

			showHideApplied();

			_schemeName.Text = viewModel.JobSectorType;
			_jobLocations.Text = viewModel.JobLocations;

			_labelAccreditation.IsVisible = _imageAccreditation.IsVisible = !viewModel.HideCertified;

			_labelAccreditation.Text = viewModel.SchemeCertification;

			_companyName.Text = viewModel.CompanyName;
			_companyDescription.Text = viewModel.CompanyTagline;

			if (!String.IsNullOrEmpty(viewModel.CompanyURL) && !String.IsNullOrEmpty(viewModel.CompanyURLLabel))
			{
				_companyWebsite.Text = viewModel.CompanyURLLabel;
				_companyWebsite.IsVisible = true;
			}
			else
			{
				_companyWebsite.IsVisible = false;
			}

			LoadCopy(viewModel);

			if (viewModel.EnableApplyButton)
			{
				_applyButton.BackgroundColor = (Color)Resources["SchemeApplyBackgroundColor"];
				_applyButton.Text = SimpleStrings.Apply;
				_applyButton.IsEnabled = true;
			}
			else
			{
				_applyButton.BackgroundColor = (Color)Resources["SchemeAppliedBackgroundColor"];
				_applyButton.Text = SimpleStrings.Applied;
				_applyButton.IsEnabled = false;
			}

			viewModel.PropertyChanged += ModelPropertyChanged;

			// When the view model reports an external application, this page sends a
			// "ReloadSchemes" message to its subscribers.
			viewModel.DidSubmitExternalApplication += (sender, e) =>
			{
				MessagingCenter.Send<ContentPage>(this, "ReloadSchemes");
			};
		}

		void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var viewModel = this.BindingContext as SchemeDetailViewModel;

			// nameof gives the string "ShowApplied", which is matched against the name the view
			// model raises.
			if (e.PropertyName == nameof(viewModel.ShowApplied))
			{
				showHideApplied();
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		void showHideApplied()
		{
			var viewModel = this.BindingContext as SchemeDetailViewModel;

			if (viewModel.ShowApplied)
			{
				_stackApplied.IsVisible = true;
				_imageApplied.Source = "applied.png";
				_labelApplied.Text = "Applied";
			}
			else
			{
				_stackApplied.IsVisible = false;
			}
		}
	}
}
