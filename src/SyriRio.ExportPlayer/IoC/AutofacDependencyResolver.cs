/*
 * Adapts an Autofac container to Splat's resolver interface. Lookups with a null or empty contract
 * use unnamed registrations, and any other contract is used as the Autofac name. New registrations
 * are merged into the same container afterwards. Resolving, registering and checking registrations
 * do real work; disposal does nothing, and the unregister and callback members throw.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using Splat;

namespace SyriRio.ExportPlayer.IoC
{
    // Splat doesn't supply an Autofac implementation
    public class AutofacDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// Supplied by the caller and kept for the resolver's whole lifetime; Dispose leaves it
        /// untouched, so whoever built the container must dispose it.
        /// </summary>
        private readonly IContainer _container;

        public AutofacDependencyResolver(IContainer container)
        {
            _container = container;
        }
        
        public void Dispose() { }

        public object GetService(Type serviceType, string contract = null)
        {
            try
            {
                return string.IsNullOrEmpty(contract) ? 
                    _container.Resolve(serviceType) : 
                    _container.ResolveNamed(contract, serviceType);
            }
            catch (Autofac.Core.DependencyResolutionException)
            {
                // A missing or failing registration yields null instead of an exception, so
                // callers must check the result.
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType, string contract = null)
        {
            try
            {
                // Asking Autofac for IEnumerable<T> returns every registration of T, so a type
                // registered twice gives two items.
                var t = typeof(IEnumerable<>).MakeGenericType(serviceType);
                return ((System.Collections.IEnumerable)(string.IsNullOrEmpty(contract) ? _container.Resolve(t) : _container.ResolveNamed(contract, t))).Cast<object>();
             }
            catch (Autofac.Core.DependencyResolutionException)
            {
                return null;
            }
        }

        public void Register(Func<object> factory, Type serviceType, string contract = null)
        {
            var builder = new ContainerBuilder();

            if (string.IsNullOrEmpty(contract))
            {
                builder.Register(x => factory()).As(serviceType).AsImplementedInterfaces();
            }
            else
            {
                builder.Register(x => factory()).Named(contract, serviceType).AsImplementedInterfaces();
            }

            // Update adds the new registration to the existing container rather than building a
            // second one.
            builder.Update(_container);
        }

        public bool HasRegistration(Type serviceType, string contract = null)
        {
            // Only looks up the registration; it neither builds the service nor catches resolution
            // errors.
            return string.IsNullOrEmpty(contract) ?
                _container.IsRegistered(serviceType) :
                _container.IsRegisteredWithName(contract, serviceType);
        }

        /// <summary>
        /// An Autofac container cannot drop registrations, so unregistering is not supported.
        /// </summary>
        public void UnregisterCurrent(Type serviceType, string contract = null)
        {
            throw new NotSupportedException();
        }

        public void UnregisterAll(Type serviceType, string contract = null)
        {
            throw new NotSupportedException();
        }

        public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback)
        {
            throw new NotSupportedException();
        }
    }
}
