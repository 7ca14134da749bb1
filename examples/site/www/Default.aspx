<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        FlashChart.Title = "Sales by quarter";
        FlashChart.SetCategoriesFromString("Q1;Q2;Q3;Q4");
        FlashChart.SetSeriesValuesFromString(0, "12;15;9;20");

        ImageChart.Title = "Sales by quarter";
        ImageChart.Subtitle = "2025 and 2026";
        ImageChart.SetCategoriesFromString("Q1;Q2;Q3;Q4");
        ImageChart.SetSeriesCaptionsFromString("2025;2026");
        ImageChart.SetSeriesValuesFromString(0, "12;15;9;20");
        ImageChart.SetSeriesValuesFromArray(1, new decimal[] { 14, 11, 17, 22 });
        ImageChart.SetSeriesColor(1, System.Drawing.Color.SeaGreen);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Swiff Chart Generator example</title></head>
<body>
    <h1>A Flash chart</h1>
    <gl:Chart ID="FlashChart" runat="server" />
    <h1>An image chart (PNG)</h1>
    <gl:Chart ID="ImageChart" runat="server" OutputFormat="Png" Width="400" Height="300" />
    <p>
        <a href="Query.aspx?title=From+the+query&amp;categories=A;B;C&amp;series=3;5;2&amp;seriesxy=1;4;2;6;3;1">A chart fed by its query string</a> |
        <a href="Export.aspx">A chart sent as the response</a>
    </p>
</body>
</html>
