/*
 * Holds settable screen width and height in pixels and in DP units, plus a read-only small-screen
 * flag.
 */
namespace SollaRix.Services
{
    public interface IDevicePropertyService
    {
        int ScreenWidthPixels { get; set; }

        int ScreenHeightPixels { get; set; }

        int ScreenWidthDP { get; set; }

        int ScreenHeightDP { get; set; }

        bool HasSmallScreenSize { get; }
    }
}
