<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Dashboard.aspx.cs" Inherits="SchoolApp.Sytem.Dashboard" %>
<!DOCTYPE html>
<html>
<head><title>Dashboard</title></head>
<body>
</body>
</html>
