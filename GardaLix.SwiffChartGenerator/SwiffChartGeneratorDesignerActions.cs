/*
 * Supplies the design-time smart-tag panel for the chart control. The panel has a "Common
 * properties" header, editable Width, Height and OutputFormat entries, and a link that opens the
 * help. The designer reads and writes the three entries through the matching properties of this
 * list: reads come straight from the wrapped chart, and writes go through its property
 * descriptors. The help link finds the install folder in the registry, builds an HTML Help URL
 * into the compiled help file and starts the Windows help viewer with it. It quietly does nothing
 * when any step fails.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Web.UI.WebControls;

using Microsoft.Win32;
using System.Web;
using System.Diagnostics;

namespace GardaLix.SwiffChartGenerator
{
    /// <summary>
    /// The designer finds every entry below by its member name, so each string passed to an item
    /// must match a member of this class exactly.
    /// </summary>
    internal class SwiffChartGeneratorDesignerActions : DesignerActionList
    {
        /// <summary>
        /// Null when the component passed in is not a Chart, and then every getter below throws.
        /// </summary>
        private Chart chart;

        public SwiffChartGeneratorDesignerActions(IComponent _chart)
            : base(_chart)
        {
            this.chart = _chart as Chart;
        }

        private PropertyDescriptor GetProperty(string name)
        {
            // Uses TypeDescriptor, so the designer's view of the chart's properties is used; an
            // unknown name throws ArgumentException carrying the name as the parameter.
            PropertyDescriptor pd = TypeDescriptor.GetProperties(chart)[name];

            if (pd == null)
            {
                throw new ArgumentException(@"Invalid property.", name);
            }

            return pd;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection collection = new DesignerActionItemCollection();

            string category = @"Common properties";
            collection.Add(new DesignerActionHeaderItem(category));

            collection.Add(new DesignerActionPropertyItem("Width", "Width", category, "Specifies the width of the chart"));
            collection.Add(new DesignerActionPropertyItem("Height", "Height", category, @"Specifies the height of the chart"));
            collection.Add(new DesignerActionPropertyItem("OutputFormat", "Output Format", category, @"Specifies the output format of the generated chart"));

            // "OnHelp" must match the method name below, and the empty category keeps the link out
            // of the Common properties group.
            collection.Add(new DesignerActionMethodItem(this, "OnHelp", @"Using Swiff Chart Generator in ASP.NET...", "", @"Open Documentation"));

            return collection;
        }

        /// <returns>The install directory (with the trailing backslash) or null if failed.</returns>
        static string GetInstallDir()
        {
            // try to read the install path from the registry key
            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey regKey = null;
            // If the key cannot be opened, regKey stays null and the GetValue call below throws,
            // which the second catch turns into null; so every failure ends at the null return.
            try
            {
                regKey = hklm.OpenSubKey("SOFTWARE\\GardaLix Technologies\\Swiff Chart Generator 4\\Installation");
            }
            catch (Exception)
            {
                regKey = null;
            }

            object o = null;
            try
            {
                o = regKey.GetValue("InstallPath");
                regKey.Close();
            }
            catch (Exception)
            {
                o = null;
            }
            // A missing value, or one stored as a non-string type, yields null.
            if (o == null || !(o is string))
            {
                return null;
            }
            string value = (string)o;
            if (value.Length == 0)
            {
                return null;
            }
            // Lets callers append a file name directly: "C:\App" becomes "C:\App\".
            if (!value.EndsWith("\\"))
            {
                value = value + "\\";
            }

            return value;
        }

        /// <returns>The windows directory (with the trailing backslash) or null if failed.</returns>
        static string GetWindowsDirectory()
        {
            // get the windows directory in %WinDir%
            string s = System.Environment.ExpandEnvironmentVariables("%WinDir%");
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            if (!s.EndsWith("\\"))
            {
                s = s + "\\";
            }

            return s;
        }

        protected void OnHelp()
        {
            // Without an install folder there is no help file to point at, so the link silently
            // does nothing.
            string installDir = GetInstallDir();
            if (installDir == null)
            {
                return;
            }

            // Path to the documentation file (CHM)
            string docsPath = installDir + "SwiffChartGen.chm";

            // An HTML reference
            string docsRef = "/userguide/ugUsingInASPNET.htm";

            // Path to the windows help
            string helpPath = GetWindowsDirectory() + "hh.exe";

            // Final MSITStore URI to the specified HTML page
            string uri = "mk:@MSITStore:" + docsPath + "::" + docsRef;

            // Passes the URI as the viewer's only argument; an install folder of "C:\App\" gives
            // "mk:@MSITStore:C:\App\SwiffChartGen.chm::/userguide/ugUsingInASPNET.htm". Any
            // failure to start is swallowed, so a design-time click never raises an error.
            try
            {
                Process.Start(
                        helpPath,
                        uri);
            }
            catch (Exception)
            {
                // just ignore any exception
            }

            return;
        }

        public Unit Width
        {
            get { return chart.Width; }
            // Writes go through the property descriptor rather than assigning chart.Width, so the
            // designer is told of the change and can record it; reads go straight to the control.
            set { GetProperty("Width").SetValue(chart, value); }
        }

        public Unit Height
        {
            get { return chart.Height; }
            set { GetProperty("Height").SetValue(chart, value); }
        }

        public OutputFormat OutputFormat
        {
            get { return chart.OutputFormat; }
            set { GetProperty("OutputFormat").SetValue(chart, value); }
        }

    }
}
