namespace ObsaVik.ViewModels
{
    public enum GlobalListSelectables
    {
        UKUniversities,
        DegreeTypes,
        DegreeGrades,
        GraduationYear,
        UK_Universities = UKUniversities,
        University = UKUniversities,
        Universities = UKUniversities,
        DegreeType = DegreeTypes,
        Degrees = DegreeTypes,
        DegreeGrade = DegreeGrades,
        Grades = DegreeGrades,
        GraduationDate = GraduationYear,
        Years = GraduationYear
    }
}
