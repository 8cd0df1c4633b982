<%@ Application Inherits="be.evtevik.aanwezigheden.web.Global" Language="C#" %>
