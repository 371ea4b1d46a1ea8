/*
 * Implements IUiContext with one settable CurrentContext object, null until assigned.
 */
namespace ObsaVik.Helpers
{
    public class UiContext : IUiContext
    {
        public UiContext()
        {
        }
        public object CurrentContext { get; set; }
    }
}
