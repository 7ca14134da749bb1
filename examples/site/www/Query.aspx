<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        QueryChart.SetDataFromQuery();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>A chart fed by its query string</title></head>
<body>
    <gl:Chart ID="QueryChart" runat="server" OutputFormat="Png" />
    <p><%= QueryChart.SeriesCount %> series read from the query string.</p>
</body>
</html>
