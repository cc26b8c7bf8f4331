<%@ Page Language="C#" Src="LineNotifyAuthorize.aspx.cs" Inherits="LineNotifyAuthorize" %>
<%@ Register Assembly="DevExpress.Web.ASPxEditors" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
</head>
<body>
    <form id="form1" runat="server">
        <dx:ASPxTextBox ID="ASPxTextBox1" runat="server" />
        <dx:ASPxTextBox ID="ASPxTextBox2" runat="server" />
    </form>
</body>
</html>
