/*
 * Visual Studio package that puts the controls from an installed assembly into one toolbox
 * category. The constructor reads the install folder from the local-machine registry, loads the
 * assembly from that folder, and subscribes to the two toolbox events. If the registry key is
 * absent, it returns before subscribing, so nothing is ever added. Both event handlers clear the
 * category and then re-add every toolbox item found in the assembly.
 */
using System.Runtime.InteropServices;
using System;
using Microsoft.VisualStudio.Shell;
using System.IO;
using Microsoft.Win32;
using System.Drawing.Design;
using System.Reflection;

namespace GardaLix.SwiffChartGenerator.Package
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolboxItems(2)]
    [Guid(GuidList.guidSwiffChartGeneratorToolboxPackagePkgString)]
    [ProvideLoadKey("Standard", "3", "Swiff Chart Generator 4 Toolbox Package", "GardaLix Technologies", 104)]
    public sealed class ToolboxPackage : Microsoft.VisualStudio.Shell.Package
    {
        const string INSTALL_KEY = @"Software\GardaLix Technologies\Swiff Chart Generator 4\Installation";
        const string INSTALL_PATH_VALUE = "ASPNET20ResourceDir";
        const string ASSEMBLY_NAME = "GardaLix.SwiffChartGenerator.dll";
        const string SWIFFCHARTGENERATOR_CATEGORY = "Swiff Chart Generator 4";

        /// <summary>
        /// Set only when the registry key exists; the handlers that read it are attached only in
        /// that same case.
        /// </summary>
        Assembly control_assembly;

        public ToolboxPackage()
        {
            RegistryKey swiffchartgenerator_installation = Registry.LocalMachine.OpenSubKey(INSTALL_KEY);

            // Without the installation key, control_assembly stays null and no handlers are
            // attached, so the toolbox is left untouched.
            if (swiffchartgenerator_installation == null)
                return;

            string installpath = (string)swiffchartgenerator_installation.GetValue(INSTALL_PATH_VALUE);
            swiffchartgenerator_installation.Close();
            control_assembly = Assembly.LoadFile(Path.Combine(installpath, ASSEMBLY_NAME));

            ToolboxInitialized += new EventHandler(OnToolboxInitialized);
            ToolboxUpgraded += new EventHandler(OnToolboxUpgraded);
        }

        private void InstallToolboxItems()
        {
            IToolboxService toolboxservice = (IToolboxService)GetService(typeof(IToolboxService));

            // Each item found in control_assembly goes into the one fixed category, so a later
            // removal by category can find them all.
            foreach (ToolboxItem item in ToolboxService.GetToolboxItems(control_assembly, null))
            {
                toolboxservice.AddToolboxItem(item, SWIFFCHARTGENERATOR_CATEGORY);
            }
        }

        private void RemoveToolboxItems(string category)
        {
            IToolboxService toolboxservice = (IToolboxService)GetService(typeof(IToolboxService));
            ToolboxItemCollection items = toolboxservice.GetToolboxItems(category);

            foreach (ToolboxItem item in items)
            {
                toolboxservice.RemoveToolboxItem(item);
            }
        }

        private void RemoveToolboxItems()
        {
            IToolboxService toolboxservice = (IToolboxService)GetService(typeof(IToolboxService));

            foreach (ToolboxItem item in ToolboxService.GetToolboxItems(control_assembly, null))
            {
                toolboxservice.RemoveToolboxItem(item);
            }
        }

        private void OnToolboxInitialized(object sender, EventArgs e)
        {
            // Clearing the category first keeps a repeated initialization from adding the same
            // items twice.
            RemoveToolboxItems(SWIFFCHARTGENERATOR_CATEGORY);
            InstallToolboxItems();
        }

        private void OnToolboxUpgraded(object sender, EventArgs e)
        {
            RemoveToolboxItems(SWIFFCHARTGENERATOR_CATEGORY);
            // Also removes each of the assembly's items one by one, which reaches any that the
            // category sweep did not find, before reinstalling.
            RemoveToolboxItems();
            InstallToolboxItems();
        }
    }
}
