<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="new_class.aspx.cs" Inherits="SchoolApp.school.academics.new_class" %>
<!DOCTYPE html>
<html>
<head><title>Add a class</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Add a class</h1>
        <p>Class: <asp:TextBox ID="txtClassName" runat="server" /></p>
        <p>Short name: <asp:TextBox ID="txtShortName" runat="server" /></p>
        <p><asp:Button ID="btnAddClass" runat="server" Text="Add class" OnClick="btnAddClass_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
    </form>
</body>
</html>
