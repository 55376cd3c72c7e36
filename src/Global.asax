<%@ Application Codebehind="Global.asax.cs" Inherits="AirMonit_SERVICE.WebApiApplication" Language="C#" %>
