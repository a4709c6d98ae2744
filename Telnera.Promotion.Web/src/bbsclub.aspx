<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.club" %>
<html><body><h1>论坛</h1></body></html>
