/*
 * Builds a SWFObject JavaScript snippet that embeds a Flash movie and stores it as the inner HTML
 * of a script element. The properties only record settings, and nothing is generated until Realize
 * runs. Realize calls GetSWFObjectJSCode, which writes the constructor call. It then adds one
 * addParam line for each option that has a value, through _RenderString and _AddParam, and ends
 * with a write call aimed at the container. Settings changed after Realize reach the page only if
 * Realize is called again. ContainerID feeds the script variable name, the default object id and
 * the write target.
 */
using System;
using System.Drawing;
using System.Web;

namespace GardaLix.SwiffChartGenerator {
	internal class SwfObjectScriptControl : HtmlScriptControl {
		#region Private Members

		/// <summary>
		/// A null or empty name adds no "name" parameter.
		/// </summary>
		private string name;

		/// <summary>A Quality</summary>
		private SwfObjectQuality quality = SwfObjectQuality.High;

		/// <summary>A Play</summary>
		private SwfObjectBool play = SwfObjectBool.NotSet;
		/// <summary>A Loop</summary>
		private SwfObjectBool loop = SwfObjectBool.NotSet;
		/// <summary>A Menu</summary>
		private SwfObjectBool menu = SwfObjectBool.NotSet;
		/// <summary>A Wmode</summary>
		private SwfObjectWMode wmode = SwfObjectWMode.NotSet;
		/// <summary>A Scale</summary>
		private SwfObjectScale scale = SwfObjectScale.NotSet;
		/// <summary>A SeamlessTabbing</summary>
		private SwfObjectBool seamlesstabbing = SwfObjectBool.NotSet;
		/// <summary>A SwLiveConnect</summary>
		private SwfObjectBool swliveconnect = SwfObjectBool.NotSet;
		/// <summary>A AllowScriptAccess</summary>
		private SwfObjectAllowScriptAccess allowscriptaccess = SwfObjectAllowScriptAccess.NotSet;

		/// <summary>A Color</summary>
		private Color bgColor = Color.Empty;
		/// <summary>A Version</summary>
		private string player_version = "4";

		/// <summary>A Width</summary>
		private string width = "100%";
		/// <summary>A Height</summary>
		private string height = "100%";

		/// <summary>A Src</summary>
		private string src;

		/// <summary>A ObjectID</summary>
		private string object_id = "";
		/// <summary>A ContainerID</summary>
		private string container_id = "";

		#endregion

		#region Public Properties

		/// <summary>Get/Set a player version string. Default is 4.</summary>
		public string PlayerVersion {
			// Written verbatim inside single quotes as the fifth constructor argument.
			get { return player_version; }
			set { player_version = value; }
		}

		/// <summary>Set the Width of the owner control</summary>
		public string Width {
			// Passed through as text, so "100%" or "400" reach the script unchanged.
			get { return width; }
			set { width = value; }
		}

		/// <summary>Set the Height of the owner control</summary>
		public string Height {
			get { return height; }
			set { height = value; }
		}

		/// <summary>Set the background color of the SWF</summary>
		public Color BgColor {
			// The default Color.Empty is rendered as white.
			get { return bgColor; }
			set { bgColor = value; }
		}

		/// <summary>A Menu</summary>
		public SwfObjectBool Menu {
			get { return menu; }
			set { menu = value; }
		}

		/// <summary>A Name</summary>
		public string Name {
			get { return name; }
			set { name = value; }
		}

		/// <summary>A Wmode</summary>
		public SwfObjectWMode WMode {
			get { return wmode; }
			set { wmode = value; }
		}

		/// <summary>A Quality</summary>
		public SwfObjectQuality Quality {
			get { return quality; }
			set { quality = value; }
		}

