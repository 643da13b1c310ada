<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="indexValues.aspx.cs" Inherits="SchoolApp.Dashboard.index" %>
<form id="form1" runat="server"></form>
