// Stand-in for Visual Studio's automation objects: routes each call on an interop interface to the
// member of the same name on a plain object, so that only the members the project calls need code.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace VisualStudio.StandIn
{
    public class StandIn : DispatchProxy
    {
        private object target;

        /// <summary>An object of interface T whose calls go to the members of target.</summary>
        public static T For<T>(object target)
        {
            T proxy = Create<T, StandIn>();
            ((StandIn)(object)proxy).target = target;
            return proxy;
        }

        /// <summary>The plain object behind a stand-in made by For.</summary>
        public static object TargetOf(object proxy)
        {
            return (proxy as StandIn)?.target;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            MethodInfo member = target.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == method.Name && m.GetParameters().Length == args.Length);
            if (member == null)
                throw new NotImplementedException(method.DeclaringType.Name + "." + method.Name + " is not part of the Visual Studio stand-in.");
            try
            {
                return member.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
