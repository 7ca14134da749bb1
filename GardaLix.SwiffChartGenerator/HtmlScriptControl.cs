/*
 * Emits a JavaScript script element with an optional id and src, preceded by an HTML comment on
 * its own line. Render writes that comment before the tag, and InnerHtml stores inline script
 * already wrapped in a commented CDATA section.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace GardaLix.SwiffChartGenerator
{
    internal class HtmlScriptControl : HtmlGenericControl
    {
        private string comment;

        public HtmlScriptControl() : this(null, null, null)
        {
        }

        public HtmlScriptControl(string id) : this(id, null, null)
        {
        }

        public HtmlScriptControl(string id, string href) : this(id, href, null)
        {
        }

        public HtmlScriptControl(string id, string href, string comment) : base("script")
        {
            if (!string.IsNullOrEmpty(comment))
            {
                // Adds only the missing delimiters, so "note" becomes "<!-- note -->" and an
                // already wrapped comment is kept as is.
                if (!comment.StartsWith("<!--"))
                    comment = "<!-- " + comment;
                if (!comment.EndsWith("-->"))
                    comment += " -->";
                this.comment = comment;
            }
            if (!string.IsNullOrEmpty(id))
                ID = id;
            if (!string.IsNullOrEmpty(href))
                SetAttribute("src", href);
            SetAttribute("type", "text/javascript");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(comment))
                writer.WriteLine(comment);
            base.Render(writer);
        }

        protected override void RenderBeginTag(HtmlTextWriter writer)
        {
            // A newline goes before the opening tag only when there is inline script; an empty
            // element instead gets one after its closing tag.
            if (!string.IsNullOrEmpty(InnerHtml))
                writer.WriteLine();
            base.RenderBeginTag(writer);
        }

        protected override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            if (string.IsNullOrEmpty(InnerHtml))
                writer.WriteLine();
        }

        public override string InnerHtml
        {
            get { return base.InnerHtml; }
            set
            {
                if (!value.EndsWith("\n"))
                    value += "\n";
                // The double slashes hide the CDATA markers from the script, and the trailing
                // newline puts the closing marker on its own line.
                value = "\n// <![CDATA[\n" + value + "// ]]>\n";
                base.InnerHtml = value;
            }
        }
    }
}
