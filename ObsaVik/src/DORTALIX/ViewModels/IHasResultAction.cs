/*
 * Exposes a settable callback that receives a T result, plus a Dismiss method.
 */
using System;

namespace DORTALIX.ViewModels
{
    public interface IHasResultAction<T>
    {
        Action<T> ResultAction { get; set; }

        void Dismiss();
    }
}
