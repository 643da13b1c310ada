<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="logout.aspx.cs" Inherits="SchoolApp.Dashboard.logout" %>
<!DOCTYPE html>
<html>
<head><title>Log out</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
