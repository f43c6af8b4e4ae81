/*
 * Picks loaded assemblies whose full name contains Connect.Module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Connect.UnityBridge
{
    public static class Assemblies
    {
        public static IEnumerable<Assembly> GetConnectModuleAssemblies()
        {
            // A case-sensitive substring test over the whole full name, including the version and
            // culture parts.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("Connect.Module"));
        }
    }
}
