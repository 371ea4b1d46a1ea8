namespace DORTALIX.ViewModels
{
    /// <summary>
    /// Wraps one navigation parameter; the view-model loader hands Value to a one-parameter Init.
    /// </summary>
    public class NavigationParameter<T>
    {
        public NavigationParameter(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
