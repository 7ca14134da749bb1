/*
 * Stand-in for Mono's System.Drawing.Design.dll, whose static ToolboxService.GetToolboxItems
 * (Assembly, string) only throws NotImplementedException. This assembly holds just that class and
 * method; Mono takes it ahead of its own when its folder is on MONO_PATH.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace System.Drawing.Design
{
    public abstract class ToolboxService
    {
        /// <returns>A ToolboxItem for each public, creatable component type of the assembly that
        /// is not marked [ToolboxItem(false)].</returns>
        public static ICollection GetToolboxItems(Assembly a, string newCodeBase)
        {
            ArrayList items = new ArrayList();
            foreach (Type type in a.GetExportedTypes())
            {
                if (type.IsAbstract || !typeof(IComponent).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                if (ToolboxItemAttribute.None.Equals(TypeDescriptor.GetAttributes(type)[typeof(ToolboxItemAttribute)]))
                    continue;
                items.Add(new ToolboxItem(type));
            }
            return items;
        }
    }
}
