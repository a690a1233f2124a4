<%@ Application Inherits="PolClient.Global" %>
