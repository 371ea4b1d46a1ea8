// Stands in for MvvmCross.Platform (4.x): the static Mvx IoC facade with constructor injection and lazy
// singletons, type scanning for registration, tracing, the main-thread dispatcher and the value converter base.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        static readonly object s_lock = new object();
        static readonly Dictionary<Type, Func<object>> s_resolvers = new Dictionary<Type, Func<object>>();

        static Mvx()
        {
            // What MvvmCross's setup registers before the app: the loader and the view dispatcher.
            LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            LazyConstructAndRegisterSingleton<IMvxViewDispatcher, MvxViewDispatcher>();
        }

        public static T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public static object Resolve(Type type)
        {
            object instance;
            if (!TryResolve(type, out instance))
                throw new MvxException("Failed to resolve type {0}", type.FullName);
            return instance;
        }

        public static bool CanResolve(Type type)
        {
            lock (s_lock)
                return s_resolvers.ContainsKey(type);
        }

        public static bool TryResolve(Type type, out object instance)
        {
            Func<object> resolver;
            lock (s_lock)
                s_resolvers.TryGetValue(type, out resolver);
            instance = resolver?.Invoke();
            return resolver != null;
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), () => instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            RegisterSingleton(typeof(TInterface), new MvxLazySingleton(() => IocConstruct(typeof(TType))).Get);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), new MvxLazySingleton(() => constructor()).Get);
        }

        /// <summary>A later registration for the same type replaces the earlier one.</summary>
        public static void RegisterSingleton(Type type, Func<object> resolver)
        {
            lock (s_lock)
                s_resolvers[type] = resolver;
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        /// <summary>Uses the public constructor with the most parameters that are all registered.</summary>
        public static object IocConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (ctor == null)
                throw new MvxException("No constructor of {0} has only registered parameter types", type.FullName);
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static void Trace(string format, params object[] args)
        {
            TaggedTrace(MvxTraceLevel.Diagnostic, format, args);
        }

        public static void Error(string format, params object[] args)
        {
            TaggedTrace(MvxTraceLevel.Error, format, args);
        }

        static void TaggedTrace(MvxTraceLevel level, string format, object[] args)
        {
            object trace;
            if (TryResolve(typeof(IMvxTrace), out trace))
            {
                ((IMvxTrace)trace).Trace(level, "mvx", format, args);
                return;
            }
            var text = level + ": " + (args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));
            if (level == MvxTraceLevel.Error)
                Console.Error.WriteLine(text);
            else
                System.Diagnostics.Debug.WriteLine(text);
        }
    }

    /// <summary>Built once on first use, under a lock; a failed build is retried on the next resolve.</summary>
    sealed class MvxLazySingleton
    {
        readonly Func<object> _create;
        object _instance;
        bool _created;

        public MvxLazySingleton(Func<object> create)
        {
            _create = create;
        }

        public object Get()
        {
            lock (this)
            {
                if (!_created)
                {
                    _instance = _create();
                    _created = true;
                }
                return _instance;
            }
        }
    }
}

namespace MvvmCross.Platform.Core
{
    /// <summary>
    /// Runs an action on the UI thread: inline when already on it, queued otherwise. The platform registers it;
    /// while none is registered, actions run inline on the calling thread.
    /// </summary>
    public interface IMvxMainThreadDispatcher
    {
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }
}

namespace MvvmCross.Platform.IoC
{
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; private set; }

        public Type ImplementationType { get; private set; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>Non-abstract types of the assembly that have a public instance constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(t => !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => t.GetConstructors().Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>One lazily built instance per implementation, shared by all of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                Func<object> resolver = new MvxLazySingleton(() => Mvx.IocConstruct(implementation)).Get;
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.RegisterSingleton(serviceType, resolver);
            }
        }
    }

    /// <summary>Kept by the linker hint file only; no member is called.</summary>
    public class MvxPropertyInjector
    {
    }
}

namespace MvvmCross.Platform.Platform
{
    /// <summary>
    /// Only two levels are defined here. MvvmCross's MvxTraceLevel has Diagnostic, Warning and
    /// Error.
    /// </summary>
    public enum MvxTraceLevel
    {
        Diagnostic,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }
}

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        /// <summary>
        /// Only this formatting constructor is defined here, so every message goes through
        /// string.Format even when no arguments are given, and a brace in the text is read as a
        /// format item. MvvmCross's MvxException also has a constructor for a plain message and one
        /// that takes an inner exception.
        /// </summary>
        public MvxException(string message, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, message, args))
        {
        }
    }
}

namespace MvvmCross.Platform.Converters
{
    public abstract class MvxValueConverter<TFrom, TTo>
    {
        /// <summary>
        /// Only the typed Convert hook is declared here, and nothing calls it. MvvmCross's class
        /// implements IMvxValueConverter, whose object-typed Convert casts the value and calls this
        /// method, and it also has a ConvertBack.
        /// </summary>
        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);
    }
}
