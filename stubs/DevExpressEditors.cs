// Stand-ins for the DevExpress ASP.NET editors and containers that the page names, which are sold, not
// served: each is System.Web's own control under DevExpress's name, with the members the page calls.
using System;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public class ASPxWebControl : Panel
    {
    }
}

namespace DevExpress.Web.ASPxPanel
{
    public class ASPxPanel : DevExpress.Web.ASPxClasses.ASPxWebControl
    {
    }
}

namespace DevExpress.Web.ASPxPopupControl
{
    public class ASPxPopupControl : DevExpress.Web.ASPxClasses.ASPxWebControl
    {
    }
}

namespace DevExpress.Web.ASPxTabControl
{
    public class ASPxPageControl : DevExpress.Web.ASPxClasses.ASPxWebControl
    {
    }
}

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxComboBox : DropDownList
    {
    }

    public class ASPxDateEdit : TextBox
    {
        public DateTime Date
        {
            // Empty text throws here; ASPxDateEdit gives DateTime.MinValue instead.
            get { return Convert.ToDateTime(Text); }
            set { Text = value.ToString("yyyy-MM-dd"); }
        }
    }

    public class ASPxTextBox : TextBox
    {
    }

    public class ASPxButton : Button
    {
    }

    public class ASPxLabel : Label
    {
    }
}
