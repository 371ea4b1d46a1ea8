/*
 * Kinds of global selectable list, such as UK universities and degree grades.
 */
namespace ObsaVik.ViewModels
{
    public enum GlobalListSelectables
    {
        UKUniversities,
        DegreeTypes,
        DegreeGrades,
        GraduationYear
    }
}
