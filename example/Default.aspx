<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="System.Data" %>
<%@ Register TagPrefix="nav" TagName="WebNavControlX" Src="~/WebNavControlX.ascx" %>
<script runat="server">
    // Example host page: binds a small DataTable to the navigator and shows its current row.
    DataTable Records;

    protected void Page_Load(object sender, EventArgs e)
    {
        Records = new DataTable();
        Records.Columns.Add("Name");
        foreach (string name in new string[] { "Ada", "Grace", "Linus", "Ken", "Dennis", "Barbara", "Edsger" })
        {
            Records.Rows.Add(name);
        }
        NavX.CurrentRecordChange += ShowRecord;
        // The control keeps its position in the Cache; binding again would put it back to the first record.
        if (IsPostBack == false)
        {
            NavX.AssignNavX(Records, 2, 3);
        }
    }

    void ShowRecord()
    {
        RecordLabel.Text = "Record: " + Records.Rows[(int)NavX.CurrentIndex]["Name"];
    }
</script>
<html>
<head><title>WebNavControlX example</title></head>
<body>
    <form id="MainForm" runat="server">
        <nav:WebNavControlX ID="NavX" runat="server" />
        <div style="position: absolute; top: 70px;">
            <asp:UpdatePanel ID="RecordPanel" runat="server">
                <ContentTemplate><asp:Label ID="RecordLabel" runat="server" /></ContentTemplate>
            </asp:UpdatePanel>
        </div>
    </form>
</body>
</html>
