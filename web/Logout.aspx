<%@ Page Language="C#" Inherits="Logout" %>
