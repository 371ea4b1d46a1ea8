/*
 * Turns a list of scores into at most four personality paragraphs plus a message that reports how
 * many were kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Renledor.Services;

namespace ObsaVik.ViewModels
{
	public class PersonalityResultsViewModel : FullResultsViewModel
    {
		public PersonalityResultsViewModel (ITestCompositeService services) : base(services)
		{

		}

		protected override void HandleSuccess(List<ModelTypes.Score> scores)
		{
			// Sorts by sten score descending, with construct type descending as the tiebreak.
			// Take(4) yields fewer paragraphs when fewer scores arrive, and zero for an empty
			// list.
			PersonalityParagraphs = scores.OrderByDescending(x => x.StenScore).ThenByDescending(x => x.ConstructType).Take(4).Select(x => new PersonalityParagraph() { Heading = x.ConstructType, Text = x.ParagraphText } ).ToList();

			PercentileScore = 0;
			// TopStrengthsText reads PersonalityParagraphs, so it must run after the assignment
			// above.
			MessageText = TopStrengthsText();
		}

		List<PersonalityParagraph> _personalityParagraphs = null;


		public List<PersonalityParagraph> PersonalityParagraphs
		{
			get 
			{ 
				return _personalityParagraphs; 
			}
			set
			{ 
				// The extra name "ViewModel" refers to the property below, which returns this same
				// instance.
				this.SetProperty(ref _personalityParagraphs, value, "PersonalityParagraphs", new string[] { "ViewModel" });
			}
		}

		string TopStrengthsText()
		{
			return String.Format(SimpleStrings.TopStrengths, PersonalityParagraphs.Count);
		}

		public PersonalityResultsViewModel ViewModel
		{
			get {
				return this;
			}
		}
	}

	public class PersonalityParagraph
	{
		public string Heading;
		public string Text;
	}
}
