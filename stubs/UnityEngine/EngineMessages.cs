// Stand-in for Unity's engine (message dispatch to scripts), not rebuilt: a plain version that lets the game's scripts run on .NET.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds a script's message methods (public or private, inherited too) by name and calls them.</summary>
    internal static class EngineMessages
    {
        private static readonly Dictionary<(Type, string, Type), MethodInfo> cache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>
        /// The instance method of that name declared nearest the script's own class, taking no
        /// parameter or (when an argument is sent) one the argument fits; null when there is none.
        /// </summary>
        internal static MethodInfo Find(Type type, string name, Type argumentType)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name, argumentType), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = m.GetParameters();
                    if (parameters.Length == 1 && argumentType != null && parameters[0].ParameterType.IsAssignableFrom(argumentType))
                    {
                        found = m;
                        break;
                    }
                    if (parameters.Length == 0)
                    {
                        found = m;
                    }
                }
            }
            cache[(type, name, argumentType)] = found;
            return found;
        }

        /// <summary>Calls the message if the script has it; an exception is reported, not thrown on.</summary>
        internal static object Send(object target, string name, object argument = null)
        {
            MethodInfo m = Find(target.GetType(), name, argument?.GetType());
            if (m == null)
            {
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { argument } : null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.ReportException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls a named method (no arguments) and lets its exception through.</summary>
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null);
            if (m == null)
            {
                throw new MissingMethodException(target.GetType().Name, name);
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
