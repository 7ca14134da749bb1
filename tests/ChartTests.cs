/*
 * Tests for the Chart class, run under xUnit. The first group loads data from strings, arrays and
 * a text file, then reads it back through the getters, including custom separators and locale
 * symbols. The second group exports the shared SampleChart in each output format and checks
 * signatures, content, file output and value clamping. The last test checks which exception each
 * bad input or missing context raises.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using GardaLix.SwiffChartGenerator;
using Xunit;

public class ChartTests
{
    /// <summary>
    /// Latin-1 maps every byte 0–255 to exactly one char, so binary headers and PDF text compare
    /// byte for byte.
    /// </summary>
    static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

    /// <summary>
    /// Every export test uses this same fixture. It has three values with series 0 in red and value
    /// index 2 in green, so each format can be checked for the same title, colours and frame rate.
    /// </summary>
    static Chart SampleChart(OutputFormat format)
    {
        Chart chart = new Chart();
        chart.OutputFormat = format;
        chart.Title = "Sales";
        chart.FrameRate = 24;
        chart.SetSeriesValuesFromString(0, "1;2;4");
        chart.SetSeriesColor(0, Color.Red);
        chart.SetSeriesValueColor(0, 2, "#00ff00");
        return chart;
    }

    [Fact]
    public void DataFromStringsIsReadBack()
    {
        Chart chart = new Chart();
        chart.SetCategoriesFromString("Jan;Feb;Mar");
        chart.SetSeriesCaptionsFromString("North;South");
        chart.SetSeriesValuesFromString(0, "1;2.5;3");
        chart.SetSeriesXValuesFromString(1, "10;20");
        chart.SetSeriesZValuesFromString(1, "7");
        // X and Y alternate in this string, giving points (5,50) and (6,60), so index 1 reads back
        // X 6 and Y 60.
        chart.SetSeriesXYValuesFromString(2, "5;50;6;60");
        // Setting a caption on series 3 is enough to raise SeriesCount to 4. ValuesCount is 3, the
        // length of the longest value list.
        chart.SetSeriesCaption(3, "West");

        Assert.Equal("Feb", chart.GetCategory(1));
        Assert.Equal("South", chart.GetSeriesCaption(1));
        Assert.Equal(2.5, chart.GetSeriesValue(0, 1));
        Assert.Equal(20, chart.GetSeriesXValue(1, 1));
        Assert.Equal(7, chart.GetSeriesZValue(1, 0));
        Assert.Equal(6, chart.GetSeriesXValue(2, 1));
        Assert.Equal(60, chart.GetSeriesYValue(2, 1));
        Assert.Equal(4, chart.SeriesCount);
        Assert.Equal(3, chart.ValuesCount);
        Assert.Equal(";", chart.GetSeparators());

        chart.ClearAll();
        Assert.Equal(0, chart.SeriesCount);
        // ClearAll also removes categories, so even index 0 is out of range afterwards.
        Assert.Throws<ArgumentOutOfRangeException>(() => chart.GetCategory(0));
    }

    [Fact]
    public void DataFromArraysIsReadBack()
    {
        Chart chart = new Chart();
        chart.SetCategoriesFromArray(new[] { "Q1", "Q2" });
        chart.SetSeriesCaptionsFromArray(new[] { "Income" });
        chart.SetSeriesYValuesFromArray(0, new decimal[] { 1.5m, 2.25m });
        chart.SetSeriesXValuesFromArray(0, new int[] { 3, 4 });

        Assert.Equal("Q2", chart.GetCategory(1));
        Assert.Equal("Income", chart.GetSeriesCaption(0));
        Assert.Equal(2.25, chart.GetSeriesYValue(0, 1));
        Assert.Equal(4, chart.GetSeriesXValue(0, 1));
    }

    [Fact]
    public void OtherSeparatorsAndLocaleSymbols()
    {
        Chart chart = new Chart();
        // Each character of the string acts as a separator. With the true flag the test expects
        // "||" to produce no empty value, which is why three values are read.
        chart.SetSeparators("|/", true);
        chart.SetLocaleInfo(LocaleInfoType.DecimalSeparator, ",");
        chart.SetLocaleInfo(LocaleInfoType.ThousandSeparator, " ");
        // With a space as thousand separator and a comma as decimal separator, "1 234,5" reads as
        // 1234.5.
        chart.SetSeriesValuesFromString(0, "1 234,5||2,25/3");

        Assert.Equal("|/", chart.GetSeparators());
        Assert.Equal(3, chart.ValuesCount);
        Assert.Equal(1234.5, chart.GetSeriesValue(0, 0));
        Assert.Equal(2.25, chart.GetSeriesValue(0, 1));
    }

    [Fact]
    public void TextFileByRowsAndByColumns()
    {
        string file = Path.GetTempFileName();
        // The blank line is expected to be skipped. The first row holds the categories and the
        // first column holds the captions.
        File.WriteAllText(file, "x;Jan;Feb\n\nNorth;1;2\nSouth;3;4\n");
        Chart chart = new Chart();
        chart.SetUnicode(true);

        chart.SetDataFromTxtFile(file, false, true, true);
        Assert.Equal("Feb", chart.GetCategory(1));
        Assert.Equal("South", chart.GetSeriesCaption(1));
        Assert.Equal(2, chart.GetSeriesValue(0, 1));

        // The true argument transposes the table. Categories become North and South, series 0 is
        // the Jan column (1, 3), so value 1 is 3 rather than 2.
        chart.SetDataFromTxtFile(file, true, true, true);
        Assert.Equal("South", chart.GetCategory(1));
        Assert.Equal("Feb", chart.GetSeriesCaption(1));
        Assert.Equal(3, chart.GetSeriesValue(0, 1));
        File.Delete(file);
    }

    [Theory]
    [InlineData(OutputFormat.Flash, "FWS")]
    [InlineData(OutputFormat.Jpeg, "\xFF\xD8\xFF")]
    [InlineData(OutputFormat.Png, "\x89PNG")]
    [InlineData(OutputFormat.Svg, "<svg")]
    [InlineData(OutputFormat.Pdf, "%PDF")]
    public void EachFormatStartsWithItsSignature(OutputFormat format, string signature)
    {
        byte[] bytes = SampleChart(format).ExportAsBinary();
        // Only the first signature.Length bytes are compared, so any data after the header is
        // ignored.
        Assert.Equal(signature, Latin1.GetString(bytes, 0, signature.Length));
    }

    [Fact]
    public void TheOutputCarriesTheChart()
    {
        string svg = Encoding.UTF8.GetString(SampleChart(OutputFormat.Svg).ExportAsBinary());
        Assert.Contains(">Sales</text>", svg);
        Assert.Contains("fill=\"#ff0000\"", svg);
        Assert.Contains("fill=\"#00ff00\"", svg);

        Assert.Contains("(Sales) Tj", Latin1.GetString(SampleChart(OutputFormat.Pdf).ExportAsBinary()));

        byte[] swf = SampleChart(OutputFormat.Flash).ExportAsBinary();
        // Bytes 4–7 of the SWF header hold the total file length as an Int32.
        Assert.Equal(swf.Length, BitConverter.ToInt32(swf, 4));
        // The top 5 bits of byte 8 give the bit width n of each of the four RECT fields. For n =
        // 15 that is 5 + 60 = 65 bits, rounded up to 9 bytes.
        int rect = (5 + 4 * (swf[8] >> 3) + 7) / 8;
        // The +1 skips the fractional byte, which comes first, so this reads the integer part.
        Assert.Equal(24, swf[8 + rect + 1]);    // frame rate, 8.8 fixed point after the header and the RECT

        using (Bitmap png = new Bitmap(new MemoryStream(SampleChart(OutputFormat.Png).ExportAsBinary())))
        {
            Assert.Equal(300, png.Width);
            Assert.Equal(Color.Red.ToArgb(), png.GetPixel(20, 210).ToArgb());   // the first bar
            Assert.Equal(Color.White.ToArgb(), png.GetPixel(20, 45).ToArgb());
        }
    }

    [Fact]
    public void ExportAsFileWritesTheChart()
    {
        string file = Path.GetTempFileName();
        Chart chart = SampleChart(OutputFormat.Svg);
        chart.ExportAsFile(file);
        Assert.Equal(chart.ExportAsBinary(), File.ReadAllBytes(file));
        File.Delete(file);
    }

    [Fact]
    public void QualityAndCompressionLevelAreClamped()
    {
        Chart chart = SampleChart(OutputFormat.Jpeg);
        // Quality is clamped to 0..100. At 0 the JPEG must come out smaller than at 100.
        chart.JpgQuality = 150;
        Assert.Equal(100, chart.JpgQuality);
        int best = chart.ExportAsBinary().Length;
        chart.JpgQuality = -5;
        Assert.Equal(0, chart.JpgQuality);
        Assert.True(chart.ExportAsBinary().Length < best);

        // The PNG compression level is clamped to 0..9.
        chart.PngCompressionLevel = 12;
        Assert.Equal(9, chart.PngCompressionLevel);
        chart.PngCompressionLevel = -1;
        Assert.Equal(0, chart.PngCompressionLevel);
    }

    [Fact]
    public void ErrorPaths()
    {
        Chart chart = new Chart();
        Assert.Throws<FormatException>(() => chart.SetSeriesValuesFromString(0, "1;x"));
        Assert.Throws<ArgumentOutOfRangeException>(() => chart.GetSeriesValue(5, 0));
        Assert.Throws<FileNotFoundException>(() => chart.LoadStyle(Path.Combine(Path.GetTempPath(), "missing.style")));
        Assert.Throws<ArgumentException>(() => chart.OutputFormat = (OutputFormat)99);
        // A new chart has no output location set, so asking for one throws.
        Assert.Throws<InvalidOperationException>(() => chart.GetOutputLocation());
        // Assert.Throws requires the exact type, so these calls must throw Exception itself and
        // not a subclass.
        Assert.Throws<Exception>(() => chart.ExportAsResponse());
        Assert.Throws<Exception>(() => chart.SetDataFromQuery());
    }
}
