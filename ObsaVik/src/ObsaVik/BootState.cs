/*
 * Startup states, with Processing first at zero, followed by which screen to show.
 */
namespace ObsaVik
{
    public enum BootState
    {
        Processing,
        ShowWelcome,
        ShowSignUp,
        ShowLogin,
        ShowEnterVerficationCode,
        ShowCreateProfilePrompt,
        ShowTestHexagon,
        ShowLockedout
    }
}
