/*
 * Holds one pre-test screen: its HTML content and a screen value.
 */
namespace ObsaVik.ModelTypes
{
    public class PreTestScreen
    {
        public string Html;
        public string Screen;
    }
}
