<%@ Page language="c#" AutoEventWireup="false" Inherits="Telnera.Promotion.Web.UpdateProduct" %>
