<%@ Application Inherits="EJGrid.MvcApplication" Language="C#" %>
