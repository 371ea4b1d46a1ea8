/*
 * Shows a read-only summary of the user's profile and test scores before they apply for a scheme,
 * and runs the submission behind an overlay. The page waits for the bound
 * ReviewApplicationViewModel to raise IsApplicationReady, then rebuilds three stack layouts as
 * labels from its values. Tapping submit creates a fresh ApplicationSubmittingViewModel, shows the
 * overlay and starts it, and each SubmitStatus change it raises restyles the overlay through
 * ConfigureSubmitting. Tapping the overlay dismisses it only once the status is Failed or Success,
 * and on Success it also closes the page and sends ReloadSchemes through MessagingCenter.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using ObsaVik;
using System.Windows.Input;
using System;
using MvvmCross.Platform;
using SollaRix.Helpers;
using System.Linq;
using MvvmCross.Core.ViewModels;
using ModelTypes = ObsaVik.ModelTypes;

namespace SollaRix.Pages.Schemes
{
	public partial class ReviewApplicationPage : ContentPage
	{
		const int SubmittingAnimFrameCount = 6;

		/// <summary>
		/// Set on each submit tap and read by the overlay tap handler; it stays null until the
		/// first submit, so overlay taps before then do nothing.
		/// </summary>
		private ApplicationSubmittingViewModel _submittingViewModel;

		/// <summary>
		/// Hides the base BindingContext behind a typed view; the getter casts, so a context of
		/// another type throws InvalidCastException when read.
		/// </summary>
		public new ReviewApplicationViewModel BindingContext
		{
			get { return (ReviewApplicationViewModel)base.BindingContext; }
			set { base.BindingContext = value; }
		}

		public ReviewApplicationPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			// Must run before the wiring below, since it creates the named XAML elements such as
			// stackSubmittingOverlay and buttonSubmit.
			InitializeComponent();

			stackSubmittingOverlay.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					if (_submittingViewModel == null) return;

					// While the status is Submitting neither case matches, so overlay taps are
					// ignored until the submission ends.
					switch (_submittingViewModel.SubmitStatus)
					{
						case ApplicationSubmitStatus.Failed:
							HideSubmitting();
							break;

						case ApplicationSubmitStatus.Success:
							HideSubmitting();
							// On success the page closes through the view model, and ReloadSchemes
							// subscribers are notified with this page as sender.
							BindingContext.CloseCommand.Execute(null);
							MessagingCenter.Send(this as ContentPage, "ReloadSchemes");
							break;
					}
				})
			});


			buttonSubmit.Clicked += (sender, e) =>
			{
				// A new view model is built for every tap through MvvmCross IoC construction and
				// replaces the field's previous value.
				_submittingViewModel = Mvx.IocConstruct<ApplicationSubmittingViewModel>();
				// The status is set before the PropertyChanged handler is attached, so this
				// assignment never reaches ConfigureSubmitting; the explicit call below styles the
				// overlay instead.
				_submittingViewModel.SubmitStatus = ApplicationSubmitStatus.Submitting;
				_submittingViewModel.Init(BindingContext.ApplyingForScheme);
				_submittingViewModel.PropertyChanged += (svm, e2) =>
				{
					// The handler reads the field rather than svm, so it always acts on whichever
					// view model is current.
					if (e2.PropertyName == "SubmitStatus")
						ConfigureSubmitting(_submittingViewModel.SubmitStatus);
				};

				ConfigureSubmitting(ApplicationSubmitStatus.Submitting);

				// The overlay is styled and shown before Start, so it already shows the loading
				// state if the status changes at once.
				stackSubmittingOverlay.IsVisible = true;
				_submittingViewModel.Start();
			};
		}

		void HideSubmitting()
		{
			stackSubmittingOverlay.IsVisible = false;
		}

		/// <summary>
		/// Swaps between the animated loading image and a static result image, and only Success
		/// shows labelSubmitDetail; any other status value leaves the overlay unchanged.
		/// </summary>
		void ConfigureSubmitting(ApplicationSubmitStatus status)
		{
			switch (status)
			{
				case ApplicationSubmitStatus.Submitting:
					imageSubmitting.IsVisible = true;
					imageSubmitting.Source = ImageSource.FromResource("SollaRix.Assets.loading_animated.gif");
					imageSubmitting.MaximumAnimationTime = TimeSpan.FromSeconds(0.75);
					imageSubmitted.IsVisible = false;
					labelSubmitDetail.IsVisible = false;
					labelSubmitting.Text = SimpleStrings.ApplicationSubmitting;
					break;

				case ApplicationSubmitStatus.Failed:
					imageSubmitted.Source = "applying_failed.png";
					imageSubmitted.IsVisible = true;
					imageSubmitting.IsVisible = false;
					labelSubmitDetail.IsVisible = false;
					labelSubmitting.Text = SimpleStrings.ApplicationSubmitFailed;
					break;

				case ApplicationSubmitStatus.Success:
					imageSubmitted.Source = "applying_sent.png";
					imageSubmitted.IsVisible = true;
					imageSubmitting.IsVisible = false;
					labelSubmitDetail.IsVisible = true;
					labelSubmitting.Text = SimpleStrings.ApplicationSubmitSuccess;
					break;
			}
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();

			// Content is built only when IsApplicationReady changes to true, and each build first
			// clears the three layouts so that a repeated ready signal does not duplicate labels.
			this.BindingContext.PropertyChanged += (sender, e) => 
			{
				if (e.PropertyName == "IsApplicationReady")
				{
					if (this.BindingContext.IsApplicationReady)
					{
						this.stackTermsConditions.Children.Clear();
						this.stackApplicationDetails.Children.Clear();
						this.stackProfileDetails.Children.Clear();

						// Labels are collected in display order and added to stackProfileDetails
						// in one pass below; text between asterisks goes through
						// FormatAttributedString with the rest of its line.
						var formattedLabels = new List<Label>
						{
							MakeLabel($"You are applying for *{this.BindingContext.ApplyingForScheme.Name}* at *{this.BindingContext.ApplyingForScheme.Company}*".FormatAttributedString()),
							MakeBlankLine(),
							MakeTitle("Your Profile"),
							MakeBlankLine(),
							MakeLabel($"Name: *{this.BindingContext.UserName}*".FormatAttributedString()),
							MakeBlankLine(),
							MakeLabel("*School & College*".FormatAttributedString()),
							MakeLabel($"GCSE Maths: *{this.BindingContext.GcseMaths}*".FormatAttributedString()),
							MakeLabel($"GCSE English: *{this.BindingContext.GcseEnglish}*".FormatAttributedString()),
							MakeLabel($"UCAS Points: *{this.BindingContext.UcasPoints}*".FormatAttributedString()),
							MakeBlankLine(),
							MakeLabel("*Undergraduate University*".FormatAttributedString()),
							MakeLabel($"University: *{this.BindingContext.UndergraduateUniversity}*".FormatAttributedString()),
							MakeLabel($"Subject Type: *{this.BindingContext.UndergraduateSubjectType}*".FormatAttributedString()),
							MakeLabel($"Subject Name: *{this.BindingContext.UndergraduateSubjectName}*".FormatAttributedString()),
							MakeLabel($"Expected / Achieved Grade: *{this.BindingContext.UndergraduateGrade}*".FormatAttributedString()),
							MakeLabel($"Graduation Year: *{this.BindingContext.UndergraduateGraduationYear}*".FormatAttributedString()),
							MakeBlankLine()
						};

						// The postgraduate block appears only when PostgraduateUniversity has
						// text; null or an empty string skips all seven entries, as for a user
						// with only an undergraduate degree.
						if (!String.IsNullOrEmpty(this.BindingContext.PostgraduateUniversity))
						{
							formattedLabels.Add(MakeLabel("*Postgraduate University*".FormatAttributedString()));
							formattedLabels.Add(MakeLabel($"University: *{this.BindingContext.PostgraduateUniversity}*".FormatAttributedString()));
							formattedLabels.Add(MakeLabel($"Subject Type: *{this.BindingContext.PostgraduateSubjectType}*".FormatAttributedString()));
							formattedLabels.Add(MakeLabel($"Subject Name: *{this.BindingContext.PostgraduateSubjectName}*".FormatAttributedString()));
							formattedLabels.Add(MakeLabel($"Expected / Achieved Grade: *{this.BindingContext.PostgraduateGrade}*".FormatAttributedString()));
							formattedLabels.Add(MakeLabel($"Graduation Year: *{this.BindingContext.PostgraduateGraduationYear}*".FormatAttributedString()));
							formattedLabels.Add(MakeBlankLine());
						}

						formattedLabels.Add(MakeTitle("Your Test Results"));
						formattedLabels.Add(MakeBlankLine());

						// Adds one line per TestScores entry, in the collection's enumeration
						// order.
						foreach (var reportSummary in this.BindingContext.TestScores)
						{
							string testTitle = null;

							// A category outside the six listed leaves testTitle null, which
							// interpolates as empty, so the line reads ": *score*" with no title.
							switch (reportSummary.Key)
							{
								case ModelTypes.QuestionSetCategory.CriticalThinking:
									testTitle = "Critical Thinking";
									break;
								case ModelTypes.QuestionSetCategory.InductiveReasoning:
									testTitle = "Inductive Reasoning";
									break;
								case ModelTypes.QuestionSetCategory.Numerical:
									testTitle = "Numerical";
									break;
								case ModelTypes.QuestionSetCategory.Personality:
									testTitle = "Personality";
									break;
								case ModelTypes.QuestionSetCategory.SituationalJudgement:
									testTitle = "Situational Judgement";
									break;
								case ModelTypes.QuestionSetCategory.Verbal:
									testTitle = "Verbal";
									break;
							}

							formattedLabels.Add(MakeLabel($"{testTitle}: *{reportSummary.Value}*".FormatAttributedString()));
						}

						formattedLabels.Add(MakeBlankLine());

						foreach (var label in formattedLabels)
						{
							this.stackProfileDetails.Children.Add(label);
						}

						// The intro text goes in its own layout and is coloured from the
						// ConverseTextColor application resource.
						this.stackApplicationDetails.Children.Add(
							MakeLabel(
								("*Your application will feature these details.*\n" +
								"Are you happy with them? If so, hit submit. If not, go back and update your profile.\n" +
								"Feedback on your application will come directly from the employer, not ZenroZo.")
								.FormatAttributedString(textColor: (Color)Application.Current.Resources["ConverseTextColor"])));

						this.stackApplicationDetails.Children.Add(MakeBlankLine());

						this.stackTermsConditions.Children.Add(MakeBlankLine());
						var tncLink = MakeLabel(
							"By tapping submit you agree to our Application *Terms & Conditions*."
							.FormatAttributedString(textColor: (Color)Application.Current.Resources["ConverseTextColor"], isLink: true));
						tncLink.HorizontalTextAlignment = TextAlignment.Center;
						// The whole centred sentence is tappable and runs the view model's
						// TermsAndConditionsCommand, not only the link-styled words.
						tncLink.GestureRecognizers.Add(new TapGestureRecognizer { Command = this.BindingContext.TermsAndConditionsCommand });
						this.stackTermsConditions.Children.Add(tncLink);
						this.stackTermsConditions.Children.Add(MakeBlankLine());
					}
				}
			};
		}

		/// <summary>
		/// A label with empty text, used as a vertical spacer between sections.
		/// </summary>
		static Label MakeBlankLine()
		{
			return new Label { Text = String.Empty };
		}

		static Label MakeLabel(FormattedString fs)
		{
			return new Label { FormattedText = fs };
		}

		/// <summary>
		/// A plain-text section heading in large, bold black; unlike MakeLabel it takes a string
		/// rather than a FormattedString.
		/// </summary>
		static Label MakeTitle(string s)
		{
			return new Label { Text = s, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
		}	
	}
}
