// Stand-in for Android.Resource: ids of the views Android's own layouts carry (android.R.id).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Button1 = 16908313;
            public const int Message = 16908299;
        }
    }
}
