/*
 * Drives a Xamarin.Forms page that steps the user through the screens of a PreTestViewModel and
 * then runs its StartTestCommand. When the binding context is set, the page subscribes to the view
 * model's PropertyChanged, wires the continue button, fills the subtitle list and shows the
 * current screen without animation. A change to Html loads the new markup into the other of two
 * web views. TransitionToPageAsync then slides that view in while the old one slides out and the
 * three header images rescale. Changes to Progress and CanStartTest update a download progress bar
 * and the continue button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Converters;
using SollaRix.Extensions;
using SollaRix.Views;
using MvvmCross.Forms.Presenter.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRix.Pages.Tests
{
	public partial class PreTestPage: ContentPage
	{
	    /// <summary>
	    /// Set by Subscribe from BindingContext and cleared by Unsubscribe, so it is null after
	    /// OnDisappearing until Subscribe runs again.
	    /// </summary>
	    private PreTestViewModel _viewModel;
	    /// <summary>
	    /// The web view that last received HTML; null until the first UpdateWebView, after which it
	    /// alternates between _webView1 and _webView2.
	    /// </summary>
	    private WebView _currentWebView;
	    
        /// <summary>
        /// Subtitles indexed by screen number, filled by LoadCopy: 0 environment, 1 interruptions,
        /// 2 instructions, 3 done.
        /// </summary>
        private List<string> _subtitleText = new List<string>();
		/// <summary>
		/// WidthRequest values that SetImagesForIndex gives the three header images for each
		/// screen.
		/// </summary>
		private const double HexWidthLarge = 68;
		private const double HexWidthMedium = 37;
		private const double HexWidthSmall = 24;

		public PreTestPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, false);
		}

        /// <summary>
        /// Returns the web view to load next: _webView1 on the first call, then the other one each
        /// time, so the outgoing page stays on screen while the new one loads.
        /// </summary>
        private WebView SwitchWebView()
	    {
	        if (_currentWebView == null)
	        {
	            _currentWebView = _webView1;
	        }
	        else
	        {
	            _currentWebView = _currentWebView == _webView1 ? _webView2 : _webView1;
	        }
            return _currentWebView;
	    }

        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Must run before LoadCopy and ChangeScreenAsync, because both read _viewModel, which
            // Subscribe assigns.
            BindViewModel();

            LoadCopy();
            //Set the color of the progress bar
            _progressBar.BarColor = _viewModel.Category.GetColor();
            
            //make sure title and buttons are set
            await ChangeScreenAsync(_viewModel.CurrentScreenIndex, false);

            if (!string.IsNullOrEmpty(_viewModel.Html))
            {
                // Passing false means the first load still goes through SwitchWebView to
                // _webView1, the view TransitionToPageAsync treats as incoming when none is
                // current.
                UpdateWebView(false);
            }
        }

        public void BindViewModel()
	    {
            Subscribe();

            // With 4 screens, clicks at index 0, 1 and 2 advance to 1, 2 and 3; a click at index 3
            // runs StartTestCommand with the page as its parameter.
            _continueButton.Clicked += async (sender, e) =>
            {
                await Task.Delay(10);
                var nextIndex = _viewModel.CurrentScreenIndex + 1;
                if (nextIndex < _viewModel.PreTestScreens.Count)
                {
                    _viewModel.CurrentScreenIndex = nextIndex;
                }
                else
                {
                    await Task.Delay(10);
                    _viewModel.StartTestCommand.Execute(this);
                }
            };
	    }

	    private void LoadCopy()
	    {
            _subtitleText.Add(SimpleStrings.PreTestEnvironment);
            _subtitleText.Add(SimpleStrings.PreTestInterruptions);
            _subtitleText.Add(SimpleStrings.PreTestInstructions);
            _subtitleText.Add(SimpleStrings.PreTestDone);

            // When PreTestScreens is null the current index is passed as the count, and a count of
            // 1 makes SetTextForPage show the instructions subtitle.
            SetTextForPage(_viewModel.CurrentScreenIndex, _viewModel.PreTestScreens?.Count ?? _viewModel.CurrentScreenIndex);
	    }

	    protected override void OnAppearing()
	    {
	        base.OnAppearing();
	        Subscribe();
            // Shows the current web view again after OnWebViewNavigated hid it. None has been
            // chosen yet while the binding context has provided no Html.
            if (_currentWebView != null)
            {
                _currentWebView.IsVisible = true;
            }
	    }

	    protected override void OnDisappearing()
	    {
	        base.OnDisappearing();
	        Unsubscribe();
	    }

	    private void Subscribe()
	    {
            // Removing the handler first keeps the calls from BindViewModel and OnAppearing from
            // attaching it twice to the same view model.
            Unsubscribe();
            _viewModel = BindingContext as PreTestViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ModelPropertyChanged;
            }
	    }

	    private void Unsubscribe()
	    {
	        if (_viewModel != null)
	        {
                _viewModel.PropertyChanged -= ModelPropertyChanged;
	            _viewModel = null;
	        }
	    }

        private async void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanStartTest")
            {
                UpdateContinueButtonState();
            }

            // New Html goes into the other web view, which the screen transition then animates in.
            if (e.PropertyName == "Html")
            {
                UpdateWebView(true);
                await ChangeScreenAsync(_viewModel.CurrentScreenIndex);
            }
            
            if (e.PropertyName == "Progress" || e.PropertyName == "CanStartTest")
            {
                UpdateProgress();
            }
        }

	    private async Task ChangeScreenAsync(int screenIndex, bool animated = true)
	    {
            // An index of -1 skips the transition; the button state is refreshed either way.
            if (screenIndex != -1)
            {
                await TransitionToPageAsync(_viewModel.CurrentScreenIndex, _viewModel.PreTestScreens.Count, animated);
            }
	        UpdateContinueButtonState();
	    }

	    private void UpdateContinueButtonState()
	    {
            string name = SimpleStrings.ContinueButtonText;
	        // The last-screen check comes first, so a single screen (index 0, count 1) is enabled
	        // with the start-test text instead of waiting on CanStartTest.
	        if (_viewModel.CurrentScreenIndex == _viewModel.PreTestScreens.Count - 1)
	        {
	            _continueButton.IsEnabled = true;
                name = SimpleStrings.ContinueButtonStartTestText;
	        }
	        else if (_viewModel.CurrentScreenIndex == 0)
	        {
	            _continueButton.IsEnabled = _viewModel.CanStartTest;
	        }
	        else
	        {
                _continueButton.IsEnabled = true;
	        }
	        _continueButton.Text = name;
	    }

        private void UpdateWebView(bool allowSwitch = true)
		{
			try
			{
			    var htmlSource = new HtmlWebViewSource()
			    {
			        Html = _viewModel.Html
			    };
              //  Bool to check if we should switch webview or not
                if (allowSwitch || _currentWebView == null)
			    {
			        // Switching leaves the previous view's content in place for the slide-out in
			        // TransitionToPageAsync.
			        SwitchWebView().Source = htmlSource;
			    }
			    else
			    {
			        _currentWebView.Source = htmlSource;
			    }
			}
			catch (Exception e)
			{
				// The exception is tagged with the view model under the key viewModel and is not
				// rethrown.
				e.Data ["viewModel"] = _viewModel;
			}
		}

        private void UpdateProgress()
        {
            if (_viewModel.HasImages)
            {
                _progressBar.IsVisible = true;
                _progressLabel.IsVisible = true;
                if (_viewModel.CanStartTest)
                {
                    _progressLabel.Text = SimpleStrings.DownloadingImagesDone;
                    _progressBar.Progress = 1;
                }
                else
                {
                    _progressLabel.Text = SimpleStrings.DownloadingImages;
                    // A Max of 0 shows 0 instead of dividing by zero; 3 of 12 images gives 0.25.
                    _progressBar.Progress = _viewModel.Progress.Max == 0 ? 0 : _viewModel.Progress.Current/(float)_viewModel.Progress.Max;
                }
            }
            else
            {
                _progressBar.IsVisible = false;
                _progressLabel.IsVisible = false;
            }
        }

        private void SetTextForPage(int screenIndex, int screenCount)
        {
            // A single screen always shows the instructions subtitle at index 2, and any index
            // past the list shows an empty subtitle.
            if (screenCount == 1)
            {
                screenIndex = 2;
            }

            if (screenIndex < _subtitleText.Count)
            {
                _subtitleLabel.Text = _subtitleText[screenIndex];
            }
            else
            {
                _subtitleLabel.Text = String.Empty;
            }
        }
      
        public void OnWebViewNavigated(object sender, WebNavigatingEventArgs e)
        {
            // Reloading into the same view without switching keeps _currentWebView unchanged, and
            // OnAppearing makes it visible again.
            _currentWebView.IsVisible = false;
            // update the text here
            UpdateWebView(false);
            _viewModel.HonestyStatementCommand.Execute(null);
        }

        private void SetImagesForIndex(int screenIndex, int screenTotal)
        {
            var prefix = _viewModel.ImagePrefix;
            // A single screen shows only the category's instructions image, in the middle at large
            // width, and clears both side images.
            if (screenTotal == 1)
            {
                _imageA.Source = null;
                _imageB.Source = _viewModel.Category.GetTestInstructionsImageSource();
                _imageB.WidthRequest = HexWidthLarge;
                _imageC.Source = null;
            }
            else
            {
                // Indexes above 3 leave the images as they were.
                switch (screenIndex)
                {
                    case 0:
                        _imageA.Source = prefix + "Environment";
                        _imageA.WidthRequest = HexWidthLarge;
                        _imageB.Source = prefix + "AlertLarge";
                        _imageB.WidthRequest = HexWidthMedium;
                        _imageC.Source = prefix + "AlertSmall";
                        _imageC.WidthRequest = HexWidthSmall;
                        break;
                    case 1:
                        _imageA.Source = prefix + "DoneLarge";
                        _imageA.WidthRequest = HexWidthMedium;
                        _imageB.Source = prefix + "Interrupt";
                        _imageB.WidthRequest = HexWidthLarge;
                        _imageC.Source = prefix + "AlertLarge";
                        _imageC.WidthRequest = HexWidthMedium;
                        break;
                    case 2:
                        _imageA.Source = prefix + "DoneSmall";
                        _imageA.WidthRequest = HexWidthSmall;
                        _imageB.Source = prefix + "DoneLarge";
                        _imageB.WidthRequest = HexWidthMedium;
                        _imageC.Source = prefix + "Instructions";
                        _imageC.WidthRequest = HexWidthLarge;
                        break;
                    case 3:
                        _imageA.Source = prefix + "DoneLarge";
                        _imageA.WidthRequest = HexWidthLarge;
                        _imageB.Source = prefix + "DoneLarge";
                        _imageB.WidthRequest = HexWidthLarge;
                        _imageC.Source = prefix + "DoneLarge";
                        _imageC.WidthRequest = HexWidthLarge;
                        break;
                }
            }
        }
        private async Task TransitionToPageAsync(int screenIndex, int screenCount, bool animated = true)
        {
            // Batching is a recommended practice when updating the UI for our native controls
            BatchBegin();
            SetTextForPage(screenIndex, screenCount);
            SetImagesForIndex(screenIndex, screenCount);
        
            //Visibility setup here 
            var newWebView = _currentWebView ?? _webView1;
            var currentWebView = newWebView == _webView1 ? _webView2 : _webView1;
            currentWebView.IsVisible = newWebView.IsVisible = true;
                // An animated transition starts the new view one page width to the right so that
                // TranslateTo can slide it to 0.
                newWebView.TranslationX = animated ? Width : 0;
            BatchCommit();

            var tasks = new List<Task>();
            var imageScales = new double[]
            {
                1, 1, 1
            };

            // A single screen enlarges only the middle image. Otherwise the image matching the
            // index gets 1 and the others 0.75, so index 1 of 4 gives 0.75, 1, 0.75, while the
            // last screen keeps all three at 1.
            if (screenCount == 1)
            {
                imageScales[0] = 0.75;
                imageScales[2] = 0.75;
            }
            else if (screenIndex < screenCount - 1)
            {
                imageScales[0] = screenIndex == 0 ? 1 : 0.75;
                imageScales[1] = screenIndex == 1 ? 1 : 0.75;
                imageScales[2] = screenIndex == 2 ? 1 : 0.75;
            }

            if (animated)
            {
                tasks.Add(_imageA.ScaleTo(imageScales[0]));
                tasks.Add(_imageB.ScaleTo(imageScales[1]));
                tasks.Add(_imageC.ScaleTo(imageScales[2]));
                //Move on in parallel don't WAIT for each animation
                tasks.Add(currentWebView.TranslateTo(-Width, 0));
                tasks.Add(newWebView.TranslateTo(0, 0));
                await Task.WhenAll(tasks);
            }
            else
            {
                _imageA.Scale = imageScales[0];
                _imageB.Scale = imageScales[1];
                _imageC.Scale = imageScales[2];
            }
            // Hiding the outgoing view after the slide, or at once when not animated, leaves only
            // newWebView visible.
            currentWebView.IsVisible = false;
        }
	}
}
