<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="addClass.aspx.cs" Inherits="SchoolApp.school.academics.addClass" %>
<!DOCTYPE html>
<html>
<head><title>Add a class</title></head>
<body>
    <form id="form1" runat="server">
        <h1>Add a class</h1>
        <p>Class: <input type="text" name="className" /></p>
        <p>Short name: <input type="text" name="classShortName" /></p>
        <p><input type="submit" value="Add class" /></p>
    </form>
</body>
</html>
