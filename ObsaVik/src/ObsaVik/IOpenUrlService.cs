namespace ObsaVik
{
    public interface IOpenUrlService
    {
        /// <summary>
        /// opens the url.
        /// </summary>
        /// <param name="urlString"></param>
        void OpenUrl(string urlString);
    }
}
