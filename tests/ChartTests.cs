using GardaLix.SwiffChartGenerator;
using Xunit;

public class ChartTests
{
    [Fact]
    public void Smoke()
    {
        Chart chart = new Chart();
        chart.SetSeriesValuesFromString(0, "1;2;3");
        Assert.Equal(2.0, chart.GetSeriesValue(0, 1));
    }
}
