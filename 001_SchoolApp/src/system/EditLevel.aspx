<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EditLevel.aspx.cs" Inherits="SchoolApp.system.EditLevel" %>
<!DOCTYPE html>
<html>
<head><title>Edit a level</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Edit a level</h1>
        <p>Level: <asp:TextBox ID="txtLevelName" runat="server" /></p>
        <p>Short name: <asp:TextBox ID="txtShortName" runat="server" /></p>
        <p><asp:Button ID="btnSaveLevel" runat="server" Text="Save level" OnClick="btnSaveLevel_Click" /></p>
    </form>
</body>
</html>
