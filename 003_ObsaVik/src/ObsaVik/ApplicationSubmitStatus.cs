namespace ObsaVik
{
    public enum ApplicationSubmitStatus
    {
        Submitting,
        Success,
        Failed,
        Succeeded = Success
    }
}
