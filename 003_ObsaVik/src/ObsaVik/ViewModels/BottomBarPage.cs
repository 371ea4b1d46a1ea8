namespace ObsaVik.ViewModels
{
    public enum BottomBarPage
    {
        Profile,
        Tests,
        Schemes,
        Settings,
    }
}
