/*
 * Five diversity question categories, numbered 0 to 4 in declared order.
 */
namespace ObsaVik
{
    public enum DiversityCategory
    {
        DivGenderIdentity,
        DivYearBorn,
        DivEthnicGroup,
        DivSexualOrientation,
        DivReligion
    }
}
