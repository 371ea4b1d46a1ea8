/*
 * Extension that accepts any value and does nothing, so a result can be discarded explicitly.
 */
namespace Renledor.Extensions
{
    public static class GenericExtensions
    {
        public static void Consume<T>(this T ignored) { }
    }
}
