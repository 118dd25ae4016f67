<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register TagPrefix="nav" TagName="WebNavControlX" Src="~/WebNavControlX.ascx" %>
<script runat="server">
    // Test host with two navigators on one page and no ScriptManager of its own.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack == false)
        {
            NavX.AssignNavX(new string[5], 2, 3);
            NavY.AssignNavX(new string[9], 2, 3);
        }
    }
</script>
<html>
<body>
    <form id="TwoForm" runat="server">
        <nav:WebNavControlX ID="NavX" runat="server" />
        <nav:WebNavControlX ID="NavY" runat="server" />
    </form>
</body>
</html>
