/*
 * User feedback contract: a visibility flag, observers to show or hide and to push details, and
 * methods that show alerts, confirmations and links.
 */
using System;

namespace Renledor.Services
{
    public interface IUserFeedbackService
    {
        /// <summary>
        /// Both older string properties are marked obsolete in favour of the matching fields on the
        /// details object.
        /// </summary>
        [Obsolete("Use MessageDetails.Message")]
        string Message { get; }

        [Obsolete("Use MessageDetails.DefaultMessageKey")]
        string DefaultMessageKey { get; }
        bool Visible { get; }

        IObserver<bool> ShowOrHide { get; }

        IObserver<UserFeedbackDetails> Details { get; }

        void ShowAlert(UserFeedbackDetails details);
        void ShowConfirmation(UserFeedbackDetails details);
        void ShowLink(UserFeedbackDetails details);
    }
}
