namespace AlvoNia.Services
{
    using SollaRix.Services;

    /// <summary>
    /// Screen values start at zero and are filled in by the splash screen after start-up; reads
    /// before then see zeros.
    /// </summary>
    public class DevicePropertyService : IDevicePropertyService
    {
        public DevicePropertyService ()
        {
        }

        public int ScreenHeightPixels { get; set; }

        public int ScreenWidthPixels { get; set; }

        public int ScreenHeightDP { get; set; }

        public int ScreenWidthDP { get; set; }

        public bool HasSmallScreenSize {
            get {
                // Small means at most 365 dp wide and at most 600 dp tall; for example 360 by 592
                // dp is small, 360 by 640 dp is not.
                return ScreenWidthDP <= 365
                    /*if screen width dp is smaller than iPhone 6 then 
                    it has a small screen*/
                    && !(ScreenHeightDP > 600);
            }
        }
    }
}
