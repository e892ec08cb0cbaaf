<%@ Application Inherits="WEBBL.Global" Language="C#" %>
