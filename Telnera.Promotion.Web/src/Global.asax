<%@ Application Inherits="Telnera.Promotion.Web.Global" %>
