<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.profile" %>
<html><body><h1>个人资料</h1></body></html>
