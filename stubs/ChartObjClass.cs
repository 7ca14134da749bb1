/*
 * Stand-in for the native chart engine, the COM server behind IChartObj, which can't be had on
 * these machines (no COM). It keeps the data and settings that Chart hands it and draws a plain
 * chart: a white canvas with the title, the subtitle and one bar per Y value of each series. It is
 * no renderer and applies no style. Members that Chart never calls throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace GardaLix.SwiffChartGenerator
{
    internal class ChartObjClass : IChartObj
    {
        private class Series
        {
            public string caption = "";
            public List<double> x = new List<double>();
            public List<double> y = new List<double>();
            public List<double> z = new List<double>();
            public string color;
            public string trendline_color;
            public Dictionary<int, string> value_colors = new Dictionary<int, string>();
        }

        private List<string> categories = new List<string>();
        private List<Series> series = new List<Series>();
        private string separators = ";";
        private bool ignore_multiple_separators;
        private string decimal_symbol = ".";
        private string thousand_symbol = "";
        private bool unicode;

        // Settings that are kept but that the stand-in does not draw.
#pragma warning disable 414
        private bool animated = true;
        private bool looping = true;
        private bool compressed;
        private object[] axis_cross = new object[4];
        private string style_data;
        private int png_comp_level = 3;
        private int debug_mode = 1;
#pragma warning restore 414

        private int width = 300;
        private int height = 225;
        private string title = "";
        private string subtitle = "";
        private int framerate = 12;
        private object[] axis_min = new object[4];
        private object[] axis_max = new object[4];
        private string[] axis_titles = { "", "", "", "" };
        private string format = "swf";
        private int jpg_quality = 85;

        private string document_root;
        private string app_root_url = "";
        private string cache_name;
        private string private_cache_dir = "chartcache";
        private int max_cache_size;
        private bool use_cache;

        /**** Data ****/

        private string[] Split(string text)
        {
            return text.Split(separators.ToCharArray(),
                ignore_multiple_separators ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }

        private double ParseNumber(string item)
        {
            if (thousand_symbol.Length > 0)
                item = item.Replace(thousand_symbol, "");
            item = item.Replace(decimal_symbol, ".");
            return double.Parse(item, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private List<double> ParseNumbers(string values)
        {
            List<double> result = new List<double>();
            foreach (string item in Split(values))
                result.Add(ParseNumber(item));
            return result;
        }

        private static List<double> ToNumbers(object values)
        {
            List<double> result = new List<double>();
            foreach (object value in (Array)values)
                result.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            return result;
        }

        private Series GetOrAddSeries(int series_index)
        {
            while (series.Count <= series_index)
                series.Add(new Series());
            return series[series_index];
        }

        public void SetSeparators(string separators, int ignore_multiple_separators)
        {
            this.separators = separators;
            this.ignore_multiple_separators = ignore_multiple_separators != 0;
        }

        public string GetSeparators()
        {
            return separators;
        }

        public void SetLocaleInfo(int type, string data)
        {
            if (type == (int)LocaleInfoType.DecimalSeparator)
                decimal_symbol = data;
            else if (type == (int)LocaleInfoType.ThousandSeparator)
                thousand_symbol = data;
        }

        public void SetUnicode(int is_unicode)
        {
            unicode = is_unicode != 0;
        }

        public void SetDataFromTxtFile(string filename, int seriesincolumn, int titlesinfirstrow, int titlesinfirstcolumn)
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(filename, unicode ? Encoding.UTF8 : Encoding.Default))
            {
                if (line.Length > 0)
                    rows.Add(Split(line));
            }

            ClearAll();
            int first_row = titlesinfirstrow != 0 ? 1 : 0;
            int first_column = titlesinfirstcolumn != 0 ? 1 : 0;
            for (int r = first_row; r < rows.Count; r++)
            {
                for (int c = first_column; c < rows[r].Length; c++)
                {
                    // series are rows, or columns; values run along the other direction
                    int series_index = seriesincolumn != 0 ? c - first_column : r - first_row;
                    GetOrAddSeries(series_index).y.Add(ParseNumber(rows[r][c]));
                }
            }

            List<string> row_titles = new List<string>();       // the title row, past the title column
            List<string> column_titles = new List<string>();    // the title column, below the title row
            if (first_row == 1 && rows.Count > 0)
            {
                for (int c = first_column; c < rows[0].Length; c++)
                    row_titles.Add(rows[0][c]);
            }
            if (first_column == 1)
            {
                for (int r = first_row; r < rows.Count; r++)
                    column_titles.Add(rows[r][0]);
            }

            // the titles along the values name the categories, those along the series the captions
            categories = seriesincolumn != 0 ? column_titles : row_titles;
            SetSeriesCaptionsFromArray((seriesincolumn != 0 ? row_titles : column_titles).ToArray());
        }

        public void SetCategoriesFromString(string categories)
        {
            this.categories = new List<string>(Split(categories));
        }

        public void SetCategoriesFromArray(string[] categories)
        {
            this.categories = new List<string>(categories);
        }

        public string GetCategory(int cat_index)
        {
            return categories[cat_index];
        }

        public void ClearAll()
        {
            categories.Clear();
            series.Clear();
        }

        public void SetSeriesCaptionsFromString(string captions)
        {
            SetSeriesCaptionsFromArray(Split(captions));
        }

        public void SetSeriesCaptionsFromArray(string[] captions)
        {
            for (int i = 0; i < captions.Length; i++)
                GetOrAddSeries(i).caption = captions[i];
        }

        public void SetSeriesCaption(int series_index, string caption)
        {
            GetOrAddSeries(series_index).caption = caption;
        }

        public string GetSeriesCaption(int series_index)
        {
            return series[series_index].caption;
        }

        public int GetSeriesCount()
        {
            return series.Count;
        }

        public int GetValuesCount()
        {
            int count = 0;
            foreach (Series s in series)
                count = Math.Max(count, s.y.Count);
            return count;
        }

        public void SetSeriesXValuesFromString(int series_index, string values)
        {
            GetOrAddSeries(series_index).x = ParseNumbers(values);
        }

        public void SetSeriesXValuesFromArray(int series_index, object values)
        {
            GetOrAddSeries(series_index).x = ToNumbers(values);
        }

        public void SetSeriesYValuesFromString(int series_index, string values)
        {
            GetOrAddSeries(series_index).y = ParseNumbers(values);
        }

        public void SetSeriesYValuesFromArray(int series_index, object values)
        {
            GetOrAddSeries(series_index).y = ToNumbers(values);
        }

        public void SetSeriesZValuesFromString(int series_index, string values)
        {
            GetOrAddSeries(series_index).z = ParseNumbers(values);
        }

        public void SetSeriesZValuesFromArray(int series_index, object values)
        {
            GetOrAddSeries(series_index).z = ToNumbers(values);
        }

        public void SetSeriesXYValuesFromString(int series_index, string values)
        {
            List<double> numbers = ParseNumbers(values);
            Series s = GetOrAddSeries(series_index);
            s.x = new List<double>();
            s.y = new List<double>();
            for (int i = 0; i + 1 < numbers.Count; i += 2)
            {
                s.x.Add(numbers[i]);
                s.y.Add(numbers[i + 1]);
            }
        }

        public double GetSeriesXValue(int series_index, int value_index)
        {
            return series[series_index].x[value_index];
        }

        public double GetSeriesYValue(int series_index, int value_index)
        {
            return series[series_index].y[value_index];
        }

        public double GetSeriesZValue(int series_index, int value_index)
        {
            return series[series_index].z[value_index];
        }

        public void SetSeriesValuesFromString(int series_index, string values)
        {
            SetSeriesYValuesFromString(series_index, values);
        }

        public void SetSeriesValuesFromArray(int series_index, object values)
        {
            SetSeriesYValuesFromArray(series_index, values);
        }

        public double GetSeriesValue(int series_index, int value_index)
        {
            return GetSeriesYValue(series_index, value_index);
        }

        /**** Settings ****/

        public string GetVersion()
        {
            return "4.0 (stand-in engine)";
        }

        public void LoadStyle(string filename)
        {
            style_data = File.ReadAllText(filename);
        }

        public void SetWidth(int width)
        {
            this.width = width;
        }

        public void SetHeight(int height)
        {
            this.height = height;
        }

        public void SetCompressed(int compressed)
        {
            this.compressed = compressed != 0;
        }

        public void AnimateChart(int animate)
        {
            animated = animate != 0;
        }

        public void SetFrameRate(int fps)
        {
            framerate = fps;
        }

        public void SetLooping(int looping)
        {
            this.looping = looping != 0;
        }

        public void SetTitle(string title)
        {
            this.title = title;
        }

        public void SetSubtitle(string subtitle)
        {
            this.subtitle = subtitle;
        }

        public void SetAxisMinValue(int axis_number, object min_value)
        {
            axis_min[axis_number] = min_value;
        }

        public void SetAxisMaxValue(int axis_number, object max_value)
        {
            axis_max[axis_number] = max_value;
        }

        public void SetAxisCrossValue(int axis_number, object cross_value)
        {
            axis_cross[axis_number] = cross_value;
        }

        public void ResetAxisBounds(int axis_number)
        {
            axis_min[axis_number] = null;
            axis_max[axis_number] = null;
            axis_cross[axis_number] = null;
        }

        public void SetAxisTitle(int axis_number, string title)
        {
            axis_titles[axis_number] = title;
        }

        public string GetAxisTitle(int axis_number)
        {
            return axis_titles[axis_number];
        }

        public void SetSeriesColor(int series_index, string color)
        {
            GetOrAddSeries(series_index).color = color;
        }

        public void SetSeriesValueColor(int series_index, int value_index, string color)
        {
            GetOrAddSeries(series_index).value_colors[value_index] = color;
        }

        public void SetSeriesTrendlineColor(int series_index, string color)
        {
            GetOrAddSeries(series_index).trendline_color = color;
        }

        public void SetJPGQuality(int quality)
        {
            jpg_quality = quality;
        }

        public void SetPNGCompLevel(int comp_level)
        {
            png_comp_level = comp_level;
        }

        public void SetDebugMode(int debug_mode)
        {
            this.debug_mode = debug_mode;
        }

        public void SetDocumentRoot(string document_root_dir)
        {
            document_root = document_root_dir;
        }

        public void SetAppRootUrl(string app_root_url)
        {
            this.app_root_url = app_root_url;
        }

        /**** Output ****/

        public void SetOutputFormat(string format)
        {
            if (Array.IndexOf(new string[] { "swf", "jpg", "png", "svg", "pdf" }, format) < 0)
                throw new ArgumentException("Unknown output format: " + format, "format");
            this.format = format;
        }

        public string GetHTTPContentType()
        {
            switch (format)
            {
                case "swf":
                    return "application/x-shockwave-flash";
                case "jpg":
                    return "image/jpeg";
                case "png":
                    return "image/png";
                case "svg":
                    return "image/svg+xml";
                default:
                    return "application/pdf";
            }
        }

        private static Color ToColor(string color)
        {
            // Utils.ColorToHex adds the alpha as a fourth byte: "#rrggbbaa"
            if (color.Length == 9 && color[0] == '#')
                return Color.FromArgb(Convert.ToInt32(color.Substring(7), 16), ColorTranslator.FromHtml(color.Substring(0, 7)));
            return ColorTranslator.FromHtml(color);
        }

        private const int plot_top = 50;
        private const int margin = 10;

        /// <returns>One bar per Y value of each series, in pixels from the top left corner.</returns>
        private List<KeyValuePair<Rectangle, Color>> Bars()
        {
            int vertical = (int)AxisType.Vertical;
            double min = 0;
            double max = 0;
            int count = 0;
            foreach (Series s in series)
            {
                count += s.y.Count;
                foreach (double v in s.y)
                    max = Math.Max(max, v);
            }
            if (axis_min[vertical] != null)
                min = Convert.ToDouble(axis_min[vertical], CultureInfo.InvariantCulture);
            if (axis_max[vertical] != null)
                max = Convert.ToDouble(axis_max[vertical], CultureInfo.InvariantCulture);

            List<KeyValuePair<Rectangle, Color>> bars = new List<KeyValuePair<Rectangle, Color>>();
            int plot_height = Math.Max(0, height - plot_top - margin);
            int bar_width = count == 0 ? 0 : Math.Max(1, (width - 2 * margin) / count);
            int left = margin;
            foreach (Series s in series)
            {
                for (int i = 0; i < s.y.Count; i++)
                {
                    double share = max > min ? (s.y[i] - min) / (max - min) : 0;
                    int bar_height = (int)(plot_height * Math.Min(1, Math.Max(0, share)));
                    string color;
                    if (!s.value_colors.TryGetValue(i, out color))
                        color = s.color ?? "#4f81bd";
                    bars.Add(new KeyValuePair<Rectangle, Color>(
                        new Rectangle(left, plot_top + plot_height - bar_height, Math.Max(1, bar_width - 2), bar_height),
                        ToColor(color)));
                    left += bar_width;
                }
            }
            return bars;
        }

        private byte[] Render()
        {
            switch (format)
            {
                case "swf":
                    return RenderSwf();
                case "svg":
                    return RenderSvg();
                case "pdf":
                    return RenderPdf();
                default:
                    return RenderImage();
            }
        }

        private byte[] RenderImage()
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font title_font = new Font(FontFamily.GenericSansSerif, 14, GraphicsUnit.Pixel))
            using (Font subtitle_font = new Font(FontFamily.GenericSansSerif, 11, GraphicsUnit.Pixel))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawString(title, title_font, Brushes.Black, margin, 8);
                graphics.DrawString(subtitle, subtitle_font, Brushes.Black, margin, 28);
                foreach (KeyValuePair<Rectangle, Color> bar in Bars())
                {
                    using (Brush brush = new SolidBrush(bar.Value))
                        graphics.FillRectangle(brush, bar.Key);
                }

                if (format == "png")
                {
                    bitmap.Save(stream, ImageFormat.Png);
                }
                else
                {
                    ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(),
                        codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)jpg_quality);
                    bitmap.Save(stream, jpeg, parameters);
                }
                return stream.ToArray();
            }
        }

        private byte[] RenderSvg()
        {
            StringBuilder svg = new StringBuilder();
            svg.AppendFormat("<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{1}\">\n", width, height);
            svg.Append("<rect width=\"100%\" height=\"100%\" fill=\"#ffffff\"/>\n");
            svg.AppendFormat("<text x=\"{0}\" y=\"22\" font-family=\"sans-serif\" font-size=\"14\">{1}</text>\n",
                margin, HttpUtility.HtmlEncode(title));
            svg.AppendFormat("<text x=\"{0}\" y=\"40\" font-family=\"sans-serif\" font-size=\"11\">{1}</text>\n",
                margin, HttpUtility.HtmlEncode(subtitle));
            foreach (KeyValuePair<Rectangle, Color> bar in Bars())
            {
                svg.AppendFormat("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" fill=\"{4}\"/>\n",
                    bar.Key.X, bar.Key.Y, bar.Key.Width, bar.Key.Height, Utils.ColorToHex(bar.Value));
            }
            svg.Append("</svg>\n");
            return Encoding.UTF8.GetBytes(svg.ToString());
        }

        private static string PdfText(string text)
        {
            return "(" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
        }

        private byte[] RenderPdf()
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            StringBuilder content = new StringBuilder();
            content.AppendFormat(invariant, "BT /F1 14 Tf {0} {1} Td {2} Tj ET\n", margin, height - 22, PdfText(title));
            content.AppendFormat(invariant, "BT /F1 11 Tf {0} {1} Td {2} Tj ET\n", margin, height - 40, PdfText(subtitle));
            foreach (KeyValuePair<Rectangle, Color> bar in Bars())
            {
                // PDF counts y upwards from the bottom of the page
                content.AppendFormat(invariant, "{0:0.###} {1:0.###} {2:0.###} rg {3} {4} {5} {6} re f\n",
                    bar.Value.R / 255.0, bar.Value.G / 255.0, bar.Value.B / 255.0,
                    bar.Key.X, height - bar.Key.Bottom, bar.Key.Width, bar.Key.Height);
            }

            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + width + " " + height + "] " +
                    "/Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "endstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };

            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\n");
            pdf.Append("startxref\n").Append(xref).Append("\n%%EOF\n");
            return latin1.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// The movie holds only a white background and one empty frame, always uncompressed and at
        /// a fixed file version, so the title, subtitle and bars are not drawn and the compression,
        /// animation and looping settings have no effect, unlike the engine, whose SWF output draws
        /// the chart itself.
        /// </summary>
        private byte[] RenderSwf()
        {
            // frame size: a RECT of four signed fields in twips, each nbits wide after a 5 bit count
            int x_max = width * 20;
            int y_max = height * 20;
            int nbits = 2;
            while ((1 << (nbits - 1)) <= Math.Max(x_max, y_max))
                nbits++;
            List<bool> bits = new List<bool>();
            foreach (int field in new int[] { nbits, 0, x_max, 0, y_max })
            {
                for (int i = (bits.Count == 0 ? 5 : nbits) - 1; i >= 0; i--)
                    bits.Add(((field >> i) & 1) != 0);
            }
            byte[] rect = new byte[(bits.Count + 7) / 8];
            for (int i = 0; i < bits.Count; i++)
            {
                if (bits[i])
                    rect[i / 8] |= (byte)(0x80 >> (i % 8));
            }

            List<byte> body = new List<byte>(rect);
            body.Add(0);                     // frame rate, 8.8 fixed point
            body.Add((byte)framerate);
            body.AddRange(new byte[] { 1, 0 });    // frame count
            // tags, each headed by a little-endian UI16 of code << 6 | length
            body.AddRange(new byte[] { 0x43, 0x02, 255, 255, 255 });   // SetBackgroundColor (9): white
            body.AddRange(new byte[] { 0x40, 0x00 });                  // ShowFrame (1)
            body.AddRange(new byte[] { 0x00, 0x00 });                  // End (0)

            List<byte> swf = new List<byte>(Encoding.ASCII.GetBytes("FWS"));
            swf.Add(6);
            swf.AddRange(BitConverter.GetBytes((uint)(8 + body.Count)));
            swf.AddRange(body);
            return swf.ToArray();
        }

        public object ExportAsBinary()
        {
            return Render();
        }

        public void ExportAsFile(string filename)
        {
            File.WriteAllBytes(filename, Render());
        }

        /**** Cache ****/

        private string CacheDir()
        {
            if (document_root == null)
                throw new InvalidOperationException("No document root: the chart is on no page.");
            return Path.Combine(document_root, private_cache_dir);
        }

        public string GetOutputLocation()
        {
            string dir = CacheDir();
            byte[] data = null;
            string name = cache_name;
            if (string.IsNullOrEmpty(name))
            {
                data = Render();
                using (SHA1 sha1 = SHA1.Create())
                    name = BitConverter.ToString(sha1.ComputeHash(data)).Replace("-", "").ToLower();
            }
            name += "." + format;

            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name);
            if (!use_cache || !File.Exists(file))
            {
                File.WriteAllBytes(file, data ?? Render());
                TrimCache(dir, file);
            }

            string path = private_cache_dir.Replace('\\', '/').Trim('/');
            return app_root_url.TrimEnd('/') + "/" + (path.Length > 0 ? path + "/" : "") + name;
        }

        private void TrimCache(string dir, string kept_file)
        {
            if (max_cache_size <= 0)
                return;
            FileInfo[] files = new DirectoryInfo(dir).GetFiles();
            Array.Sort(files, (a, b) => a.LastWriteTimeUtc.CompareTo(b.LastWriteTimeUtc));
            string kept = Path.GetFullPath(kept_file);
            long total = 0;
            foreach (FileInfo f in files)
                total += f.Length;
            foreach (FileInfo f in files)
            {
                if (total <= max_cache_size * 1024L)
                    break;
                if (f.FullName == kept)
                    continue;
                total -= f.Length;
                f.Delete();
            }
        }

        public void ClearCache()
        {
            string dir = CacheDir();
            if (!Directory.Exists(dir))
                return;
            foreach (string file in Directory.GetFiles(dir))
                File.Delete(file);
        }

        public void SetCacheName(string cache_name)
        {
            this.cache_name = cache_name;
        }

        public void SetPrivateCacheDir(string private_cache_dir)
        {
            this.private_cache_dir = private_cache_dir;
        }

        public void SetMaxCacheSize(int max_cache_size)
        {
            this.max_cache_size = max_cache_size;
        }

        public void UseCache(int use_cache)
        {
            this.use_cache = use_cache != 0;
        }

        public string GetHTMLTag()
        {
            string src = HttpUtility.HtmlAttributeEncode(GetOutputLocation());
            if (format == "swf" || format == "pdf")
            {
                return "<embed src=\"" + src + "\" type=\"" + GetHTTPContentType() + "\" width=\"" + width +
                    "\" height=\"" + height + "\" />";
            }
            return "<img src=\"" + src + "\" width=\"" + width + "\" height=\"" + height + "\" />";
        }

        /**** Members that Chart never calls ****/

        public void OnStartPage(object piUnk) { throw new NotSupportedException(); }
        public void OnEndPage() { throw new NotSupportedException(); }
        public void SetStyleData(string style_data) { throw new NotSupportedException(); }
        public int GetWidth() { throw new NotSupportedException(); }
        public int GetHeight() { throw new NotSupportedException(); }
        public void CompressSWF(int swf_compressed) { throw new NotSupportedException(); }
        public int IsSWFCompressed() { throw new NotSupportedException(); }
        public int IsCompressed() { throw new NotSupportedException(); }
        public int IsAnimated() { throw new NotSupportedException(); }
        public int GetFrameRate() { throw new NotSupportedException(); }
        public int IsLooping() { throw new NotSupportedException(); }
        public string GetTitle() { throw new NotSupportedException(); }
        public string GetSubtitle() { throw new NotSupportedException(); }
        public void SetDataFromQuery() { throw new NotSupportedException(); }
        public string ExportAsBase64() { throw new NotSupportedException(); }
        public void ExportAsResponse() { throw new NotSupportedException(); }
        public void BatchCommands(string commands) { throw new NotSupportedException(); }
    }
}
