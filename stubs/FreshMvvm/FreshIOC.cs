/* Stand-in for FreshMvvm's FreshIOC: a small container with one shared instance per registration
   and constructor injection (the public constructor with most parameters). */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreshMvvm
{
    public interface IFreshIOC
    {
        void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;

        T Resolve<T>() where T : class;
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshContainer();
    }

    internal class FreshContainer : IFreshIOC
    {
        private readonly Dictionary<Type, Lazy<object>> _registrations = new Dictionary<Type, Lazy<object>>();

        public void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
        {
            _registrations[typeof(TInterface)] = new Lazy<object>(() => Build(typeof(TImplementation)));
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        private object Resolve(Type type)
        {
            _registrations.TryGetValue(type, out var registration);
            return registration != null ? registration.Value : Build(type);
        }

        private object Build(Type type)
        {
            // The widest constructor is taken even if one of its parameters cannot be resolved,
            // whereas TinyIoC, under FreshIOC, takes the widest one it can fill.
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
