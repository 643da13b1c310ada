<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage.aspx.cs" Inherits="SchoolApp.system.manage" %>
<!DOCTYPE html>
<html>
<head><title>Manage</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
