using System.Threading.Tasks;

namespace ObsaVik.Extensions
{
    public static class TaskExtensions
    {
        public static void SwallowException(this Task task)
        {
            // The continuation reads the exception, so a fault is not reported as unobserved.
            task.ContinueWith(t => { var ignored = t.Exception; });
        }

        public static void Forget(this Task task)
        {
        }
    }
}
