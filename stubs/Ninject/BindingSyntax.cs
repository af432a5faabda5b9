// Stand-in for the Ninject container, which is not served: the fluent To/ToSelf/InSingletonScope syntax.
namespace Ninject
{
    public class BindingSyntax<T>
    {
        private readonly Binding _Binding;

        internal BindingSyntax(Binding binding)
        {
            _Binding = binding;
        }

        /// <summary>
        /// Ninject's To returns a syntax that has no To; here a repeat overwrites.
        /// </summary>
        public BindingSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _Binding.Implementation = typeof(TImplementation);
            return this;
        }

        public BindingSyntax<T> ToSelf()
        {
            _Binding.Implementation = typeof(T);
            return this;
        }

        public BindingSyntax<T> InSingletonScope()
        {
            _Binding.Singleton = true;
            return this;
        }
    }
}
