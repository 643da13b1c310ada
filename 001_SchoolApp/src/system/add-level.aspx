<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="add-level.aspx.cs" Inherits="SchoolApp.system.add_level" %>
<!DOCTYPE html>
<html>
<head><title>Add a level</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Add a level</h1>
        <p>Level: <asp:TextBox ID="txtLevelName" runat="server" /></p>
        <p>Short name: <asp:TextBox ID="txtShortName" runat="server" /></p>
        <p><asp:Button ID="btnAddLevel" runat="server" Text="Add level" OnClick="btnAddLevel_Click" /></p>
    </form>
</body>
</html>
