namespace ObsaVik.ContentService
{
    /// <summary>
    /// Abstract, so only subtypes such as Page are created. Members are public fields with no
    /// checks, so any of them may be null.
    /// </summary>
    public abstract class Content
    {
        public string Id;
        public string Slug; //Serves for identifying the uri-friendly  identificator of the single content
        public string Type; //type Defines the type which the content belongs to, e.g 'page', 'news'. or any type that is meaningful to the app
        public string Label; //Mandatory label for the content. Important for pages intended for rendering in templates (e.g page, email etc)
        public string LastUpdated; //Last updated timestamp for the content
    }
}
