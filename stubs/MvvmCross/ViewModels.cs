// Stands in for MvvmCross.Core.ViewModels (4.x): view-model base classes with main-thread INPC and
// navigation, bundles and requests, presentation hints, the application with its app start, and the
// view-model loader (IoC construction, Init by parameter name, then Start).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MvvmCross.Core;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core
{
    static class MvxMainThread
    {
        /// <summary>Through the registered IMvxMainThreadDispatcher, or inline while there is none.</summary>
        public static void Run(Action action)
        {
            object dispatcher;
            if (Mvx.TryResolve(typeof(IMvxMainThreadDispatcher), out dispatcher))
                ((IMvxMainThreadDispatcher)dispatcher).RequestMainThreadAction(action);
            else
                action();
        }
    }
}

namespace MvvmCross.Core.Navigation
{
    /// <summary>Navigation parameters travel as strings, as in MvvmCross.</summary>
    static class MvxParameterValues
    {
        /// <summary>The public properties and fields of a parameter object, as invariant strings.</summary>
        public static IDictionary<string, string> ToSimplePropertyDictionary(object input)
        {
            var result = new Dictionary<string, string>();
            if (input == null)
                return result;
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    result[property.Name] = ToText(property.GetValue(input));
            foreach (var field in input.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                result[field.Name] = ToText(field.GetValue(input));
            return result;
        }

        static string ToText(object value)
        {
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object FromText(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (text == null || (underlying != null && text.Length == 0))
                return underlying == null && type.IsValueType ? Activator.CreateInstance(type) : null;
            type = underlying ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        protected void InvokeOnMainThread(Action action)
        {
            MvxMainThread.Run(action);
        }
    }

    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>Raised on the main thread, as MvvmCross does.</summary>
        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            var args = new PropertyChangedEventArgs(whichProperty);
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null) where TViewModel : IMvxViewModel
        {
            var parameterBundle = new MvxBundle(MvxParameterValues.ToSimplePropertyDictionary(parameterValuesObject));
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy));
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(hint);
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        protected MvxViewModel()
        {
        }

        /// <summary>Called by the loader after every Init.</summary>
        public virtual void Start()
        {
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle()
            : this(null)
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }

        public void Write(object toStore)
        {
            foreach (var pair in MvxParameterValues.ToSimplePropertyDictionary(toStore))
                Data[pair.Key] = pair.Value;
        }
    }

    public class MvxRequestedBy
    {
    }

    public class MvxViewModelRequest
    {
        /// <summary>
        /// requestedBy is accepted but dropped here. MvvmCross keeps it on the request's
        /// RequestedBy property.
        /// </summary>
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
            : base(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy)
        {
        }
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
        {
        }
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>The creatable types of the application's own assembly.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().Assembly.CreatableTypes();
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            ShowViewModel<TViewModel>();
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// Builds the view model through the IoC, calls each public Init with the request's parameter values,
        /// then Start. A Task from Init is not awaited; its failure goes to Mvx.Error.
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var values = request.ParameterValues ?? new Dictionary<string, string>();
            foreach (var init in viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Init"))
            {
                var parameters = init.GetParameters();
                var args = parameters.Select(p => Argument(p, parameters.Length, values)).ToArray();
                try
                {
                    var task = init.Invoke(viewModel, args) as Task;
                    task?.ContinueWith(t => Mvx.Error("Init of {0} failed: {1}", request.ViewModelType.Name, t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            viewModel.Start();
            return viewModel;
        }

        /// <summary>
        /// By name, ignoring case. A lone class parameter is built and filled property by property; a lone simple
        /// parameter with no name match takes the only value there is (a wrapped value such as NavigationParameter&lt;T&gt;).
        /// </summary>
        static object Argument(ParameterInfo parameter, int count, IDictionary<string, string> values)
        {
            var type = parameter.ParameterType;
            var key = values.Keys.FirstOrDefault(k => string.Equals(k, parameter.Name, StringComparison.OrdinalIgnoreCase));
            if (key != null)
                return MvxParameterValues.FromText(values[key], type);
            if (count == 1 && type.IsClass && type != typeof(string))
            {
                var complex = Activator.CreateInstance(type, true);
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    var name = values.Keys.FirstOrDefault(k => string.Equals(k, property.Name, StringComparison.OrdinalIgnoreCase));
                    if (name != null && property.GetSetMethod(true) != null)
                        property.SetValue(complex, MvxParameterValues.FromText(values[name], property.PropertyType));
                }
                return complex;
            }
            if (count == 1 && values.Count == 1)
                return MvxParameterValues.FromText(values.Values.First(), type);
            if (parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
