using System;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WebControlLibraryX
{
    public partial class WebNavControlX
    {
        //layout controls
        protected ScriptManager ScriptManagerX;
        protected ImageButton FirstRecordButton;
        protected HtmlGenericControl DivFirstRecordButton;
        protected ImageButton NextRecordButton;
        protected HtmlGenericControl DivNextRecordButton;
        protected ImageButton FastForwardButton;
        protected HtmlGenericControl DivFastForwardButton;
        protected TextBox RecordPointerTextBox;
        protected HtmlGenericControl DivRecordPointerTextBox;
        protected ImageButton FastReverseButton;
        protected HtmlGenericControl DivFastReverseButton;
        protected ImageButton PreviousRecordButton;
        protected HtmlGenericControl DivPreviousRecordButton;
        protected ImageButton LastRecordButton;
        protected HtmlGenericControl DivLastRecordButton;
        protected Panel NavControlPanel;
        protected HtmlGenericControl DivNavControlPanel;
        protected UpdatePanel UpdatePanelX;

        protected override void OnInit(EventArgs e)
        {
            BuildControlTree();
            base.OnInit(e);
        }

        private void BuildControlTree()
        {
            // A page holds only one ScriptManager, so where the page already has one (the host's,
            // or a first navigator's) this control uses it and adds none of its own.
            ScriptManager pageScriptManager = ScriptManager.GetCurrent(Page);
            ScriptManagerX = new ScriptManager();
            ScriptManagerX.ID = "ScriptManagerX";
            ScriptManagerX.EnablePageMethods = true;

            FirstRecordButton = CreateNavButton("FirstRecordButton", "First record button.", "~/App_Themes/First Up.bmp", 30, 30, false, "return ChangeImage('FirstRecordButton')");
            FirstRecordButton.Click += FirstRecordButton_Click;
            DivFirstRecordButton = CreateDiv("DivFirstRecordButton", "position: absolute; left: 3px; top: 2px; width: 30px; height: 30px", FirstRecordButton);

            NextRecordButton = CreateNavButton("NextRecordButton", "Next record button.", "~/App_Themes/Next Up.bmp", 30, 30, false, "return ChangeImage('NextRecordButton')");
            NextRecordButton.Click += NextRecordButton_Click;
            DivNextRecordButton = CreateDiv("DivNextRecordButton", "position: absolute; left: 36px; top: 2px; width: 30px; height: 30px", NextRecordButton);

            FastForwardButton = CreateNavButton("FastForwardButton", "FastForward button advances the current index to the number of records stored in RecordSkipOffset.", "~/App_Themes/FastForward Up.bmp", 50, 30, true, "return ChangeImage('FastForwardButton')");
            FastForwardButton.Attributes["UseSubmitBehavior"] = "False";
            FastForwardButton.Click += FastForwardButton_Click;
            DivFastForwardButton = CreateDiv("DivFastForwardButton", "position: absolute; left: 69px; top: 2px; width: 50px; height: 30px", FastForwardButton);

            RecordPointerTextBox = new TextBox();
            RecordPointerTextBox.ID = "RecordPointerTextBox";
            RecordPointerTextBox.ToolTip = "TextBox that displays current & total records. Internally the values may be different depending on whether the data object is ones based or zero based. Extremely large numbers may display 'Limit' when the display is unable to contain all the digits, but internally the values are stored.";
            RecordPointerTextBox.Attributes["style"] = "text-align: center;";
            RecordPointerTextBox.Width = Unit.Pixel(126);
            RecordPointerTextBox.Height = Unit.Pixel(20);
            RecordPointerTextBox.BackColor = Color.FromArgb(225, 255, 225);
            RecordPointerTextBox.BorderStyle = BorderStyle.Ridge;
            RecordPointerTextBox.EnableTheming = false;
            RecordPointerTextBox.BorderColor = Color.FromArgb(153, 153, 153);
            RecordPointerTextBox.MaxLength = MaxDisplaySize;
            RecordPointerTextBox.ReadOnly = true;
            RecordPointerTextBox.Wrap = false;
            RecordPointerTextBox.Font.Size = FontUnit.Small;
            RecordPointerTextBox.BorderWidth = Unit.Pixel(2);
            DivRecordPointerTextBox = CreateDiv("DivRecordPointerTextBox", "position: absolute; left: 122px; top: 7px; width: 126px; height: 20", RecordPointerTextBox);

            FastReverseButton = CreateNavButton("FastReverseButton", "FastReverse button reverses the current index to the number of records stored in RecordSkipOffset.", "~/App_Themes/FastReverse Up.bmp", 50, 30, false, "ChangeImage('FastReverseButton')");
            FastReverseButton.Click += FastReverseButton_Click;
            DivFastReverseButton = CreateDiv("DivFastReverseButton", "position: absolute; left: 254px; top: 2px; width: 50px; height: 30px", FastReverseButton);

            PreviousRecordButton = CreateNavButton("PreviousRecordButton", "Previous record button.", "~/App_Themes/Previous Up.bmp", 30, 30, false, "ChangeImage('PreviousRecordButton')");
            PreviousRecordButton.Click += PreviousRecordButton_Click;
            DivPreviousRecordButton = CreateDiv("DivPreviousRecordButton", "position: absolute; left: 307px; top: 2px; width: 30px; height: 30px", PreviousRecordButton);

            LastRecordButton = CreateNavButton("LastRecordButton", "Last record button.", "~/App_Themes/Last Up.bmp", 30, 30, false, "ChangeImage('LastRecordButton')");
            LastRecordButton.Click += LastRecordButton_Click;
            DivLastRecordButton = CreateDiv("DivLastRecordButton", "position: absolute; left: 340px; top: 2px; width: 30px; height: 30px", LastRecordButton);

            NavControlPanel = new Panel();
            NavControlPanel.ID = "NavControlPanel";
            NavControlPanel.ToolTip = "Button control for navigating between records. Buttons from left to right : First, Next, FastForward, FastReverse, Previous, Last.";
            NavControlPanel.Attributes["style"] = "position: absolute; width: 373px; height: 34px";
            NavControlPanel.BackColor = Color.Blue;
            NavControlPanel.Direction = ContentDirection.LeftToRight;
            NavControlPanel.BorderStyle = BorderStyle.Solid;
            NavControlPanel.BorderWidth = Unit.Pixel(1);
            NavControlPanel.BorderColor = Color.FromArgb(102, 102, 102);
            NavControlPanel.Controls.Add(DivFirstRecordButton);
            NavControlPanel.Controls.Add(DivNextRecordButton);
            NavControlPanel.Controls.Add(DivFastForwardButton);
            NavControlPanel.Controls.Add(DivRecordPointerTextBox);
            NavControlPanel.Controls.Add(DivFastReverseButton);
            NavControlPanel.Controls.Add(DivPreviousRecordButton);
            NavControlPanel.Controls.Add(DivLastRecordButton);
            NavControlPanel.Load += Page_Load;

            DivNavControlPanel = CreateDiv("DivNavControlPanel", "position: absolute; left: 0px; top: 0px; width: 373px", NavControlPanel);

            UpdatePanelX = new UpdatePanel();
            UpdatePanelX.ID = "UpdatePanelX";
            UpdatePanelX.UpdateMode = UpdatePanelUpdateMode.Conditional;
            UpdatePanelX.ContentTemplateContainer.Controls.Add(DivNavControlPanel);
            UpdatePanelX.Triggers.Add(CreateTrigger(pageScriptManager == null ? "ScriptManagerX" : pageScriptManager.UniqueID, "PreRender"));
            UpdatePanelX.Triggers.Add(CreateTrigger("FirstRecordButton", "Click"));
            UpdatePanelX.Triggers.Add(CreateTrigger("NextRecordButton", "Click"));
            UpdatePanelX.Triggers.Add(CreateTrigger("FastForwardButton", "Click"));
            UpdatePanelX.Triggers.Add(CreateTrigger("FastReverseButton", "Click"));
            UpdatePanelX.Triggers.Add(CreateTrigger("PreviousRecordButton", "Click"));
            UpdatePanelX.Triggers.Add(CreateTrigger("LastRecordButton", "Click"));

            if (pageScriptManager == null) { Controls.Add(ScriptManagerX); } else { ScriptManagerX = pageScriptManager; }
            Controls.Add(UpdatePanelX);
        }

        private static ImageButton CreateNavButton(string id, string toolTip, string imageUrl, int width, int height, bool enableTheming, string onMouseDown)
        {
            ImageButton button = new ImageButton();
            button.ID = id;
            button.ToolTip = toolTip;
            button.ImageUrl = imageUrl;
            button.Width = Unit.Pixel(width);
            button.Height = Unit.Pixel(height);
            button.EnableTheming = enableTheming;
            button.Attributes["OnMouseDown"] = onMouseDown;
            return button;
        }

        private static HtmlGenericControl CreateDiv(string id, string style, Control child)
        {
            HtmlGenericControl div = new HtmlGenericControl("div");
            div.ID = id;
            div.Attributes["style"] = style;
            div.Controls.Add(child);
            return div;
        }

        private static AsyncPostBackTrigger CreateTrigger(string controlId, string eventName)
        {
            AsyncPostBackTrigger trigger = new AsyncPostBackTrigger();
            trigger.ControlID = controlId;
            trigger.EventName = eventName;
            return trigger;
        }
    }
}
