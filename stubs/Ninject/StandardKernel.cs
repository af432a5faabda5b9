// Stand-in for the Ninject container, which is not served: loads modules, then builds objects
// by constructor injection ([Inject] constructor, else the widest one it can fill; [Optional]
// parameters get null/default when unresolvable) and fills public [Inject] properties.
// Singletons are cached per kernel; a type with no binding is built only if it is a concrete class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ninject.Modules;

namespace Ninject
{
    public class StandardKernel : IKernel
    {
        private readonly List<NinjectModule> _Modules = new List<NinjectModule>();
        private readonly Dictionary<Type, Binding> _Bindings = new Dictionary<Type, Binding>();
        private readonly Dictionary<Binding, object> _Singletons = new Dictionary<Binding, object>();
        private readonly object _Lock = new object();

        #region Modules

        private void Load(NinjectModule[] modules)
        {
            lock (_Lock)
            {
                foreach (var module in modules)
                {
                    module.Bindings.Clear();
                    module.Load();
                    foreach (var binding in module.Bindings)
                        foreach (var service in binding.Services)
                            _Bindings[service] = binding;
                    _Modules.Add(module);
                }
            }
        }

        /// <summary>
        /// Loads the modules of the assemblies whose file name matches the pattern (e.g. "Obviria*.dll"):
        /// those already loaded, and those found in the current directory.
        /// </summary>
        public void Load(string filePattern)
        {
            var regex = new Regex("^" + Regex.Escape(filePattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => regex.IsMatch(a.GetName().Name + ".dll")).ToList();
            foreach (var file in Directory.GetFiles(Environment.CurrentDirectory, filePattern))
            {
                var name = AssemblyName.GetAssemblyName(file).Name;
                if (!assemblies.Any(a => a.GetName().Name == name))
                    assemblies.Add(Assembly.LoadFrom(file));
            }

            var moduleTypes = assemblies.SelectMany(LoadableTypes)
                .Where(t => typeof(NinjectModule).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Where(t => !_Modules.Any(m => m.GetType() == t));
            Load(moduleTypes.Select(t => (NinjectModule)Activator.CreateInstance(t)).ToArray());
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        public IEnumerable<NinjectModule> GetModules()
        {
            return _Modules.ToList();
        }

        #endregion

        #region Resolution

        public object Resolve(Type service)
        {
            lock (_Lock)
            {
                if (service == typeof(IKernel))
                    return this;
                if (!_Bindings.TryGetValue(service, out var binding))
                {
                    if (!IsSelfBindable(service))
                        throw new ActivationException("No binding available for " + service.FullName);
                    return Create(service);
                }
                if (binding.Singleton && _Singletons.TryGetValue(binding, out var instance))
                    return instance;
                instance = Create(binding.Implementation);
                if (binding.Singleton)
                    _Singletons[binding] = instance;
                return instance;
            }
        }

        private bool CanResolve(Type service)
        {
            return service == typeof(IKernel) || _Bindings.ContainsKey(service) || IsSelfBindable(service);
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters;
        }

        private static bool IsOptional(ParameterInfo parameter)
        {
            return parameter.IsDefined(typeof(OptionalAttribute), false);
        }

        private object Create(Type type)
        {
            var constructors = type.GetConstructors();
            // Ties for the widest usable constructor go to the first one GetConstructors lists;
            // Ninject 3 throws ActivationException when several constructors have the same score.
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                ?? constructors.Where(c => c.GetParameters().All(p => IsOptional(p) || CanResolve(p.ParameterType)))
                               .OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new ActivationException("No usable public constructor on " + type.FullName);

            var arguments = constructor.GetParameters().Select(p =>
                IsOptional(p) && !CanResolve(p.ParameterType)
                    ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
                    : Resolve(p.ParameterType)).ToArray();
            var instance = constructor.Invoke(arguments);

            foreach (var property in type.GetProperties().Where(p => p.IsDefined(typeof(InjectAttribute), true) && p.GetSetMethod() != null))
                property.SetValue(instance, Resolve(property.PropertyType));
            return instance;
        }

        #endregion
    }
}
