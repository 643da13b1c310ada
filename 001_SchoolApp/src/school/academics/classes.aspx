<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="classes.aspx.cs" Inherits="SchoolApp.school.academics.classes" %>
<form id="form1" runat="server"></form>
