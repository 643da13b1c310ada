<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="classes.aspx.cs" Inherits="SchoolApp.school.academics.classes" %>
<!DOCTYPE html>
<html>
<head><title>Classes</title></head>
<body>
    <table><asp:Literal ID="litRows" runat="server" /></table>
    <form id="form1" runat="server"></form>
</body>
</html>
