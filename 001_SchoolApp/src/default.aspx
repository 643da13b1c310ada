<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="SchoolApp.Default" %>
<!DOCTYPE html>
<html>
<head><title>SchoolApp</title></head>
<body>
    <form id="form1" runat="server">
        <p><a href="login.aspx">Log in</a></p>
    </form>
</body>
</html>
