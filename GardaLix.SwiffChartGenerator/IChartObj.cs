/*
 * Declares the dispatch interface of the native chart engine, so managed code can drive an engine
 * object through COM. No body exists here: every call is routed by the member's DispId. Strings
 * travel as BSTRs, loosely typed values and some arrays as objects, and sizes and switches as
 * ints. Members cover page hooks, size and style, compression and animation, separators and
 * locale, titles, categories, series captions and X, Y and Z values, axis bounds and titles,
 * output format and export, caching, colors and URLs.
 */
using System;

using System.Runtime.InteropServices;

namespace GardaLix.SwiffChartGenerator
{
    /// <summary>
    /// ComImport with InterfaceIsIDispatch means no C# code implements this, and each call goes
    /// through IDispatch::Invoke with the member's DispId. A C# method can be renamed freely, but a
    /// changed DispId calls a different engine member or fails.
    /// </summary>
    [ComImport, Guid("d6e26726-037f-11d6-83d2-525400e80bd5"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    interface IChartObj
    {
	    /// <summary>
	    /// Takes the caller's context as a raw IUnknown pointer rather than as a typed interface.
	    /// </summary>
	    [DispId(0x60020000)]
        void OnStartPage([MarshalAs(UnmanagedType.IUnknown)]object piUnk);
	    [DispId(0x60020001)]
        void OnEndPage();
	    [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetVersion();
	    [DispId(2)]
        void LoadStyle([MarshalAs(UnmanagedType.BStr)]String filename);
	    [DispId(3)]
        void SetStyleData([MarshalAs(UnmanagedType.BStr)]String style_data);
	    [DispId(4)]
        void SetWidth(int width);
	    [DispId(5)]
        int GetWidth();
	    [DispId(6)]
        void SetHeight(int height);
	    [DispId(7)]
        int GetHeight();
	    /// <summary>
	    /// Switches here take and return int rather than bool, so conversion to and from bool
	    /// happens at the caller.
	    /// </summary>
	    [DispId(8)]
        void CompressSWF(int swf_compressed);
	    [DispId(9)]
        int IsSWFCompressed();
	    [DispId(10)]
        void SetCompressed(int compressed);
	    [DispId(11)]
        int IsCompressed();
	    [DispId(12)]
        void AnimateChart(int animate);
	    [DispId(13)]
        int IsAnimated();
	    [DispId(14)]
        void SetFrameRate(int fps);
	    [DispId(15)]
        int GetFrameRate();
	    [DispId(16)]
        void SetLooping(int looping);
	    [DispId(17)]
        int IsLooping();
	    /// <summary>
	    /// DispIds skip from 17 to 20 here and from 33 to 35 below; each member binds only by its
	    /// own number, so the gaps shift nothing.
	    /// </summary>
	    [DispId(20)]
        void SetSeparators([MarshalAs(UnmanagedType.BStr)]String separators,int ignore_multiple_separators);
	    [DispId(21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetSeparators();
	    /// <summary>
	    /// The kind is a raw int, so any conversion from the LocaleInfoType enum happens at the
	    /// caller, and nothing on this side checks its range.
	    /// </summary>
	    [DispId(22)]
        void SetLocaleInfo(int type, [MarshalAs(UnmanagedType.BStr)]String data);
	    [DispId(23)]
        void SetTitle([MarshalAs(UnmanagedType.BStr)]String title);
	    [DispId(24)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetTitle();
	    [DispId(25)]
        void SetSubtitle([MarshalAs(UnmanagedType.BStr)]String subtitle);
	    [DispId(26)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetSubtitle();
	    [DispId(27)]
        void SetUnicode(int is_unicode);
	    [DispId(28)]
        void SetDataFromTxtFile([MarshalAs(UnmanagedType.BStr)]String filename, int seriesincolumn, int titlesinfirstrow, int titlesinfirstcolumn);
	    [DispId(29)]
        void SetDataFromQuery();
	    [DispId(30)]
        void SetCategoriesFromString([MarshalAs(UnmanagedType.BStr)]String categories);
	    /// <summary>
	    /// The string array is marked in-only, so nothing the engine does to it is copied back into
	    /// the managed array.
	    /// </summary>
	    [DispId(31)]
        void SetCategoriesFromArray([In]String[] categories);
	    [DispId(32)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetCategory(int cat_index);
	    [DispId(33)]
        void ClearAll();
	    [DispId(35)]
        void SetSeriesCaptionsFromString([MarshalAs(UnmanagedType.BStr)]String captions);
	    [DispId(36)]
        void SetSeriesCaptionsFromArray([In]String[] captions);
	    [DispId(37)]
        void SetSeriesCaption(int series_index, [MarshalAs(UnmanagedType.BStr)]String caption);
	    [DispId(38)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetSeriesCaption(int series_index);
	    [DispId(39)]
        int GetSeriesCount();
	    [DispId(40)]
        int GetValuesCount();
	    [DispId(41)]
        void SetSeriesXValuesFromString(int series_index, [MarshalAs(UnmanagedType.BStr)]String values);
	    /// <summary>
	    /// Values typed as Object cross as VARIANTs, so the caller chooses the array's element
	    /// type.
	    /// </summary>
	    [DispId(42)]
        void SetSeriesXValuesFromArray(int series_index, [In]Object values);
	    [DispId(43)]
        void SetSeriesYValuesFromString(int series_index, [MarshalAs(UnmanagedType.BStr)]String values);
	    [DispId(44)]
        void SetSeriesYValuesFromArray(int series_index, [In]Object values);
	    [DispId(45)]
        void SetSeriesXYValuesFromString(int series_index, [MarshalAs(UnmanagedType.BStr)]String values);
	    /// <summary>
	    /// Series and value indexes are plain ints, and nothing on this side checks their range.
	    /// </summary>
	    [DispId(46)]
        double GetSeriesXValue(int series_index, int value_index);
	    [DispId(47)]
        double GetSeriesYValue(int series_index, int value_index);
	    [DispId(48)]
        void SetSeriesValuesFromString(int series_index, [MarshalAs(UnmanagedType.BStr)]String values);
	    [DispId(49)]
        void SetSeriesValuesFromArray(int series_index, [In]Object values);
	    [DispId(50)]
        double GetSeriesValue(int series_index, int value_index);
	    /// <summary>
	    /// axis_number is an int that the caller casts from AxisType (0 to 3); the bound crosses as
	    /// a VARIANT, so the caller chooses its type.
	    /// </summary>
	    [DispId(51)]
        void SetAxisMinValue(int axis_number, [In]Object min_value);
	    [DispId(52)]
        void SetAxisMaxValue(int axis_number, [In]Object max_value);
	    [DispId(53)]
        void SetAxisCrossValue(int axis_number, [In]Object cross_value);
	    [DispId(54)]
        void ResetAxisBounds(int axis_number);
	    [DispId(55)]
        void SetAxisTitle(int axis_number, [MarshalAs(UnmanagedType.BStr)]String title);
	    [DispId(56)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetAxisTitle(int axis_number);
	    /// <summary>
	    /// The format is a string, not the OutputFormat enum, so the caller must turn the enum into
	    /// text the engine accepts.
	    /// </summary>
	    [DispId(57)]
        void SetOutputFormat([MarshalAs(UnmanagedType.BStr)]String format);
	    [DispId(58)]
        void SetJPGQuality(int quality);
	    [DispId(59)]
        void SetPNGCompLevel(int comp_level);
	    /// <summary>
	    /// Returns the exported chart as a VARIANT, which the caller must cast to the type it
	    /// actually receives.
	    /// </summary>
	    [DispId(60)]
        Object ExportAsBinary();
	    [DispId(61)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String ExportAsBase64();
	    [DispId(62)]
        void ExportAsFile([MarshalAs(UnmanagedType.BStr)]String filename);
	    [DispId(63)]
        void ExportAsResponse();
	    [DispId(64)]
        void SetDocumentRoot([MarshalAs(UnmanagedType.BStr)]String document_root_dir);
	    [DispId(65)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetHTMLTag();
	    [DispId(66)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetOutputLocation();
	    [DispId(67)]
        [return: MarshalAs(UnmanagedType.BStr)]
        String GetHTTPContentType();
	    [DispId(68)]
        void ClearCache();
	    [DispId(69)]
        void SetCacheName([MarshalAs(UnmanagedType.BStr)]String cache_name);
	    [DispId(70)]
        void SetPrivateCacheDir([MarshalAs(UnmanagedType.BStr)]String private_cache_dir);
	    [DispId(71)]
        void SetMaxCacheSize(int max_cache_size);
	    [DispId(72)]
        void UseCache(int use_cache);
	    [DispId(73)]
        void BatchCommands([MarshalAs(UnmanagedType.BStr)]String commands);
	    [DispId(74)]
        void SetDebugMode(int debug_mode);
	    [DispId(75)]
        void SetSeriesZValuesFromString(int series_index, [MarshalAs(UnmanagedType.BStr)]String values);
	    [DispId(76)]
        void SetSeriesZValuesFromArray(int series_index, [In]Object values);
	    [DispId(77)]
        double GetSeriesZValue(int series_index, int value_index);
	    [DispId(78)]
        void SetSeriesColor(int series_index, [MarshalAs(UnmanagedType.BStr)]String color);
	    [DispId(79)]
        void SetSeriesValueColor(int series_index, int value_index, [MarshalAs(UnmanagedType.BStr)]String color);
	    [DispId(80)]
        void SetSeriesTrendlineColor(int series_index, [MarshalAs(UnmanagedType.BStr)]String color);
	    /// <summary>
	    /// The highest declared DispId is 81; a new member needs the number the engine itself uses,
	    /// not simply the next free one.
	    /// </summary>
	    [DispId(81)]
        void SetAppRootUrl([MarshalAs(UnmanagedType.BStr)]String app_root_url);
    }
}
