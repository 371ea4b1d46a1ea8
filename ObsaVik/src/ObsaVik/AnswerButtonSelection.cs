/*
 * Answer button choice where None is -1 and buttons one to five take the values 0 through 4.
 */
namespace ObsaVik
{
    public enum AnswerButtonSelection
    {
        None = -1,
        Button1Selected,
        Button2Selected,
        Button3Selected,
        Button4Selected,
        Button5Selected
    }
}
