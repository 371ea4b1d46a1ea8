/*
 * Mutable settings for a feedback prompt. It holds link details, keys for default texts, and
 * display strings that start empty. It also holds optional ok and cancel callbacks that start
 * null.
 */
using System;

namespace Renledor.Services
{
    public class UserFeedbackDetails 
    {
        public string LinkLabel;
        public string LinkUrlString;
        public Action LinkAction;
        public string DefaultMessageKey;
        public string DefaultOkKey;
        public string DefaultCancelKey;
        public string DefaultLinkLabelKey;
        public string Title = string.Empty;
        public string Message = string.Empty;
        public string Ok = string.Empty;
        public string Cancel = string.Empty;
        public Action OkAction = null;
        public Action CancelAction = null;
    }
}
