/*
 * Calls the app's value converters directly and checks their outputs for sample inputs, with
 * object as the default target type and no culture. The constructor starts Forms and the app
 * resources first, so Forms types such as Color and ImageSource can be built.
 */
using System;
using System.Linq;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Converters;
using SollaRix.Extensions;
using SollaRix.Helpers;
using Xamarin.Forms;
using Xunit;

namespace SollaRix.Tests
{
    public class ConvertersTests
    {
        public ConvertersTests()
        {
            // Gives each test fresh Forms state, since xUnit creates a new instance per test.
            Ui.Start();
        }

        /// <summary>
        /// The target type falls back to object when a test does not name one.
        /// </summary>
        static object Convert(IValueConverter converter, object value, Type target = null, object parameter = null) =>
            converter.Convert(value, target ?? typeof(object), parameter, null);

        [Fact]
        public void EachCategoryHasItsOwnColour()
        {
            var categories = new[] { QuestionSetCategory.SituationalJudgement, QuestionSetCategory.Verbal, QuestionSetCategory.Personality,
                QuestionSetCategory.InductiveReasoning, QuestionSetCategory.CriticalThinking, QuestionSetCategory.Numerical };

            var colours = categories.Select(c => (Color)Convert(new CategoryToColorConverter(), c)).ToList();

            // Six distinct colours for six categories means no two categories share one.
            Assert.Equal(categories.Length, colours.Distinct().Count());
            // Index 1 is Verbal, whose colour must match the GetColor extension.
            Assert.Equal(QuestionSetCategory.Verbal.GetColor(), colours[1]);
        }

        [Fact]
        public void MarkedUpTextBecomesBoldSpans()
        {
            // Asterisks mark bold text and are dropped: "Tap *Save* now" gives three spans.
            var text = (FormattedString)Convert(new FormattedStringConverter(), "Tap *Save* now");

            Assert.Equal(new[] { "Tap ", "Save", " now" }, text.Spans.Select(s => s.Text));
            Assert.Equal(FontAttributes.Bold, text.Spans[1].FontAttributes);
            Assert.Equal(FontAttributes.None, text.Spans[2].FontAttributes);
        }

        [Theory]
        [InlineData(true, "result_answer_correct.png")]
        [InlineData(false, "result_answer_incorrect.png")]
        public void AnAnswerShowsATickOrACross(bool right, string image)
        {
            Assert.Equal(image, ((FileImageSource)Convert(new ResultAnswerImageConverter(), right)).File);
        }

        /// <summary>
        /// For example, 30 characters give size 24 and 300 characters give size 14.
        /// </summary>
        [Theory]
        [InlineData(30, 24d)]
        [InlineData(100, 20d)]
        [InlineData(200, 18d)]
        [InlineData(300, 14d)]
        public void LongerQuestionsGetSmallerType(int length, double size)
        {
            var question = QuestionViewModel.Create(QuestionSetCategory.Verbal, QuestionSetType.Full);
            // Only the hero text's length varies between rows.
            question.Question = new Question { HeroText = new string('x', length) };

            Assert.Equal(size, Convert(new QuestionViewModelFontSizeConverter(), question, typeof(double)));
        }

        [Theory]
        [InlineData(UniversityType.UK, "UK", true)]
        [InlineData(UniversityType.UK, "International", false)]
        [InlineData(UniversityType.International, "Mars", false)]
        public void AUniversityBoxIsTickedForItsOwnType(UniversityType selected, string box, bool ticked)
        {
            // The parameter names the box, so "Mars", matching no type, is never ticked.
            Assert.Equal(ticked, Convert(new UniversityTypeEnumSelectedValueConverter(), selected, typeof(bool), box));
        }

        [Theory]
        [InlineData(true, "timer_icon_white.png")]
        [InlineData(false, "instructions_icon.png")]
        public void TheTestHeaderShowsTheTimerOrTheInstructionsIcon(bool timer, string image)
        {
            Assert.Equal(image, Convert(new TimeOrInstructionsImageConverter(), timer, typeof(ImageSource)));
        }

        [Theory]
        [InlineData("", false)]
        [InlineData(" ", true)]
        public void OnlyTextIsVisible(string text, bool visible)
        {
            // An empty string is hidden, but a single space counts as text.
            Assert.Equal(visible, Convert(new EmptyStringToVisibilityConverter(), text));
        }

        [Fact]
        public void PersonalityParagraphsBeforeTheirViewModelShowTheWaitingText()
        {
            // A null input means the view model has not arrived yet.
            Assert.Equal(ObsaVik.SimpleStrings.CalculatingResultsText, Convert(new PersonalityParagraphsConverter(), null));
        }

        [Fact]
        public void AnUnknownWebViewCommandIsRejected()
        {
            // The converter yields an action that handles JSON messages from the web view.
            var action = (Action<string>)Convert(new HybridWebViewNavigationActionConverter(), new object());

            // Assert.Throws requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => action("{\"command\":\"dance\"}"));
        }
    }
}
