// Client functions called by the list HTML that GenerateGrid, GridPaging and Action generate
// (DisplayGrid.aspx).

function gridElement(id) {
    return document.getElementById(id) || document.getElementById('ctl00_ContentPlaceHolder3_' + id);
}

// Sets a posted form value by name, adding a hidden field when the page has none.
function gridValue(name, value) {
    var f = document.forms[0];
    var el = f.elements[name];
    if (!el) {
        el = document.createElement('input');
        el.type = 'hidden';
        el.name = name;
        f.appendChild(el);
    }
    el.value = value;
}

// Paging buttons: the button posts back with the page to show.
function moveGridPage(page) {
    gridElement('hihCurrentPageId').value = page;
    return true;
}

// Quick-search Go and the object search start again at page 1.
function SetFirstPage() {
    gridElement('hihCurrentPageId').value = '1';
    return true;
}

// Column header: the page turns the posted column into Session["datasort"].
function setSortData(table, col) {
    gridValue('hdnSortData', '[' + table + '].[' + col + ']');
}

// Row delete button: the key the page deletes on the post back (the posted current page
// already holds the page number).
function DeleteClick(pk, page) {
    gridValue('DPK', pk);
}

// Child grids: the master key and the page set of the deleted row.
function UpdateMK(pk) {
    gridValue('MK', pk);
}

function UpdateDeletePageset(pgs) {
    gridValue('DeletePageset', pgs);
}

// Row actions pop-up.
function ShowDivForActions(id) {
    gridElement(id).style.display = 'block';
}

function HideDivForActions(id) {
    gridElement(id).style.display = 'none';
}

// A quick-search value changed: Go applies it.
function mb_updateGoButton() {
    var go = gridElement('btngo');
    if (go) go.focus();
}

// Add New / View All buttons: shows the text and stops a second click.
function disableThisNoValidation(id, text) {
    var b = document.getElementById(id);
    if (b) {
        b.value = text;
        b.disabled = true;
    }
}

function disableThis(id, text) {
    if (typeof Page_ClientValidate == 'function' && !Page_ClientValidate()) return false;
    disableThisNoValidation(id, text);
    return true;
}
