/*
 * Example test steps: show the question, show the answer, then done.
 */
namespace ObsaVik.ViewModels
{
    public enum ExampleTestState
    {
        ShowQuestion,
        ShowAnswer,
        Done,
    }
}
