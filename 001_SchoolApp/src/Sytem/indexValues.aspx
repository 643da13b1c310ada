<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="indexValues.aspx.cs" Inherits="SchoolApp.Sytem.index" %>
<form id="form1" runat="server"></form>
