<%@ Page Language="C#" %>
<%@ Import Namespace="GardaLix.SwiffChartGenerator" %>
<script runat="server">
    // Test data: a page that drives the chart engine's cache from its query string.
    protected void Page_Load(object sender, EventArgs e)
    {
        Chart chart = new Chart();
        Controls.Add(chart);
        chart.OutputFormat = OutputFormat.Svg;
        chart.Title = Request["title"];
        chart.SetPrivateCacheDir("testcache");
        chart.SetCacheName(Request["name"]);
        chart.UseCache(Request["use"] == "1");
        chart.SetMaxCacheSize(int.Parse(Request["max"] ?? "0"));
        if (Request["clear"] == "1")
            chart.ClearCache();
        else
            Response.Write(chart.GetOutputLocation());
        Response.End();
    }
</script>
