<%@ Page Language="C#" %>
<%@ Import Namespace="GardaLix.SwiffChartGenerator" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Chart chart = new Chart();
        Controls.Add(chart);
        chart.OutputFormat = OutputFormat.Png;
        chart.Title = "Sent as the response";
        chart.SetSeriesValuesFromString(0, "3;1;4;1;5");
        chart.ExportAsResponse();
        Response.End();
    }
</script>
