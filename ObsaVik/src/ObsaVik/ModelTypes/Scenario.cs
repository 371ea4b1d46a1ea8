using System.Collections.Generic;

namespace ObsaVik.ModelTypes
{
    /// <summary>
    /// A situational judgement scenario: its text and the questions asked about it. Fields, so the
    /// data layer can fill them by ref.
    /// </summary>
    public class Scenario
    {
        public int Id;
        public string Slug;
        public string Label;
        public string Text;
        public List<Question> Questions;
    }
}
