/*
 * Runs the example site in a separate ASP.NET application domain and checks the pages it serves.
 * SiteFixture copies the site's top-level files, the cache test page and the needed assemblies
 * into a fresh temporary root, then starts SiteHost there through ApplicationHost. Each request
 * crosses into that domain via SiteHost.Get, which hands a capturing worker request to HttpRuntime
 * and returns body and content type. All SiteTests share one fixture, so files the pages write
 * persist between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Xunit;

/// <summary>Serves a copy of the example site in its own ASP.NET application domain.</summary>
public class SiteHost : MarshalByRefObject
{
    /// <summary>
    /// Keeps the response in memory and records the content type whether it arrives as a known or
    /// an unknown header.
    /// </summary>
    class Request : SimpleWorkerRequest
    {
        public readonly MemoryStream Body = new MemoryStream();
        public string ContentType = "";
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string query) : base(page, query, TextWriter.Null) { }

        public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType)
                ContentType = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                ContentType = value;
        }

        public override void EndOfRequest() { Done.Set(); }
    }

    public byte[] Get(string page, string query, out string contentType)
    {
        Request request = new Request(page, query);
        HttpRuntime.ProcessRequest(request);
        // The wait result is not checked: after 60 seconds whatever body has arrived is returned.
        request.Done.WaitOne(TimeSpan.FromSeconds(60));
        contentType = request.ContentType;
        return request.Body.ToArray();
    }

    /// <summary>
    /// Returning null gives the remoting proxy an unlimited lease, so the host object is not
    /// collected between tests.
    /// </summary>
    public override object InitializeLifetimeService() { return null; }
}

public class SiteFixture : IDisposable
{
    public readonly string Root;
    readonly SiteHost host;

    public SiteFixture()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "examples")))
            dir = Path.GetDirectoryName(dir);

        Root = Path.Combine(Path.GetTempPath(), "chart-site-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Root, "bin"));
        foreach (string file in Directory.GetFiles(Path.Combine(dir, "examples", "site", "www")))
            File.Copy(file, Path.Combine(Root, Path.GetFileName(file)));
        File.Copy(Path.Combine(dir, "tests", "site", "Cache.aspx"), Path.Combine(Root, "Cache.aspx"));
        // SiteHost's assembly and the chart assembly go into bin so the new application domain can
        // load them.
        foreach (string assembly in new[] { typeof(SiteHost).Assembly.Location, typeof(GardaLix.SwiffChartGenerator.Chart).Assembly.Location })
            File.Copy(assembly, Path.Combine(Root, "bin", Path.GetFileName(assembly)));

        host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Root);
    }

    public void Dispose()
    {
        Directory.Delete(Root, true);
    }

    public byte[] Get(string page, string query, out string contentType)
    {
        return host.Get(page, query, out contentType);
    }

    public string Get(string page, string query = null)
    {
        string contentType;
        return Encoding.UTF8.GetString(Get(page, query, out contentType));
    }

    /// <summary>
    /// Decodes HTML entities and drops the leading slash, so /testcache/kept.svg becomes
    /// Root/testcache/kept.svg.
    /// </summary>
    public string FileOf(string url)
    {
        return Path.Combine(Root, HttpUtility.HtmlDecode(url).TrimStart('/'));
    }
}

public class SiteTests : IClassFixture<SiteFixture>
{
    readonly SiteFixture site;

    public SiteTests(SiteFixture site) { this.site = site; }

    [Fact]
    public void FlashChartIncludesTheScriptAndNamesItsMovie()
    {
        string html = site.Get("Default.aspx");

        // The WebResource.axd address is HTML-encoded in the page; once decoded it is split at ?
        // into the page and query Get expects.
        string script = HttpUtility.HtmlDecode(Regex.Match(html, "<script src=\"/(WebResource.axd[^\"]*)\"").Groups[1].Value);
        string[] parts = script.Split('?');
        Assert.Contains("function SWFObject(", site.Get(parts[0], parts[1]));

        Match movie = Regex.Match(html, "new SWFObject\\('([^']+\\.swf)'");
        Assert.True(movie.Success, html);
        Assert.True(File.Exists(site.FileOf(movie.Groups[1].Value)));
    }

    [Fact]
    public void ImageChartNamesAnExistingFile()
    {
        Match img = Regex.Match(site.Get("Default.aspx"), "<img src=\"([^\"]+\\.png)\" width=\"400\" height=\"300\"");
        Assert.True(img.Success);
        Assert.True(File.Exists(site.FileOf(img.Groups[1].Value)));
    }

    [Fact]
    public void DataFromQueryReadsBareSeriesAndSkipsABadWidth()
    {
        // The test expects both series forms to be read and the unparsable width to leave the
        // image at 300 pixels.
        string html = site.Get("Query.aspx", "series=1;2;3&seriesxy=1;10;2;20&width=wide");
        Assert.Contains("2 series read", html);
        Assert.Matches("<img src=\"[^\"]+\" width=\"300\"", html);
    }

    [Fact]
    public void ExportAsResponseSendsTheChart()
    {
        string contentType;
        byte[] body = site.Get("Export.aspx", null, out contentType);
        Assert.StartsWith("image/png", contentType);
        // Compares the body's first four bytes with the start of the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new ArraySegment<byte>(body, 0, 4));
    }

    [Fact]
    public void CacheRules()
    {
        string dir = Path.Combine(site.Root, "testcache");
        // With use=1 an existing file of that name is kept, so Second never reaches it; without
        // use, Third rewrites it.
        Assert.Equal("/testcache/kept.svg", site.Get("Cache.aspx", "title=First&name=kept&use=1"));
        site.Get("Cache.aspx", "title=Second&name=kept&use=1");
        Assert.Contains(">First<", File.ReadAllText(Path.Combine(dir, "kept.svg")));
        site.Get("Cache.aspx", "title=Third&name=kept");
        Assert.Contains(">Third<", File.ReadAllText(Path.Combine(dir, "kept.svg")));

        site.Get("Cache.aspx", "clear=1");
        Assert.Empty(Directory.GetFiles(dir));

        List<string> files = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            files.Add(site.FileOf(site.Get("Cache.aspx", "max=1&title=Chart" + i)));
            // Spacing the requests keeps the files' times apart, so files[0] is the one expected
            // to go when max=1 caps the directory.
            Thread.Sleep(20);
        }
        long total = 0;
        foreach (string file in Directory.GetFiles(dir))
            total += new FileInfo(file).Length;
        Assert.True(total <= 1024);
        Assert.False(File.Exists(files[0]));
        Assert.True(File.Exists(files[3]));
    }
}
