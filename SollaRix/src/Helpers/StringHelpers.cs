using System;
using System.Linq;
using System.Reflection;
using ObsaVik;
using ObsaVik.Helpers;
using ObsaVik.ModelTypes;
using SollaRix.Extensions;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace SollaRix.Helpers
{
    public static class StringHelpers
    {
        public static string StringOrFetchForKey(string message, string localizedStringKey)
        {
            if (string.IsNullOrEmpty(message))
            {
                // Reads a public static field of SimpleStrings whose name matches the key exactly;
                // an unknown key leaves this null and the next line throws.
                var reflectedString = typeof(SimpleStrings).GetFields().FirstOrDefault(f => f.Name.Equals(localizedStringKey));

                return reflectedString.GetValue(null).ToString();
            }

            return message;
        }

        /// <summary>
        /// Heading spans always get size 26 and bold; otherwise a size of zero or less keeps the
        /// label's default size.
        /// </summary>
        static Span MakeSpan(string s, bool isBold, bool isHeading, Color textColour, double fontSize = 0)
        {
            if (isHeading)
                return new Span() { FontAttributes = FontAttributes.Bold, FontSize = 26, Text = s, ForegroundColor = textColour };

            if (fontSize > 0)
                return new Span() { FontAttributes = isBold ? FontAttributes.Bold : FontAttributes.None, FontSize = fontSize, Text = s, ForegroundColor = textColour };

            return new Span() { FontAttributes = isBold ? FontAttributes.Bold : FontAttributes.None, Text = s, ForegroundColor = textColour };
        }

        public static StackLayout FormatAttributedStrings(string str, TextAlignment alignment = TextAlignment.Start, double fontSize = 0)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            var stackLayout = new StackLayout()
            {
                Spacing = 0
            };

            //Split according to HE replacement of <br/> with \\n
            string[] bits = str.Split(new[] { "\n", "\\n" }, StringSplitOptions.None);

            foreach (var bit in bits)
            {
                stackLayout.Children.Add(new Label()
                {
                    FormattedText = FormatAttributedString(bit, fontSize: fontSize),
                    HorizontalTextAlignment = alignment,
                });
            }

            return stackLayout;
        }

        /// <summary>
        /// Markup: text between '*' is bold in boldColor, text between '#' is a heading in the
        /// category colour. For example "a*b*c" makes spans "a", bold "b", "c". An unclosed marker
        /// styles the rest of the string.
        /// </summary>
        public static FormattedString FormatAttributedString(string str, Color? boldColor = null, bool useColorAlways = false, QuestionSetCategory category = QuestionSetCategory.None, double fontSize = 0)
        {
            var fstring = new FormattedString();

            var textColour = Color.Black;

            if (string.IsNullOrEmpty(str))
                return fstring;

            if (!boldColor.HasValue)
                boldColor = Color.Black;

            if (category != QuestionSetCategory.None)
                textColour = category.GetColor();

            //Remove carriage returns
            str = str.Replace("\r", string.Empty);

            var idx = 0;

            //Initially we are not bold, nor are we using galtatiaBlue colour
            var bold = false;
            var blue = false;

            //While we are within a range,
            while (idx < str.Length)
            {
                //Get the next note of interest
                var galtatiaPos = str.IndexOf('#', idx);
                var boldPos = str.IndexOf('*', idx);

                // Takes whichever marker comes first; an index of -1 means that marker is not
                // present.
                if (galtatiaPos > -1 && (boldPos < 0 || galtatiaPos < boldPos)) { //If we encounter galtatiaBlue first,

                    // A span is added even when its text is empty, as with two markers next to
                    // each other.
                    fstring.Spans.Add(MakeSpan(str.Substring(idx, galtatiaPos - idx), false, blue, (blue || useColorAlways) ? textColour : Color.Black, fontSize));

                    // Toggle whether styling is required
                    blue = !blue;

                    // Add the length of the tag that brought us here, to skip the # itself
                    idx = galtatiaPos + 1;
                }
                else if (boldPos > -1) //If we encounter bold first,
                {
                    // Apply bold style until we hit asterisk
                    fstring.Spans.Add(MakeSpan(str.Substring(idx, boldPos - idx), bold, false, (bold || useColorAlways) ? boldColor.Value : Color.Black, fontSize));

                    // Toggle whether styling is required
                    bold = !bold;

                    // Add the length of the tag that brought us here, to skip the * itself
                    idx = boldPos + 1;
                }
                else
                {
                    // Add the rest of the string
                    var textCol = Color.Black;
                    // Bold colour wins over heading colour in the last span, unlike the earlier
                    // spans, which use textColour only when inside '#'.
                    if (useColorAlways || bold)
                    {
                        textCol = boldColor.Value;
                    }
                    else if (blue)
                    {
                        textCol = textColour;
                    }
                    fstring.Spans.Add(MakeSpan(str.Substring(idx), bold, blue, textCol, fontSize));
                    break;
                }
            }

            return fstring;
        }

        /// <summary>
        /// The extension form the pages use: textColor colours all of the text, bold parts
        /// included; isLink underlines the bold parts, which name the link.
        /// </summary>
        public static FormattedString FormatAttributedString(this string str, Color? textColor = null, bool isLink = false)
        {
            var fstring = FormatAttributedString(str, textColor, textColor.HasValue, QuestionSetCategory.None);

            if (isLink)
            {
                foreach (var span in fstring.Spans.Where(s => s.FontAttributes == FontAttributes.Bold))
                    span.TextDecorations = TextDecorations.Underline;
            }

            return fstring;
        }
    }
}
