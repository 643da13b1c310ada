<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="set-new.aspx.cs" Inherits="SchoolApp.set_new" %>
<!DOCTYPE html>
<html>
<head><title>Set a new password</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Set a new password</h1>
        <p>New password: <asp:TextBox ID="txtNewPassword" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="btnSetPassword" runat="server" Text="Set password" OnClick="SetPassword_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
        <p><a href="login.aspx">Back to log in</a></p>
    </form>
</body>
</html>
