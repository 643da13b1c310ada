<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manage-schools.aspx.cs" Inherits="SchoolApp.system.manage_schools" %>
<!DOCTYPE html>
<html>
<head><title>Manage schools</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
