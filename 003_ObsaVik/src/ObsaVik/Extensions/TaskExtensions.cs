using System.Threading.Tasks;

namespace ObsaVik.Extensions
{
    public static class TaskExtensions
    {
        public static void SwallowException(this Task task)
        {
            // The empty continuation observes the task, so a fault is not reported as unobserved.
            task.ContinueWith(_ => { });
        }

        public static void Forget(this Task task)
        {
        }
    }
}
