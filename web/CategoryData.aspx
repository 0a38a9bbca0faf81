<%@ Page Language="C#" Inherits="CategoryData" EnableViewState="false" %>
