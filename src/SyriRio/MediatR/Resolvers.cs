using System;
using System.Collections.Generic;

namespace MediatR
{
    /// <summary>
    /// Generic factory for retrieving all instances of a given service
    /// </summary>
    /// <param name="serviceType">Service to resolve</param>
    /// <returns>All instances of service</returns>
    public delegate IEnumerable<object> MultiInstanceFactory(Type serviceType);

    /// <summary>
    /// Generic service factory for a single instance of a service
    /// </summary>
    /// <param name="serviceType">Service to resolve</param>
    /// <returns>Instance of service</returns>
    public delegate object SingleInstanceFactory(Type serviceType);
}
