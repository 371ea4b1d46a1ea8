/*
 * Holds one result: a raw score, its derived scales, a percentile and descriptive text.
 */
namespace ObsaVik.ModelTypes
{
    public class Score
	{
        public double RawScore;
        public double ZScore;
        public double TScore;
        public double StenScore;
        public int Percentile;
		public string ParagraphText;
		public string ConstructType;
	}
}
