// Stand-in for Ninject, Ninject.Web.Common.OwinHost and Ninject.Web.WebApi, which no registry here
// serves: a kernel with transient bindings and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Dependencies;
using Ninject;
using Owin;

namespace Ninject
{
  /// <summary>
  /// A kernel as the OWIN hook, the resolver and ToMethod take it.
  /// </summary>
  public interface IKernel
  {
  }

  /// <summary>
  /// Gives a new instance on each request. A concrete class resolves without a binding, through its
  /// public constructor with the most parameters that can all be resolved.
  /// </summary>
  public class StandardKernel : IKernel
  {
    private readonly Dictionary<Type, Func<object>> _bindings = new Dictionary<Type, Func<object>>();

    public BindingBuilder<T> Bind<T>()
    {
      return new BindingBuilder<T>(this);
    }

    internal void Bind(Type service, Func<object> create)
    {
      _bindings[service] = create;
    }

    public T Get<T>()
    {
      object instance;
      if (TryGet(typeof(T), out instance))
      {
        return (T)instance;
      }

      throw new InvalidOperationException("No binding is available for " + typeof(T) + ", and it can't be constructed.");
    }

    internal object Construct(Type implementation)
    {
      object instance;
      if (TryConstruct(implementation, out instance))
      {
        return instance;
      }

      throw new InvalidOperationException(implementation + " can't be constructed.");
    }

    internal bool TryGet(Type service, out object instance)
    {
      Func<object> create;
      if (_bindings.TryGetValue(service, out create))
      {
        instance = create();
        return true;
      }

      return TryConstruct(service, out instance);
    }

    private bool TryConstruct(Type service, out object instance)
    {
      instance = null;
      if (service.IsAbstract || service.IsInterface || service.IsPrimitive || service.IsValueType || service == typeof(string) || service.ContainsGenericParameters)
      {
        return false;
      }

      foreach (var constructor in service.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
      {
        var parameters = constructor.GetParameters();
        var arguments = new object[parameters.Length];
        int resolved = 0;
        while (resolved < parameters.Length && TryGet(parameters[resolved].ParameterType, out arguments[resolved]))
        {
          resolved++;
        }

        if (resolved == parameters.Length)
        {
          instance = constructor.Invoke(arguments);
          return true;
        }
      }

      return false;
    }
  }

  public class BindingBuilder<T>
  {
    private readonly StandardKernel _kernel;

    internal BindingBuilder(StandardKernel kernel)
    {
      _kernel = kernel;
    }

    public void To<TImplementation>() where TImplementation : T
    {
      To(typeof(TImplementation));
    }

    public void To(Type implementation)
    {
      _kernel.Bind(typeof(T), () => _kernel.Construct(implementation));
    }

    public void ToSelf()
    {
      To(typeof(T));
    }

    public void ToMethod(Func<IKernel, T> method)
    {
      _kernel.Bind(typeof(T), () => method(_kernel));
    }

    public void ToConstant(T value)
    {
      _kernel.Bind(typeof(T), () => value);
    }
  }
}

namespace Ninject.Web.Common.OwinHost
{
  public static class OwinAppBuilderExtensions
  {
    /// <summary>
    /// Creates the kernel once, for the application's lifetime.
    /// </summary>
    public static IAppBuilder UseNinjectMiddleware(this IAppBuilder app, Func<IKernel> createKernel)
    {
      createKernel();
      return app;
    }
  }
}

namespace Ninject.Web.WebApi
{
  /// <summary>
  /// Web API's resolver over a kernel: null for what the kernel can't resolve.
  /// </summary>
  public class NinjectDependencyResolver : IDependencyResolver
  {
    private readonly StandardKernel _kernel;

    public NinjectDependencyResolver(IKernel kernel)
    {
      _kernel = (StandardKernel)kernel;
    }

    public object GetService(Type serviceType)
    {
      object instance;
      return _kernel.TryGet(serviceType, out instance) ? instance : null;
    }

    public IEnumerable<object> GetServices(Type serviceType)
    {
      object instance;
      return _kernel.TryGet(serviceType, out instance) ? new[] { instance } : Enumerable.Empty<object>();
    }

    public IDependencyScope BeginScope()
    {
      return this;
    }

    public void Dispose()
    {
    }
  }
}
