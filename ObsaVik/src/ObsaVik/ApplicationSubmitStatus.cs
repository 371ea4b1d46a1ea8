/*
 * Three states of a submission: in progress, succeeded or failed.
 */
namespace ObsaVik
{
    public enum ApplicationSubmitStatus
    {
        Submitting,
        Success,
        Failed
    }
}
