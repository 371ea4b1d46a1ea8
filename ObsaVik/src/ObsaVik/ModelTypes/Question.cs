/*
 * Models a test question and its answer options, each of which can carry an image both as a URL
 * and as downloaded bytes. HasImage checks for a URL, while HasCachedImage checks for non-empty
 * bytes, so an image can be known but not yet fetched. BestOption and CorrectOption choose an
 * option by its Index value but return its position in the list, not the Index itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObsaVik.ModelTypes
{
    public class Question
    {
        public List<Option> Options;
        public string Code;
        public string QuestionSetId;
        public string HeroText;
        public string Id;
        public int? ScenarioTypeId;
        public string HeroImage;

        public string HeroImageUrl;
        public bool HasImage
        {
            get { return !string.IsNullOrEmpty(HeroImageUrl); }
        }

        public bool HasCachedImage
        {
            get { return ImageData != null && ImageData.Length > 0; }
        }

        public string Blurb;
        public string SmallText;
        public string OptionLayout;
        public double? TimeLimit;
        public double? Difficulty;
        public int? SelectedOption;
        public string ImageMediaType;
        public byte[] ImageData;
        public string Explanation;
        public int? Order;

        public class Option
        {
            public string Label;
            public int? ResponseValue;
            public int Index;
            public string Image;

            public string ImageUrl;
            public bool HasImage
            {
                get { return !string.IsNullOrEmpty(ImageUrl); }
            }

            public string ImageMediaType;
            public byte[] ImageData;
            public bool HasCachedImage
            {
                get { return ImageData != null && ImageData.Length > 0; }
            }
        }

        /// <summary>
        /// Returns the list position of the first option holding the highest Index; with Index
        /// values 2, 5, 5 it returns 1. An empty Options list makes Max throw.
        /// </summary>
        public int BestOption()
        {
            int optionIndex = Options.Max(x => x.Index);
            var best = Options.FirstOrDefault(x => x.Index == optionIndex);
            return Options.IndexOf(best);
        }

        /// <summary>
        /// Gives the position of the first option whose Index is zero or more, or -1 if there is
        /// none; with Index values -1, -1, 3 it returns 2.
        /// </summary>
        public int CorrectOption()
        {
            return Options.FindIndex(o => o.Index >= 0);
        }

    }
}
