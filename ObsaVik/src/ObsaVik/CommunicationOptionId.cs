/*
 * Identifiers for communication options, with None as the default zero value.
 */
namespace ObsaVik
{
    public enum CommunicationOptionId
    {
        None,
        ReceiveCommunicationsFromRenledor,
        ReceiveCommunicationsFromEmployer,
        AllowSearching,
        MarketingFrequency
    }
}
