// Stand-in for the vendor device host: how its objects reach the program. Each stand-in object is handed
// over as a transparent proxy that can be cast to the COM interfaces it names and passes every call to the
// object's member of the same name, so a stand-in holds only the members the program calls. Under Mono an
// interface pointer made from a managed object comes back to the program as that object, so the program's
// ComImport interfaces end up calling these proxies directly.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace CameraHost
{
    internal sealed class Stand : RealProxy, IRemotingTypeInfo
    {
        private readonly object m_target;
        private readonly string[] m_interfaces;

        private Stand(object target, string[] interfaces)
            : base(typeof(MarshalByRefObject))
        {
            m_target = target;
            m_interfaces = interfaces;
        }

        /// <summary>
        /// The object as the program sees it: castable to each interface named (by its simple name).
        /// </summary>
        public static object For(object target, params string[] interfaces)
        {
            return new Stand(target, interfaces).GetTransparentProxy();
        }

        /// <summary>
        /// The stand-in object behind a proxy made by For, or null.
        /// </summary>
        public static T Of<T>(object proxy) where T : class
        {
            Stand stand = proxy != null && RemotingServices.IsTransparentProxy(proxy) ? RemotingServices.GetRealProxy(proxy) as Stand : null;
            return stand != null ? stand.m_target as T : null;
        }

        /// <summary>
        /// An interface pointer for a native out parameter; the program's marshalling turns it back into the proxy.
        /// </summary>
        public static IntPtr Pointer(object proxy)
        {
            return proxy == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(proxy);
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return Array.IndexOf(m_interfaces, fromType.Name) >= 0;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            MethodInfo method = m_target.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == call.MethodName && Fits(m.GetParameters(), args));
            if (method == null)
            {
                return new ReturnMessage(new NotImplementedException(m_target.GetType().Name + "." + call.MethodName), call);
            }
            try
            {
                return new ReturnMessage(method.Invoke(m_target, args), args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] != null && !parameters[i].IsOut && !(type.IsByRef ? type.GetElementType() : type).IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
