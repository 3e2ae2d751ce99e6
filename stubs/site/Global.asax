<%@ Application Inherits="CmsStandIn.Global" %>
