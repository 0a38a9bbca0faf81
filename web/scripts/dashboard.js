// Client functions called by the widget HTML that Dashboards and BuildParameters generate
// (DashboardDesigner.aspx, WidgetsView.aspx, WidgetDesigner.aspx); the parameter pop-up's
// ShowDivForActions/HideDivForActions are those of grid.js.

// OK button of a widget's parameters: runs before the button posts back, while the widgets are
// queried again.
function UpdateEvent() {
    document.body.style.cursor = 'wait';
}
