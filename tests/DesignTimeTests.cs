/*
 * Checks the chart's design-time support: one test runs the toolbox example under Mono and reads
 * its printed toolbox listing, the other drives the smart-tag action list through the property
 * descriptors a designer would use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using GardaLix.SwiffChartGenerator;
using Xunit;

public class DesignTimeTests
{
    [Fact]
    public void ToolboxHoldsTheChartOnceAfterInitialisationAndAfterUpgrade()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        string root = bin;
        // Walks up from the test binaries to the first directory holding stubs, where the stub
        // System.Drawing.Design assembly is found.
        while (!Directory.Exists(Path.Combine(root, "stubs")))
            root = Path.GetDirectoryName(root);

        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "ToolboxExample.exe") + "\"");
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        start.EnvironmentVariables["MONO_PATH"] = Path.Combine(root, "stubs", "System.Drawing.Design", "bin");
        string registry = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
        // A fresh directory per run keeps the example's registry writes apart from earlier runs;
        // it is deleted after a successful run.
        start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
        string output;
        using (Process example = Process.Start(start))
        {
            // Reading all output before waiting keeps the child from blocking on a full pipe.
            output = example.StandardOutput.ReadToEnd();
            example.WaitForExit();
            Assert.True(example.ExitCode == 0, output);
        }
        Directory.Delete(registry, true);

        // The marker splits the output into the listings before and after the upgrade; each half
        // must show the chart exactly once under its category, so a duplicated entry fails.
        string[] steps = output.Split(new[] { "After toolbox upgrade:" }, StringSplitOptions.None);
        Assert.Equal(2, steps.Length);
        foreach (string step in steps)
            Assert.Single(Regex.Matches(step, @"\n  Swiff Chart Generator 4\n    Chart \(GardaLix\.SwiffChartGenerator\.Chart,"));
    }

    [Fact]
    public void SmartTagPanelWritesThroughToTheChart()
    {
        Chart chart = new Chart();
        Type panel_type = typeof(Chart).Assembly.GetType("GardaLix.SwiffChartGenerator.SwiffChartGeneratorDesignerActions");
        DesignerActionList panel = (DesignerActionList)Activator.CreateInstance(panel_type, chart);

        // the designer finds each entry's property on the panel by its member name
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(panel);
        foreach (DesignerActionItem item in panel.GetSortedActionItems())
        {
            if (item is DesignerActionPropertyItem)
                Assert.NotNull(properties[((DesignerActionPropertyItem)item).MemberName]);
        }

        properties["Width"].SetValue(panel, Unit.Pixel(480));
        properties["OutputFormat"].SetValue(panel, OutputFormat.Svg);
        Assert.Equal(Unit.Pixel(480), chart.Width);
        Assert.StartsWith("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"480\"", System.Text.Encoding.UTF8.GetString(chart.ExportAsBinary()));

        // The test expects a percentage width to leave the stored 480-pixel width unchanged.
        properties["Width"].SetValue(panel, Unit.Percentage(50));
        Assert.Equal(Unit.Pixel(480), properties["Width"].GetValue(panel));
    }
}
