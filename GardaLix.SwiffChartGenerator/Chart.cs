/*
 * Exposes a chart object, reached through IChartObj, as an ASP.NET web control. Settable
 * properties keep their own copy of each setting and forward only real changes. The other public
 * methods hand data, captions, axes, colours and cache settings straight to the object, and every
 * bool crosses as 1 or 0. The object is created on first use through the COM property and released
 * by Dispose or the finalizer. Before any output is asked for, _InitGenerate sends the page's
 * roots. RenderContents then writes either a swfobject-based Flash embed or the object's own HTML
 * tag, and SetDataFromQuery can fill the chart from the request's query string.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System;
using System.Runtime.InteropServices;

namespace GardaLix.SwiffChartGenerator
{
    /// <summary>
    /// When the control is dropped from the toolbox, {0} is replaced by the page's tag prefix,
    /// giving markup such as &lt;cc1:Chart runat="server"&gt;&lt;/cc1:Chart&gt;.
    /// </summary>
    [DesignerCategory("Form")]
    [ToolboxData("<{0}:Chart runat=\"server\"></{0}:Chart>")]
    [Designer(typeof(ChartDesigner))]
    [ToolboxBitmap(typeof(Chart), "Chart.bmp")]
    public class Chart : WebControl
    {
        /// <summary>
        /// Key under which the swfobject.js include is registered with the page's
        /// ClientScriptManager. Because AddJSScriptIncludeLocal checks it first, the include is
        /// written once per page however many Flash charts render.
        /// </summary>
        private const string swf_script_key = "{774E6AB1-CCC0-4788-847B-2BEEFBA6DD3F}";

        /// <summary>
        /// Holds the chart object once it is created. Outside the COM getter and _DisposeCOM,
        /// members read it only through the COM property, which creates it on demand.
        /// </summary>
        private IChartObj com;
        /// <summary>
        /// Each of these fields mirrors a setting last sent to the chart object. Its setter
        /// compares with the field and sends nothing on a match, so these initial values stand for
        /// the object's starting settings: on a new control, JpgQuality = 85 or Title = "" makes no
        /// call at all.
        /// </summary>
        private bool compressed;
        private OutputFormat output_format = OutputFormat.Flash;
        private int jpg_quality = 85;
        private int png_comp_level = 3;
        private int debug_level = 1;
        private string title = "";
        private string subtitle = "";
        private bool looping = true;
        private bool animated = true;     
        private int framerate = 12;

        public Chart()
        {
            // These go through the overriding setters. base.Width starts as Unit.Empty, so 300px
            // differs from it and is forwarded, which means constructing a Chart already creates
            // the chart object and sends it 300 by 225.
            Width = Unit.Pixel(300);
            Height = Unit.Pixel(225);
        }

        ~Chart()
        {
            // Dispose and the finalizer both end in _DisposeCOM, which returns at once when com is
            // already null, so running both releases the object only once.
            _DisposeCOM();
        }

        public override void Dispose()
        {
            // Releases the chart object before the base cleanup. A later use of COM creates a
            // fresh object, but the fields keep their values, so setting a property to the value
            // its field already holds sends nothing to that new object.
            _DisposeCOM();
            base.Dispose();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        private static bool FindControlByID(ControlCollection collection, string id)
        {
            foreach (Control c in collection)
            {
                if (c.ID == id)
                    return true;
            }

            return false;
        }

        private void AddJSScriptInclude(string key, string js_file, string comment)
        {
            Page page = this.Page;
            ClientScriptManager script_manager = page.ClientScript;

            string url = script_manager.GetWebResourceUrl(GetType(), js_file);
            url = System.Web.HttpUtility.UrlPathEncode(url);

            if (page.Header == null)
            {
                if (!script_manager.IsClientScriptIncludeRegistered(key))
                    script_manager.RegisterClientScriptInclude(key, url);
                return;
            }

            if (!FindControlByID(page.Header.Controls, key))
            {
                HtmlScriptControl c = new HtmlScriptControl(key, url, comment);
                page.Header.Controls.Add(c);
            }
        }

        /// <summary>
        /// Writes the script tag into the output at the current render position rather than into
        /// the page header. It records the key with RegisterClientScriptInclude so that
        /// IsClientScriptIncludeRegistered makes the next call for the same key on this page return
        /// early.
        /// </summary>
        private void AddJSScriptIncludeLocal(string key, string js_file, string comment, HtmlTextWriter writer)
        {
            Page page = this.Page;
            ClientScriptManager script_manager = page.ClientScript;

            if (script_manager.IsClientScriptIncludeRegistered(key))
                return;

            string url = script_manager.GetWebResourceUrl(GetType(), js_file);
            url = System.Web.HttpUtility.UrlPathEncode(url);
            script_manager.RegisterClientScriptInclude(key, url);

            // The URL, already path-encoded, is attribute-encoded as well for the src value, so
            // characters such as & or a double quote cannot break the attribute.
            string code = "\r\n<script src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) +
                "\" type=\"text/javascript\"></script>";

            writer.Write(code);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // The Flash format gets a swfobject-driven embed built around the chart's output
            // location. Every other format, including any value not named in this switch, gets the
            // HTML tag produced by the chart object.
            switch (OutputFormat)
            {
                case OutputFormat.Flash:
                    {
                        // The writer is passed in so that the include tag lands in the output just
                        // ahead of this chart's script, not in the page header.
                        AddJSScriptIncludeLocal(swf_script_key, "GardaLix.SwiffChartGenerator.resources.swfobject.js",
                            "<!-- swfobject -->", writer);
                        SwfObjectScriptControl script = new SwfObjectScriptControl();
                        // The script control gets ClientID as its container and GetOutputLocation
                        // as its source. That call runs _InitGenerate first, so the roots are sent
                        // before the location is asked for.
                        script.ContainerID = ClientID;
                        script.Src = GetOutputLocation();
                        script.Quality = SwfObjectQuality.High;
                        // Unit.ToString gives strings such as "300px"; since the Width and Height
                        // setters accept only pixel units, a value set through them is always in
                        // that form.
                        script.Width = Width.ToString();
                        script.Height = Height.ToString();
                        script.Realize();
                        script.RenderControl(writer);
                        break;
                    }

                default:  // assume rendered as an image
                    {
                        // GetHTMLTag runs _InitGenerate before asking the object for its tag,
                        // which is written on a line of its own.
                        writer.Write("\n" + GetHTMLTag());
                        break;
                    }
            }
        }

        /// <summary>
        /// Lazy creation: the first read makes a ChartObjClass and keeps it in com until
        /// _DisposeCOM clears it. From then on, every read returns that same instance.
        /// </summary>
        private IChartObj COM
        {
            get
            {
                if (com == null)
                    com = new ChartObjClass();
                return com;
            }
        }

        private void _DisposeCOM()
        {
            if (com == null)
                return;

            // ReleaseComObject accepts only runtime callable wrappers and throws ArgumentException
            // for a plain managed object, hence the IsComObject check. Either way com is cleared,
            // so the next use of COM creates a new object.
            if (Marshal.IsComObject(com))
                Marshal.ReleaseComObject(com);
            com = null;
        }

        /// <summary>
        /// Together, these two attributes keep the property out of the designer's property grid and
        /// out of the markup the designer writes. The same pair is used on FrameRate, Looping,
        /// Compressed, SeriesCount, ValuesCount and DebugMode.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Animated
        {
            get { return animated; }
            set
            {
                if (animated == value)
                    return;
                animated = value;
                COM.AnimateChart(animated ? 1 : 0);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FrameRate
        {
            get { return framerate; }
            set
            {
                if (framerate == value)
                    return;
                framerate = value;
                // Unlike JpgQuality and PngCompressionLevel, there is no range check here: 0 or a
                // negative rate reaches the object unchanged.
                COM.SetFrameRate(framerate);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Looping
        {
            get { return looping; }
            set
            {
                if (looping == value)
                    return;
                looping = value;
                COM.SetLooping(looping ? 1 : 0);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Compressed
        {
            get { return compressed; }
            set
            {
                if (compressed == value)
                    return;
                compressed = value;
                COM.SetCompressed(compressed ? 1 : 0);
            }
        }

        [Description("Retrieves the version of the chart object.")]
        public string Version
        {
            // Asked of the object on every read; nothing is cached in the control.
            get { return COM.GetVersion(); }
        }

        public void LoadStyle(string filename)
        {
            COM.LoadStyle(filename);
        }

        [Description("Specifies the title of a chart (displayed on top of a chart).")]
        public string Title
        {
            get { return title; }
            set
            {
                if (title == value)
                    return;
                title = value;
                COM.SetTitle(title);
            }
        }

        [Description("Specifies the subtitle of a chart (displayed below the title of a chart).")]
        public string Subtitle
        {
            get { return subtitle; }
            set
            {
                if (subtitle == value)
                    return;
                subtitle = value;
                COM.SetSubtitle(subtitle);
            }
        }

        public void SetSeparators(string separators, bool ignoremultseparators)
        {
            COM.SetSeparators(separators, ignoremultseparators ? 1 : 0);
        }

        public string GetSeparators()
        {
            return COM.GetSeparators();
        }

        public void SetLocaleInfo(LocaleInfoType type, string data)
        {
            COM.SetLocaleInfo((int)type, data);
        }

        public void SetUnicode(bool is_unicode)
        {
            COM.SetUnicode(is_unicode ? 1 : 0);
        }

        public void SetDataFromTxtFile(string filename, bool seriesincolumn, bool titlesinfirstrow,
            bool titlesinfirstcolumn)
        {
            COM.SetDataFromTxtFile(filename, seriesincolumn ? 1 : 0, titlesinfirstrow ? 1 : 0,
                titlesinfirstcolumn ? 1 : 0);
        }

        public void SetCategoriesFromString(string categories)
        {
            COM.SetCategoriesFromString(categories);
        }

        public void SetCategoriesFromArray(string[] categories)
        {
            // Calls the method by name through reflection on the object's runtime type, not
            // through IChartObj, with the array as the single argument. If the type has no such
            // method, this throws MissingMethodException; exceptions raised inside the call arrive
            // wrapped in TargetInvocationException.
            COM.GetType().InvokeMember("SetCategoriesFromArray",
                System.Reflection.BindingFlags.InvokeMethod, null, COM, new object[]{categories});
        }

        public string GetCategory(int cat_index)
        {
            return COM.GetCategory(cat_index);
        }

        public void ClearAll()
        {
            COM.ClearAll();
        }

        public void SetSeriesCaptionsFromString(string captions)
        {
            COM.SetSeriesCaptionsFromString(captions);
        }

        public void SetSeriesCaptionsFromArray(string[] captions)
        {
            // Same by-name reflection call as SetCategoriesFromArray, with the same failure
            // behaviour.
            COM.GetType().InvokeMember("SetSeriesCaptionsFromArray",
                System.Reflection.BindingFlags.InvokeMethod, null, COM, new object[] { captions });
        }

        public void SetSeriesCaption(int series_index, string caption)
        {
            COM.SetSeriesCaption(series_index, caption);
        }

        public string GetSeriesCaption(int series_index)
        {
            return COM.GetSeriesCaption(series_index);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int SeriesCount
        {
            get { return COM.GetSeriesCount(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ValuesCount
        {
            get { return COM.GetValuesCount(); }
        }

        public void SetSeriesXValuesFromString(int series_index, string values)
        {
            COM.SetSeriesXValuesFromString(series_index, values);
        }

        public void SetSeriesXValuesFromArray(int series_index, Array values)
        {
            // Decimal arrays are copied into a double array first, and every other array type is
            // passed on as it came. The loop takes i from Length-1 down to 0 (for three items: 2,
            // 1, 0) and does nothing for an empty array. Each cast rounds to the nearest double,
            // so 0.1m arrives as the double closest to 0.1.
            if (values is decimal[])
            {
                decimal[] values_decimal = (decimal[])values;
                double[] values_double = new double[values_decimal.Length];
                for (int i = values_decimal.Length; i-- != 0; )
                    values_double[i] = (double)values_decimal[i];
                values = values_double;
            }

            COM.SetSeriesXValuesFromArray(series_index, values);
        }

        public void SetSeriesYValuesFromString(int series_index, string values)
        {
            COM.SetSeriesYValuesFromString(series_index, values);
        }

        public void SetSeriesYValuesFromArray(int series_index, Array values)
        {
            // Same decimal-to-double copy as in SetSeriesXValuesFromArray before forwarding.
            if (values is decimal[])
            {
                decimal[] values_decimal = (decimal[])values;
                double[] values_double = new double[values_decimal.Length];
                for (int i = values_decimal.Length; i-- != 0; )
                    values_double[i] = (double)values_decimal[i];
                values = values_double;
            }

            COM.SetSeriesYValuesFromArray(series_index, values);
        }

        public void SetSeriesZValuesFromString(int series_index, string values)
        {
            COM.SetSeriesZValuesFromString(series_index, values);
        }

        public void SetSeriesZValuesFromArray(int series_index, Array values)
        {
            // Same decimal-to-double copy as in SetSeriesXValuesFromArray before forwarding.
            if (values is decimal[])
            {
                decimal[] values_decimal = (decimal[])values;
                double[] values_double = new double[values_decimal.Length];
                for (int i = values_decimal.Length; i-- != 0; )
                    values_double[i] = (double)values_decimal[i];
                values = values_double;
            }

            COM.SetSeriesZValuesFromArray(series_index, values);
        }

        public void SetSeriesXYValuesFromString(int series_index, string values)
        {
            COM.SetSeriesXYValuesFromString(series_index, values);
        }

        public double GetSeriesXValue(int series_index, int value_index)
        {
            return COM.GetSeriesXValue(series_index, value_index);
        }

        public double GetSeriesYValue(int series_index, int value_index)
        {
            return COM.GetSeriesYValue(series_index, value_index);
        }

        public double GetSeriesZValue(int series_index, int value_index)
        {
            return COM.GetSeriesZValue(series_index, value_index);
        }

        public void SetSeriesValuesFromString(int series_index, string values)
        {
            COM.SetSeriesValuesFromString(series_index, values);
        }

        public void SetSeriesValuesFromArray(int series_index, Array values)
        {
            // Same decimal-to-double copy as in SetSeriesXValuesFromArray before forwarding.
            if (values is decimal[])
            {
                decimal[] values_decimal = (decimal[])values;
                double[] values_double = new double[values_decimal.Length];
                for (int i = values_decimal.Length; i-- != 0; )
                    values_double[i] = (double)values_decimal[i];
                values = values_double;
            }

            COM.SetSeriesValuesFromArray(series_index, values);
        }

        public double GetSeriesValue(int series_index, int value_index)
        {
            return COM.GetSeriesValue(series_index, value_index);
        }

        public void SetAxisMinValue(AxisType axis, object min_value)
        {
            // AxisType crosses as its underlying int, and the bound goes as whatever object the
            // caller passed, with no conversion in this control.
            COM.SetAxisMinValue((int)axis, min_value);
        }

        public void SetAxisMaxValue(AxisType axis, object max_value)
        {
            COM.SetAxisMaxValue((int)axis, max_value);
        }

        public void SetAxisCrossValue(AxisType axis, object cross_value)
        {
            COM.SetAxisCrossValue((int)axis, cross_value);
        }

        public void ResetAxisBounds(AxisType axis)
        {
            COM.ResetAxisBounds((int)axis);
        }

        public void SetAxisTitle(AxisType axis, string title)
        {
            COM.SetAxisTitle((int)axis, title);
        }

        public string GetAxisTitle(AxisType axis)
        {
            return COM.GetAxisTitle((int)axis);
        }

        public void SetSeriesColor(int series_index, string color)
        {
            COM.SetSeriesColor(series_index, color);
        }

        /// <summary>
        /// The Color overloads turn the Color into a string with Utils.ColorToHex, then take the
        /// same path as the string overloads.
        /// </summary>
        public void SetSeriesColor(int series_index, Color color)
        {
            COM.SetSeriesColor(series_index, Utils.ColorToHex(color));
        }

        public void SetSeriesValueColor(int series_index, int value_index, string color)
        {
            COM.SetSeriesValueColor(series_index, value_index, color);
        }

        public void SetSeriesValueColor(int series_index, int value_index, Color color)
        {
            COM.SetSeriesValueColor(series_index, value_index, Utils.ColorToHex(color));
        }

        public void SetSeriesTrendlineColor(int series_index, string color)
        {
            COM.SetSeriesTrendlineColor(series_index, color);
        }

        public void SetSeriesTrendlineColor(int series_index, Color color)
        {
            COM.SetSeriesTrendlineColor(series_index, Utils.ColorToHex(color));
        }

        [Description("Gets or sets the width in pixels of the chart.")]
        public override Unit Width
        {
            get { return base.Width; }
            set
            {
                // The equality test comes first, then the unit check. Non-pixel units are dropped
                // without notice, so Width = Unit.Percentage(50) leaves the width as it was. A
                // pixel value reaches the object as an int.
                if (value == base.Width)
                    return;
                if (value.Type != UnitType.Pixel)
                    return;
                base.Width = value;
                COM.SetWidth((int)value.Value);
            }
        }

        [Description("Gets or sets the height in pixels of the chart.")]
        public override Unit Height
        {
            get { return base.Height; }
            set
            {
                // Same pixel-only rule as Width.
                if (value == base.Height)
                    return;
                if (value.Type != UnitType.Pixel)
                    return;
                base.Height = value;
                COM.SetHeight((int)value.Value);
            }
        }

        private static string _OutputFormatToString(OutputFormat of)
        {
            // Maps each listed format to a short lowercase name. Any other value gives an empty
            // string, and the OutputFormat setter still sends it on.
            switch (of)
            {
                case OutputFormat.Flash:
                    return "swf";
                case OutputFormat.Jpeg:
                    return "jpg";
                case OutputFormat.Png:
                    return "png";
                case OutputFormat.Svg:
                    return "svg";
                case OutputFormat.Pdf:
                    return "pdf";
                default:
                    return "";
            }
        }

        [Description("Specifies the output format of the generated chart.")]
        public OutputFormat OutputFormat
        {
            get { return output_format; }
            set
            {
                if (value == output_format)
                    return;
                // The field is updated before the call, so if the object rejects the name, the
                // field already holds the new value and setting it again sends nothing.
                output_format = value;
                COM.SetOutputFormat(_OutputFormatToString(output_format));
            }
        }

        [Description("An integer value that specifies the quality of the JPEG encoding.")]
        public int JpgQuality
        {
            get { return jpg_quality; }
            set
            {
                // The value is clamped into 0..100 before the comparison, so 150 is stored and
                // sent as 100. If 100 is already held, setting 150 sends nothing.
                int q = value;
                if (q < 0)
                    q = 0;
                else if (q > 100)
                    q = 100;
                if (q == jpg_quality)
                    return;
                jpg_quality = q;
                COM.SetJPGQuality(q);
            }
        }

        [Description("An integer value that specifies the compression level of the PNG encoding.")]
        public int PngCompressionLevel
        {
            get { return png_comp_level; }
            set
            {
                // The value is clamped into 0..9 before the comparison, so -3 becomes 0 and 12
                // becomes 9, as in JpgQuality.
                int c = value;
                if (c < 0)
                    c = 0;
                else if (c > 9)
                    c = 9;
                if (c == png_comp_level)
                    return;
                png_comp_level = c;
                COM.SetPNGCompLevel(c);
            }
        }

        /// <summary>
        /// Runs before every output call and resends the roots each time. Without a Page nothing is
        /// sent, and the object keeps whatever it had.
        /// </summary>
        private void _InitGenerate()
        {
            Page page = this.Page;

            if (page == null)
                return;

            string doc_root = MapPath(page, "/");
            // The site root "/" is tried first. Only when mapping it fails does the code fall back
            // to the application's physical folder, and only on that path is the application's
            // virtual path (for example "/shop") sent as the app root URL.
            if (doc_root == null)
            {
                doc_root = page.Request.PhysicalApplicationPath;
                if (doc_root != null)
                    COM.SetAppRootUrl(page.Request.ApplicationPath);
            }

            // If the fallback path is null as well, no document root is sent on this call.
            if (doc_root != null)
                COM.SetDocumentRoot(doc_root);
        }

        public byte[] ExportAsBinary()
        {
            _InitGenerate();
            // The object's result is cast to byte[]; any other type raises InvalidCastException
            // here.
            return (byte[])COM.ExportAsBinary();
        }

        public void ExportAsFile(string filename)
        {
            _InitGenerate();
            COM.ExportAsFile(filename);
        }

        /// <summary>
        /// Sends the chart bytes in place of the page. Buffer = true with Clear drops any output
        /// buffered so far, the content type is taken from the object, and ExportAsBinary, which
        /// runs _InitGenerate, produces the body. Like SetDataFromQuery, it throws without a Page.
        /// </summary>
        public void ExportAsResponse()
        {
            Page page = this.Page;
            if (page == null)
            {
                throw new Exception("SwiffChart object must be constructed with the Page object in order to " +
                    "use this method.");
            }

            System.Web.HttpResponse response = page.Response;

            response.Buffer = true;
            response.Clear();
            response.ContentType = HTTPContentType;
            byte[] contents = ExportAsBinary();
            response.BinaryWrite(contents);
        }

        public string GetHTMLTag()
        {
            _InitGenerate();
            return COM.GetHTMLTag();
        }

        public string GetOutputLocation()
        {
            _InitGenerate();
            return COM.GetOutputLocation();
        }

        /**** Cache Methods ****/

        public void ClearCache()
        {
            // The roots are sent first, as for the export methods, so the object has current paths
            // when it clears the cache.
            _InitGenerate();
            COM.ClearCache();
        }

        public void SetCacheName(string cache_name)
        {
            COM.SetCacheName(cache_name);
        }

        public void SetPrivateCacheDir(string private_cache_dir)
        {
            COM.SetPrivateCacheDir(private_cache_dir);
        }

        public void SetMaxCacheSize(int kilobytes)
        {
            COM.SetMaxCacheSize(kilobytes);
        }

        public void UseCache(bool use_cache)
        {
            COM.UseCache(use_cache ? 1 : 0);
        }

        /**** Private/Protected/Restricted Methods/Property ****/

        private string HTTPContentType
        {
            // Asked of the object on each read; in this class only ExportAsResponse uses it.
            get { return COM.GetHTTPContentType(); }
        }

        /// <summary>
        /// Any exception from page.MapPath is swallowed and turned into null, which sends
        /// _InitGenerate to its fallback path.
        /// </summary>
        private string MapPath(Page page, string dir)
        {
            try
            {
                return page.MapPath(dir);
            }
            catch (Exception)
            {
            }

            return null;
        }

        private void SetAppRootUrl(string app_root_url)
        {
            COM.SetAppRootUrl(app_root_url);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Specifies the debug mode of the chart object.")]
        [Browsable(false)]
        public int DebugMode
        {
            get { return debug_level; }
            set
            {
                if (debug_level == value)
                    return;
                debug_level = value;
                COM.SetDebugMode(debug_level);
            }
        }

        /**** Safe Initialization Methods ****/

        public void SetDataFromQuery()
        {
            // Fills the chart from the request's query string. Each key is trimmed and lowercased,
            // then matched against categories, animate, width, height, fps, title, captions and
            // the seriesxy and series prefixes; unknown keys are ignored.
            Page page = this.Page;
            if (page == null)
            {
                throw new Exception("SwiffChart object must be constructed with the Page object in order to " +
                    "use this method.");
            }

            System.Collections.Specialized.NameValueCollection query = page.Request.QueryString;
            // AllKeys holds each distinct key once, so a repeated key such as ?title=a&title=b is
            // read once, and query[name] then returns the values joined by a comma ("a,b").
            string[] names = query.AllKeys;
            
            int cur_index = 0;
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                // A query item with no name, as in ?abc with no '=', has a null key and is
                // skipped.
                if (name == null)
                    continue;
                // The value is looked up with the key as received. Matching below uses the
                // trimmed, lowercased copy, so " Width " and "WIDTH" both count as width.
                string value = query[name];
                name = name.Trim().ToLower();

                if (name == "categories")
                    SetCategoriesFromString(value);
                else if (name == "animate")
                {
                    value = value.Trim().ToLower();
                    // Only false, no and 0 (any case, surrounding spaces ignored) turn animation
                    // off. Every other value, an empty one included, turns it on.
                    Animated = !(value == "false" || value == "no" || value == "0");
                }
                else if (name == "width")
                {
                    int width;
                    // An unparsable value is ignored. A number becomes a pixel Unit through int's
                    // implicit conversion and then goes through the Width setter; height and fps
                    // follow the same pattern.
                    if (_TryParse(value, out width))
                        Width = width;
                }
                else if (name == "height")
                {
                    int height;
                    if (_TryParse(value, out height))
                        Height = height;
                }
                else if (name == "fps")
                {
                    int fps;
                    if (_TryParse(value, out fps))
                        FrameRate = fps;
                }
                else if (name == "title")
                    Title = value;
                else if (name == "captions")
                    SetSeriesCaptionsFromString(value);
                else if (name.Length >= 8 && name.Substring(0, 8) == "seriesxy")
                {
                    // parse int
                    int index = 0;
                    // This branch must come before the plain series one, because every seriesxy
                    // key also starts with series. The digits after the prefix are only checked to
                    // be an integer, or absent. The values go to slot cur_index, the running count
                    // of both kinds of series key in query order, so ?series5=…&series2=… fills
                    // series 0 and then series 1.
                    string index_str = name.Substring(8);
                    if (index_str.Length == 0 || _TryParse(index_str, out index))
                        SetSeriesXYValuesFromString(cur_index, value);
                    // The counter advances even when the suffix fails to parse, which leaves that
                    // slot unset. For example, series=…&seriesx=…&series2=… fills slots 0 and 2,
                    // since "seriesx" is too short for this branch and fails the parse in the next
                    // one.
                    ++cur_index;
                }
                else if (name.Length >= 6 && name.Substring(0, 6) == "series")
                {
                    // parse int
                    int index = 0;
                    string index_str = name.Substring(6);
                    if (index_str.Length == 0 || _TryParse(index_str, out index))
                        SetSeriesYValuesFromString(cur_index, value);
                    ++cur_index;
                }
            }
        }

        /**** Private Methods ***/

        private bool _TryParse(string str, out int value)
        {
            // int.Parse uses the current culture and allows a leading sign, so "1.5", "" and
            // values beyond int's range all fail. A null string fails too, because Trim throws and
            // every exception is caught, leaving value at 0.
            try
            {
                value = int.Parse(str.Trim());
            }
            catch (Exception)
            {
                value = 0;
                return false;
            }
            return true;
        }
    }
}
