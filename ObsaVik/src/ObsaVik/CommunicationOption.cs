/*
 * Holds one toggleable communication setting: its identifier, display title and on/off value.
 */
namespace ObsaVik
{
    public class CommunicationOption
    {
        public CommunicationOptionId Id { get; set; }

        public string Title { get; set; }
        public bool Value  { get; set; }
    }
}
