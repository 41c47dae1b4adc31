// Stand-in for Mono.Android's Android.Runtime: the attributes the generated code carries, and
// ResourceIdManager, which hands the application's resource ids on to its libraries.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        static bool updated;

        // As Mono.Android does: the assembly marked IsApplication updates the ids of the libraries
        // once. An app whose designer is no application's (as here) has nothing to hand on.
        public static void UpdateIdValues()
        {
            if (updated)
                return;
            updated = true;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var designer = assembly.GetCustomAttributes<ResourceDesignerAttribute>().FirstOrDefault(a => a.IsApplication);
                var update = designer == null ? null : assembly.GetType(designer.FullName)?.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static);
                if (update != null)
                {
                    update.Invoke(null, null);
                    return;
                }
            }
        }
    }
}
