<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="EditUser.aspx.cs" Inherits="SchoolApp.system.EditUser" %>
<!DOCTYPE html>
<html>
<head><title>Edit a user</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Edit a user</h1>
        <p>Name: <asp:TextBox ID="txtName" runat="server" /></p>
        <p>Username: <asp:TextBox ID="txtUsername" runat="server" /></p>
        <p>Email: <asp:TextBox ID="txtEmail" runat="server" /></p>
        <p>Phone: <asp:TextBox ID="txtPhone" runat="server" /></p>
        <p><asp:Button ID="btnSaveUser" runat="server" Text="Save user" OnClick="btnSaveUser_Click" /></p>
    </form>
</body>
</html>
