<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="forgot-password.aspx.cs" Inherits="SchoolApp.forgot_password" %>
<!DOCTYPE html>
<html>
<head><title>Forgot password</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Forgot password</h1>
        <p>Username or email: <asp:TextBox ID="txtUsernameOrEmail" runat="server" /></p>
        <p><asp:Button ID="btnRequestReset" runat="server" Text="Reset password" OnClick="RequestReset_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
        <p><a href="login.aspx">Back to log in</a></p>
    </form>
</body>
</html>
