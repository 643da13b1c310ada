<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="SchoolApp.login" %>
<!DOCTYPE html>
<html>
<head><title>Log in</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Log in</h1>
        <p>Login code: <asp:TextBox ID="txtLoginCodeOrUsername" runat="server" /></p>
        <p>Password: <asp:TextBox ID="password_field" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="Log in" OnClick="Login_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
        <p><a href="forgot-password.aspx">Forgot password?</a></p>
    </form>
</body>
</html>
