<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="add-school.aspx.cs" Inherits="SchoolApp.system.add_school" %>
<!DOCTYPE html>
<html>
<head><title>Add a school</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
