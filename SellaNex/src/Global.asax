<%@ Application Inherits="be.evtevik.SellaNex.Global" Language="C#" %>
