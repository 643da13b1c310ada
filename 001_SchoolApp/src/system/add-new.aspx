<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="add-new.aspx.cs" Inherits="SchoolApp.system.add_new" %>
<!DOCTYPE html>
<html>
<head><title>Add</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
