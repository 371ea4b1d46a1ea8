/*
 * Page content model that adds an Html string to the inherited Content fields.
 */
using ObsaVik.ContentService;

namespace ObsaVik.ModelTypes
{
    public class Page : Content
    {
        public string Html; 
    }
}
