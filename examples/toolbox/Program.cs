/*
 * Does Visual Studio's part for ToolboxPackage and no more: records the installer's registry value,
 * creates the package, hands it a toolbox, raises toolbox initialisation and then upgrade as the
 * host does, and prints the toolbox's items by category after each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GardaLix.SwiffChartGenerator.Package;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

class Program
{
    static void Main()
    {
        // The folder that holds GardaLix.SwiffChartGenerator.dll, where the installer put the control
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\GardaLix Technologies\Swiff Chart Generator 4\Installation"))
            key.SetValue("ASPNET20ResourceDir", AppDomain.CurrentDomain.BaseDirectory);

        ToolboxPackage package = new ToolboxPackage();
        // The toolbox is registered as the package's IToolboxService before either ResetDefaults
        // call. Print shows only what reached it through the members below, so an empty listing
        // means nothing came through that service.
        Toolbox toolbox = new Toolbox();
        ((IServiceContainer)package).AddService(typeof(IToolboxService), toolbox);

        ((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXITEMS);
        toolbox.Print("After toolbox initialisation:");
        ((IVsPackage)package).ResetDefaults((uint)__VSPKGRESETFLAGS.PKGRF_TOOLBOXSETUP);
        // Items stay in the same toolbox between the two calls. The second listing therefore shows
        // the first call's items plus what the upgrade added, less anything RemoveToolboxItem took
        // out.
        toolbox.Print("After toolbox upgrade:");
    }
}

/// <summary>An in-memory toolbox: items by category, with the members that ToolboxPackage calls.</summary>
class Toolbox : IToolboxService
{
    /// <summary>
    /// The default comparer is ordinal and case-sensitive, so "Data" and "data" become separate
    /// categories. Print lists categories in the dictionary's enumeration order, which Dictionary
    /// does not promise to match insertion order.
    /// </summary>
    readonly Dictionary<string, List<ToolboxItem>> categories = new Dictionary<string, List<ToolboxItem>>();

    public void Print(string heading)
    {
        Console.WriteLine(heading);
        foreach (KeyValuePair<string, List<ToolboxItem>> category in categories)
        {
            Console.WriteLine("  " + category.Key);
            foreach (ToolboxItem item in category.Value)
                Console.WriteLine("    " + item.DisplayName + " (" + item.TypeName + ", " + item.AssemblyName.Name + ")");
        }
    }

    public void AddToolboxItem(ToolboxItem toolboxItem, string category)
    {
        // A category's list is made on first add. Nothing checks for duplicates, so the same item
        // added twice is listed twice.
        if (!categories.ContainsKey(category))
            categories[category] = new List<ToolboxItem>();
        categories[category].Add(toolboxItem);
    }

    public ToolboxItemCollection GetToolboxItems(string category)
    {
        List<ToolboxItem> items;
        // ToArray copies the list, so later adds or removals don't show in a collection already
        // handed out. An unknown category gives an empty collection, and a null category gives
        // ArgumentNullException from TryGetValue.
        return new ToolboxItemCollection(categories.TryGetValue(category, out items) ? items.ToArray() : new ToolboxItem[0]);
    }

    public void RemoveToolboxItem(ToolboxItem toolboxItem)
    {
        // Mono's ToolboxItem.Equals compares AssemblyName by reference, so match by name here
        foreach (List<ToolboxItem> items in categories.Values)
        {
            // Removes every match in every category and does nothing when none matches. FullName
            // includes version, culture and public key token, so an item from another version of
            // the assembly stays.
            items.RemoveAll(item => item.TypeName == toolboxItem.TypeName &&
                item.AssemblyName.FullName == toolboxItem.AssemblyName.FullName);
        }
    }

    /// <summary>
    /// The remaining IToolboxService members throw NotSupportedException, so any call the package
    /// makes beyond the three implemented members stops the run with that exception.
    /// </summary>
    public CategoryNameCollection CategoryNames { get { throw new NotSupportedException(); } }
    public string SelectedCategory { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public void AddCreator(ToolboxItemCreatorCallback creator, string format) { throw new NotSupportedException(); }
    public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { throw new NotSupportedException(); }
    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) { throw new NotSupportedException(); }
    public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) { throw new NotSupportedException(); }
    public void AddToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
    public ToolboxItem DeserializeToolboxItem(object serializedObject) { throw new NotSupportedException(); }
    public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
    public ToolboxItem GetSelectedToolboxItem() { throw new NotSupportedException(); }
    public ToolboxItem GetSelectedToolboxItem(IDesignerHost host) { throw new NotSupportedException(); }
    public ToolboxItemCollection GetToolboxItems() { throw new NotSupportedException(); }
    public ToolboxItemCollection GetToolboxItems(IDesignerHost host) { throw new NotSupportedException(); }
    public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host) { throw new NotSupportedException(); }
    public bool IsSupported(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
    public bool IsSupported(object serializedObject, System.Collections.ICollection filterAttributes) { throw new NotSupportedException(); }
    public bool IsToolboxItem(object serializedObject) { throw new NotSupportedException(); }
    public bool IsToolboxItem(object serializedObject, IDesignerHost host) { throw new NotSupportedException(); }
    public void Refresh() { throw new NotSupportedException(); }
    public void RemoveCreator(string format) { throw new NotSupportedException(); }
    public void RemoveCreator(string format, IDesignerHost host) { throw new NotSupportedException(); }
    public void RemoveToolboxItem(ToolboxItem toolboxItem, string category) { throw new NotSupportedException(); }
    public void SelectedToolboxItemUsed() { throw new NotSupportedException(); }
    public object SerializeToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
    public bool SetCursor() { throw new NotSupportedException(); }
    public void SetSelectedToolboxItem(ToolboxItem toolboxItem) { throw new NotSupportedException(); }
}
