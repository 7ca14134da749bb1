/*
 * Builds the design-time preview of a chart web control: a single table cell with a pale
 * background, sized to the control's width and height, showing "Swiff Chart", the control ID and
 * its dimensions. When both sizes are in pixels, the font shrinks so the text fits small controls.
 * It also supplies the designer's action list, which wraps the component in a
 * SwiffChartGeneratorDesignerActions.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System;

namespace GardaLix.SwiffChartGenerator
{
    class ChartDesigner : ControlDesigner
    {
        private DesignerActionListCollection action_list;

        public ChartDesigner()
        {
        }

        public override bool AllowResize
        {
            get { return true; }
        }

        public override string GetDesignTimeHtml()
        {
            string style = "background:#f3f2e7;";
            WebControl wc = (WebControl)Component;

            // These stay 0 unless the unit is pixels, so the font scaling below runs only when
            // both sizes are pixel values.
            int width = 0;
            int height = 0;
            if (!wc.Width.IsEmpty)
            {
                style += "width:" + wc.Width.ToString() + ";";
                if (wc.Width.Type == UnitType.Pixel)
                    width = (int)wc.Width.Value;
            }
            if (!wc.Height.IsEmpty)
            {
                style += "height:" + wc.Height.ToString() + ";";
                if (wc.Height.Type == UnitType.Pixel)
                    height = (int)wc.Height.Value;
            }

            if (width > 0 && height > 0)
            {
                int full_font_width = 112;
                int full_font_height = 56;
                // Takes the smaller of the two size ratios, for example width 56 and height 56
                // give min(50, 100) = 50, so the font size becomes 68*50/100 = 34%.
                int multiple = Math.Min(100 * width/full_font_width, 100 * height/full_font_height); // percentage
                if (multiple > 100)
                    multiple = 100;
                
                style += "font:normal 68% verdana,arial,helvetica;";
                if (multiple != 100)
                    style += "font-size:" + ((68 * multiple)/100) + "%;";
            }

            style += "word-wrap:break-word;";

            // Uses the raw Unit values, so the numbers appear without their unit type.
            string text = "Swiff Chart<br>" + wc.ID + "<br>" + wc.Width.Value + " x " + wc.Height.Value;

            text = "<table cellpadding=0 cellspacing=0><tr><td style='" + style + "' align=center valign=middle>" +
                text + "</td></tr></table>";

            return text;
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is built on first access and the same instance is returned
                // afterwards.
                if (action_list == null)
                {
                    action_list = new DesignerActionListCollection();
                    action_list.Add(new SwiffChartGeneratorDesignerActions(Component));
                }
                return action_list;
            }
        }
    }
}
