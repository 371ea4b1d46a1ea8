// Stand-in for Android.OS.Bundle: the saved-state bag passed to OnCreate and Forms.Init (the app never reads it).
namespace Android.OS
{
    public class Bundle
    {
    }
}