		/// <summary>A Scale</summary>
		public SwfObjectScale Scale {
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>A Loop</summary>
		public SwfObjectBool Loop {
			get { return loop; }
			set { loop = value; }
		}

		/// <summary>A Play</summary>
		public SwfObjectBool Play {
			get { return play; }
			set { play = value; }
		}

		/// <summary>A SeamlessTabbing</summary>
		public SwfObjectBool SeamlessTabbing {
			get { return seamlesstabbing; }
			set { seamlesstabbing = value; }
		}

		/// <summary>A SwLiveConnect</summary>
		public SwfObjectBool SwLiveConnect {
			get { return swliveconnect; }
			set { swliveconnect = value; }
		}

		/// <summary>A AllowScriptAccess</summary>
		public SwfObjectAllowScriptAccess AllowScriptAccess {
			get { return allowscriptaccess; }
			set { allowscriptaccess = value; }
		}

		/// <summary>A Src</summary>
		public string Src {
			// Virtual path resolved with VirtualPathUtility.ToAbsolute at generation time, so "~/"
			// paths are allowed.
			get { return src; }
			set { src = value; }
		}

		/// <summary>The id attribute for the SWF object tag.</summary>
		public string ObjectID {
			// When left empty, the generated id becomes "swf_" plus ContainerID.
			get { return object_id; }
			set { object_id = value; }
		}

		/// <summary>The div id used to hold the SWF object tag.</summary>
		public string ContainerID {
			// Must match the id of an element on the page, because the generated write call
			// targets it.
			get { return container_id; }
			set { container_id = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Every overload funnels into the three-argument base constructor, passing null for any
		/// argument it omits.
		/// </summary>
		public SwfObjectScriptControl() : this(null, null, null) { }

		public SwfObjectScriptControl(string id) : this(id, null, null) { }

		public SwfObjectScriptControl(string id, string href) : this(id, href, null) { }

		public SwfObjectScriptControl(string id, string href, string comment) : base(id, href, comment) { }

		#endregion

		#region Public Methods

		/// <summary>Realizes the generated JS code into the control's InnerHtml property.</summary>
		public void Realize() {
			// Replaces any earlier InnerHtml on each call, and throws ApplicationException when
			// Src is missing during a request.
			InnerHtml = GetSWFObjectJSCode();
		}

		#endregion

		#region Private Methods

		/// <summary>Returns the SWFObject JS code generated from the provided params</summary>
		private string GetSWFObjectJSCode() {
			// With ContainerID "chart1" the script variable is "myvar_chart1", so each container
			// needs a distinct id to avoid two snippets sharing one variable.
			string var = "myvar_" + ContainerID;

			string so = "var " + var + " = new SWFObject(";

			// The check runs only inside an HTTP request; outside one, generation goes on with an
			// empty source.
			if (string.IsNullOrEmpty(this.src) && HttpContext.Current != null) throw new System.ApplicationException("SWFSource has not been set.");

			// ToAbsolute needs the request context, so without one the movie path is left empty.
			string src = (HttpContext.Current == null) ? string.Empty : VirtualPathUtility.ToAbsolute(this.src);
			Color bg_color = (BgColor.IsEmpty) ? Color.White : BgColor;
			string id = ObjectID;
			if (string.IsNullOrEmpty(id)) id = "swf_" + ContainerID;

			// Argument order is source, object id, width, height, player version and background
			// colour.
			so += "'" + src + "', ";
			so += "'" + id + "', ";
			so += "'" + Width + "', ";
			so += "'" + Height + "', ";
			so += "'" + PlayerVersion + "', ";
			so += "'" + Utils.ColorToHex(bg_color) + "'";

			// The newline puts the first addParam line on its own line.
			so += ");" + Environment.NewLine;
			// Parameter lines sit after the variable is created and before write, so they are set
			// before the movie is rendered.
			so += _RenderString(var);
			so += var + ".write('" + ContainerID + "');";

			return so;
		}

		/// <summary>Adds a parameter to the addParam stream</summary>
		/// <param name="name">Parameter name</param>
		/// <param name="value">Parameter value</param>
		/// <param name="var">Variable name</param>
		/// <returns>Adds parameters to SWFObject</returns>
		private string _AddParam(string name, string value, string var) {
			// For ("menu", "false", "myvar_c") this returns "myvar_c.addParam('menu', 'false');"
			// followed by a newline.
			return var + ".addParam('" + name + "', '" + value + "');\n";
		}

		/// <summary>Renders the parameters String for SWF Object</summary>
		/// <param name="var">Variable name</param>
		/// <returns>Render string</returns>
		private string _RenderString(string var) {
			// Emits parameters in a fixed order, one per option that has a value, and returns an
			// empty string when none do.
			string str = "";

			// Quality defaults to High, so this line is emitted unless Quality is set to NotSet;
			// enum names are lowercased, giving "high".
			if (Quality != SwfObjectQuality.NotSet) str += _AddParam("quality", Quality.ToString().ToLower(), var);
			if (Menu != SwfObjectBool.NotSet) str += _AddParam("menu", Menu.ToString().ToLower(), var);
			if (!string.IsNullOrEmpty(Name)) str += _AddParam("name", Name, var);
			// Unlike the others, the WMode enum name is used with its original casing.
			if (WMode != SwfObjectWMode.NotSet) str += _AddParam("wmode", WMode.ToString(), var);
			if (Scale != SwfObjectScale.NotSet) str += _AddParam("scale", Scale.ToString().ToLower(), var);
			if (SwLiveConnect != SwfObjectBool.NotSet) str += _AddParam("swliveconnect", SwLiveConnect.ToString().ToLower(), var);
			// The parameter name keeps its mixed-case spelling here.
			if (SeamlessTabbing != SwfObjectBool.NotSet) str += _AddParam("SeamlessTabbing", SeamlessTabbing.ToString().ToLower(), var);
			if (AllowScriptAccess != SwfObjectAllowScriptAccess.NotSet) str += _AddParam("allowscriptaccess", AllowScriptAccess.ToString().ToLower(), var);
			if (Loop != SwfObjectBool.NotSet) str += _AddParam("loop", Loop.ToString().ToLower(), var);
			if (Play != SwfObjectBool.NotSet) str += _AddParam("play", Play.ToString().ToLower(), var);

			return str;
		}
		#endregion
	}
}
