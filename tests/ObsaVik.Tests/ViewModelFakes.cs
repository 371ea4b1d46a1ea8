using System;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

// Mvx's IoC is one static container, so view-model tests must not run while another class
// re-registers its services.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ObsaVik.Tests
{
    /// <summary>
    /// Any interface: each call is recorded, answered by the function set for its method name, or
    /// by the return type's default.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();
        public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();

        public static Fake<T> Create(out T instance)
        {
            instance = DispatchProxy.Create<T, Fake<T>>();
            return (Fake<T>)(object)instance;
        }

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            Answers[method] = answer;
            return this;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(Tuple.Create(method.Name, args));
            Func<object[], object> answer;
            if (Answers.TryGetValue(method.Name, out answer))
                return answer(args);
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>Records what view models ask the presenter for.</summary>
    public class RecordingDispatcher : IMvxViewDispatcher
    {
        public readonly List<MvxViewModelRequest> Requests = new List<MvxViewModelRequest>();
        public readonly List<MvxPresentationHint> Hints = new List<MvxPresentationHint>();

        public bool ShowViewModel(MvxViewModelRequest request) { Requests.Add(request); return true; }

        public bool ChangePresentation(MvxPresentationHint hint) { Hints.Add(hint); return true; }

        public static RecordingDispatcher Register()
        {
            if (!Mvx.CanResolve(typeof(ILogService)))
            {
                ILogService log;
                Fake<ILogService>.Create(out log);
                Mvx.RegisterSingleton(log);
            }
            var dispatcher = new RecordingDispatcher();
            Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            return dispatcher;
        }
    }
}
