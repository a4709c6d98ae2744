<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.product" %>
<html><body><h1>产品</h1></body></html>
