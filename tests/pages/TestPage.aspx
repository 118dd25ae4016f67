<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Collections" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Drawing" %>
<%@ Register TagPrefix="nav" TagName="WebNavControlX" Src="~/WebNavControlX.ascx" %>
<script runat="server">
    // Test host: binds the object the query string names on the first load, applies the settings it
    // names after the postback events, and writes the control's state into the State label.
    class Names : DictionaryBase { }
    class Items : CollectionBase { public void Add(object item) { List.Add(item); } }

    int Changes;

    string Query(string key) { return Request.QueryString[key]; }

    object Data(string kind, int count)
    {
        DataTable table = new DataTable();
        switch (kind)
        {
            case "dataset":
                DataSet set = new DataSet();
                for (int i = 0; i < count; i++) { set.Tables.Add(); }
                return set;
            case "datatable":
                table.Columns.Add("A");
                for (int i = 0; i < count; i++) { table.Rows.Add(i); }
                return table;
            case "datarow":
                for (int i = 0; i < count; i++) { table.Columns.Add(); }
                return table.NewRow();
            case "strings": return new string[count];
            case "ints": return new int[count];
            case "list": return new List<string>(new string[count]);
            case "dictionary":
                Names names = new Names();
                for (int i = 0; i < count; i++) { ((IDictionary)names).Add(i, i); }
                return names;
            case "collection":
                Items items = new Items();
                for (int i = 0; i < count; i++) { items.Add(i); }
                return items;
            case "unsupported": return new Hashtable();
            default: return null;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        NavX.CurrentRecordChange += delegate { Changes++; };
        if (IsPostBack == false)
        {
            NavX.AssignNavX(Data(Query("obj") ?? "strings", int.Parse(Query("n") ?? "10")), byte.Parse(Query("size") ?? "2"), byte.Parse(Query("offset") ?? "15"), Query("onebased") == null);
        }
        LoadComplete += ApplySettings;
    }

    void ApplySettings(object sender, EventArgs e)
    {
        if (Query("total") != null) { NavX.TotalRecords = int.Parse(Query("total")); }
        if (Query("current") != null) { NavX.CurrentIndex = int.Parse(Query("current")); }
        if (Query("resize") != null) { NavX.ControlSize = byte.Parse(Query("resize")); }
        if (Query("panel") != null) { NavX.ControlBackgroundColor = ColorTranslator.FromHtml(Query("panel")); }
        if (Query("text") != null) { NavX.DisplayTextColor = ColorTranslator.FromHtml(Query("text")); }
        if (Query("display") != null) { NavX.DisplayBackgroundColor = ColorTranslator.FromHtml(Query("display")); }
        if (Query("reset") != null) { NavX.ResetDefaultColors(); }
        if (Query("delay") != null) { NavX.ScrollDelay = short.Parse(Query("delay")); }
        if (Query("speed") != null) { NavX.ScrollSpeed = byte.Parse(Query("speed")); }
        if (Query("primary") != null) { NavX.PrimaryDelay = bool.Parse(Query("primary")); }
        if (Query("secondary") != null) { NavX.SecondaryDelay = bool.Parse(Query("secondary")); }
    }

    string Read(Func<object> get)
    {
        try { return Convert.ToString(get()); }
        catch (Exception) { return "unset"; }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        State.Text = "CurrentIndex=" + Read(() => NavX.CurrentIndex) + ";PreviousIndex=" + Read(() => NavX.PreviousIndex)
            + ";FirstIndex=" + Read(() => NavX.FirstIndex) + ";LastIndex=" + Read(() => NavX.LastIndex)
            + ";TotalRecords=" + Read(() => NavX.TotalRecords) + ";ObjectName=" + Read(() => NavX.ObjectName)
            + ";RecordSkipOffset=" + Read(() => NavX.RecordSkipOffset) + ";ControlSize=" + Read(() => NavX.ControlSize)
            + ";ScrollDelay=" + Read(() => NavX.ScrollDelay) + ";ScrollSpeed=" + Read(() => NavX.ScrollSpeed)
            + ";PrimaryDelay=" + Read(() => NavX.PrimaryDelay) + ";SecondaryDelay=" + Read(() => NavX.SecondaryDelay)
            + ";Changes=" + Changes + ";";
    }
</script>
<html>
<body>
    <form id="TestForm" runat="server">
        <nav:WebNavControlX ID="NavX" runat="server" />
        <asp:UpdatePanel ID="StatePanel" runat="server">
            <ContentTemplate><asp:Label ID="State" runat="server" /></ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
