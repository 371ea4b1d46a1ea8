using System;
using System.ComponentModel;
using System.IO;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Converters;
using SollaRix.Extensions;
using Xamarin.Forms;

namespace SollaRix
{
	/// <summary>
	/// Fills the passage, question text and image, action text and one button per answer of the
	/// current QuestionViewModel; its question and options are fields, which bindings cannot read.
	/// A first tap highlights an answer and a second tap on it submits it.
	/// </summary>
	public partial class DoTestPage
	{
		static readonly QuestionViewModelFormattedStringConverter s_questionTextConverter = new QuestionViewModelFormattedStringConverter();
		QuestionViewModel _shownQuestion;

		void OnQuestionViewModelChanged(object sender, EventArgs e)
		{
			if (_shownQuestion != null)
				_shownQuestion.PropertyChanged -= QuestionViewModelPropertyChanged;

			_shownQuestion = _answerView.BindingContext as QuestionViewModel;
			_answerView.Children.Clear();
			if (_shownQuestion?.Question == null)
				return;

			var options = _shownQuestion.Question.Options;
			foreach (var answer in _shownQuestion.AnswerButtons)
			{
				// Image answers define a fifth button that a question with four options leaves out.
				if ((int)answer >= options.Count)
					break;

				var option = options[(int)answer];
				// The parameter goes first: the command cannot test a null answer.
				var button = new Button { Text = option.Label, CommandParameter = answer, Command = _shownQuestion.SelectOptionCommand };
				if (option.HasCachedImage)
					button.ImageSource = ImageSource.FromStream(() => new MemoryStream(option.ImageData));
				_answerView.Children.Add(button);
			}

			var imageData = _shownQuestion.Question.ImageData;
			_questionImage.Source = imageData == null ? null : ImageSource.FromStream(() => new MemoryStream(imageData));
			// Verbal questions are asked about a passage, shown above the question.
			_blurbText.Text = _shownQuestion.Question.Blurb;
			_blurbText.IsVisible = !string.IsNullOrEmpty(_blurbText.Text);
			// A scenario's action is its question's text; an explanation shows in the scenario's place.
			_actionText.Text = _shownQuestion.Question.HeroText;

			ShowQuestionState();
			_shownQuestion.PropertyChanged += QuestionViewModelPropertyChanged;
		}

		void QuestionViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HighlightedAnswer" || e.PropertyName == "AnswerExplanation")
				ShowQuestionState();
		}

		/// <summary>
		/// The text shows the explanation once there is one; the highlighted answer takes the
		/// category colour.
		/// </summary>
		void ShowQuestionState()
		{
			_questionText.FormattedText = (FormattedString)s_questionTextConverter.Convert(_shownQuestion, typeof(FormattedString), null, null);

			var highlight = _shownQuestion.Category.GetColor();
			foreach (Button button in _answerView.Children)
			{
				var isHighlighted = (AnswerButtonSelection)button.CommandParameter == _shownQuestion.HighlightedAnswer;
				button.BackgroundColor = isHighlighted ? highlight : Color.White;
				button.TextColor = isHighlighted ? Color.White : Color.Black;
			}
		}
	}
}
