/*
 * Builds a script call that embeds a browser plugin object and stores it as the control's inner
 * HTML. Callers set the source, size, version, identifiers and HTML-access flag through the
 * properties, then call Realize. Realize runs GetSLObjectJSCode, which checks the source, resolves
 * it to an absolute application path, defaults the object ID and joins the values into one call
 * string.
 */
using System;
using System.Web;

namespace GardaLix.SwiffChartGenerator
{
    internal class SLObjectScriptControl : HtmlScriptControl
    {


        /// <summary>
        /// This is written into the script as its enum name, so the default emits 'True'.
        /// </summary>
        private SLObjectBool enablehtmlaccess = SLObjectBool.True;

        private string src;

        private string player_version = "1.1";

        private string width = "100%";

        private string height = "100%";

        /// <summary>
        /// If this is left empty, the generated code uses "sl_" plus the container ID instead.
        /// </summary>
        private string object_id = "";

        private string container_id = "";

        public SLObjectScriptControl()
            : this(null, null, null)
        {
        }

        public SLObjectScriptControl(string id)
            : this(id, null, null)
        {
        }

        public SLObjectScriptControl(string id, string href)
            : this(id, href, null)
        {
        }

        /// <summary>
        /// All the shorter constructors end up here, passing null for the arguments they omit.
        /// </summary>
        public SLObjectScriptControl(string id, string href, string comment)
            : base(id, href, comment)
        { 
        }

        #region Properties

        public string PlayerVersion
        {
            get
            {
                return player_version;
            }
            set
            {
                player_version = value;
            }
        }

        public string Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public string Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public SLObjectBool EnableHtmlAccess
        {
            get
            {
                return enablehtmlaccess;
            }
            set
            {
                enablehtmlaccess = value;
            }
        }

        public string Src
        {
            get
            {
                return src;
            }
            set
            {
                src = value;
            }
        }

        public string ObjectID
        {
            get
            {
                return object_id;
            }
            set
            {
                object_id = value;
            }
        }

        public string ContainerID
        {
            get
            {
                return container_id;
            }
            set
            {
                container_id = value;
            }
        }

        #endregion

        /// <summary>
        /// The result is a snapshot: changing a property afterwards does not change InnerHtml until
        /// Realize is called again.
        /// </summary>
        public void Realize()
        {
            InnerHtml = GetSLObjectJSCode();
        }

        private string GetSLObjectJSCode()
        {
            string slobject_code = "";

            // Check arguments
            if (String.IsNullOrEmpty(src) && HttpContext.Current != null)
            {
                // This is only raised inside a request. With no current HttpContext, an empty
                // source is let through and emitted as an empty path.
                throw new ApplicationException("SLSource has not been set.");
            }

            // NOTE: Apply the VirtualPathUtility.ToAbsolute function to the source value. This
			// ensures that application-relative paths become fully qualified.

			string source_path = HttpContext.Current == null ? string.Empty : VirtualPathUtility.ToAbsolute(src);

            // Object ID
            string slobjectid = ObjectID;

            // Check if the Object ID was set
            if (string.IsNullOrEmpty(slobjectid))
            {
                // Generate an Object ID
                slobjectid = "sl_" + ContainerID;
            }

			// Each argument is wrapped in single quotes, in a fixed order: source, container,
			// object ID, width, height, version, then the HTML-access flag. For example, Src
			// "~/a.xaml" in an application at "/app", with ContainerID "c1" and all other
			// defaults, gives the arguments '/app/a.xaml', 'c1', 'sl_c1', '100%', '100%', '1.1',
			// 'True'.
			slobject_code += "createSilverlight(";
			slobject_code += "'" + source_path + "', ";
            slobject_code += "'" + ContainerID + "', ";
            slobject_code += "'" + slobjectid + "', ";
            slobject_code += "'" + Width + "', ";
            slobject_code += "'" + Height + "', ";
            slobject_code += "'" + PlayerVersion + "', ";
            // Concatenating an enum uses its name, so False gives 'False' and NotSet gives
            // 'NotSet', not -1.
            slobject_code += "'" + EnableHtmlAccess + "'";
            slobject_code += ");" + Environment.NewLine;

            return slobject_code;
        }
    }
}
