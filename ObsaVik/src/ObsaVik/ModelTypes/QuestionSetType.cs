/*
 * Full, Practice and Example set types, with None placed last at value 3.
 */
namespace ObsaVik.ModelTypes
{
    public enum QuestionSetType
    {
        Full,
        Practice,
        Example,
        None
    }
}
