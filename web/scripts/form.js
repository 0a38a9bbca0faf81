// Client functions called by the form HTML that DynamicDisplayI / PageCommonFunctions generate
// (DynamicScreen.aspx) and by the lookup window (Lookup.aspx).

var formPrefix = 'ctl00_ContentPlaceHolder3_';

function formElement(id) {
    return document.getElementById(id) || document.getElementById(formPrefix + id);
}

// Lookup icon of a bound text box: opens the lookup window over the bind's values.
function openlookupwindow(hfId, tbId, bindId, pk, pgs) {
    window.open('Lookup.aspx?bind=' + encodeURIComponent(bindId) + '&hf=' + encodeURIComponent(hfId) +
        '&tb=' + encodeURIComponent(tbId) + '&PK=' + encodeURIComponent(pk) + '&pgs_id=' + encodeURIComponent(pgs),
        'lookup', 'width=600,height=450,scrollbars=yes,resizable=yes');
}

// Lookup icon of a master/detail key field: lists the master table's display field.
function openlookupwindowForMasterDetail(hfId, tbId, bindId, pk, pgs, fld, table) {
    window.open('Lookup.aspx?hf=' + encodeURIComponent(hfId) + '&tb=' + encodeURIComponent(tbId) +
        '&fld=' + encodeURIComponent(fld) + '&table=' + encodeURIComponent(table) + '&pgs_id=' + encodeURIComponent(pgs),
        'lookup', 'width=600,height=450,scrollbars=yes,resizable=yes');
}

// Called by the lookup window with the chosen value; a DDE drop-down gets the value as a new item.
function lookupSelected(hfId, tbId, val, text) {
    var ddl = formElement(hfId);
    if (ddl && ddl.tagName == 'SELECT') {
        ddlSelect(ddl, val, text);
        return;
    }
    if (ddl) ddl.value = val;
    var tb = formElement(tbId);
    if (tb) tb.value = text;
}

function ddlSelect(ddl, val, text) {
    for (var i = 0; i < ddl.options.length; i++) {
        if (ddl.options[i].value == val) {
            ddl.selectedIndex = i;
            return;
        }
    }
    ddl.options.add(new Option(text, val), 0);
    ddl.selectedIndex = 0;
    var dv = formElement('hf_DDE_DV_' + ddl.id.replace(formPrefix, ''));
    if (dv) dv.value = text;
}

// A row of the lookup DIV (scripts/lookup.txt) picks the drop-down item at the same position.
function handleDropDownLookup(prefix, ctlId, includeEmpty, index, divId) {
    var ddl = document.getElementById(prefix + ctlId);
    ddl.selectedIndex = parseInt(index, 10) + (includeEmpty ? 1 : 0);
    document.getElementById(divId).style.display = 'none';
}

// Extended drop-down: the --Add--, --Search--, --Type-- items and the edit icon.
function ExtendedDropDownAction(ddlId, bindId, mode, p1, p2) {
    var ddl = formElement(ddlId);
    var id = ddl.id.replace(formPrefix, '');
    if (mode == '') mode = ddl.value;
    var page = (formElement('hf_DDE_' + id).value || '').split('|');
    if (mode == 'ADD') {
        window.open(page[0] + '?pgs_id=' + encodeURIComponent(page[1]) + '&mn=' + encodeURIComponent(page[2]), 'ddeadd');
    } else if (mode == 'EDT') {
        if (ddl.value != '' && ddl.value != 'ADD' && ddl.value != 'SRH' && ddl.value != 'TYP')
            window.open(page[0] + '?pgs_id=' + encodeURIComponent(page[1]) + '&mn=' + encodeURIComponent(page[2]) + '&PK=' + encodeURIComponent(ddl.value), 'ddeedit');
    } else if (mode == 'SRH') {
        ddl.selectedIndex = 0;
        openlookupwindow(id, '', bindId, '', '');
    } else if (mode == 'TYP') {
        var text = prompt('Type a value', '');
        ddl.selectedIndex = 0;
        if (text) ddlSelect(ddl, text, text);
    }
}

// E-mail icon: a mail to the address in the field.
function handleEmail(clientId) {
    var tb = document.getElementById(clientId);
    if (tb && tb.value != '') window.location.href = 'mailto:' + tb.value;
}

function handleEmailField(clientId, useCompose, url) {
    var tb = document.getElementById(clientId);
    if (!tb || tb.value == '') return;
    if (useCompose) window.open(url, 'compose');
    else handleEmail(clientId);
}

// Section header row: shows or hides the rows of the section.
function ExpandandCollapseSection(img, id) {
    var rows = document.getElementsByTagName('tr');
    var show = img.title != 'Collapse';
    for (var i = 0; i < rows.length; i++) {
        if (rows[i].id.indexOf(id + '__Child') > -1) rows[i].style.display = show ? '' : 'none';
    }
    img.title = show ? 'Collapse' : 'Expand';
}

// Page header icon: the page description (scripts/pagetooltipcontent.txt).
function showHideTooltipDIV() {
    var div = document.getElementById('page_tooltip_div');
    div.style.display = div.style.display == 'none' ? '' : 'none';
}

var clickStatus = '';
function updateclickstatus(status) {
    clickStatus = status;
}

// Multi-record pages: Add asks for one line more (the page draws as many lines as the posted
// line count), Remove names the line that RemovePageRow takes out on the post back.
function AddRow(pageId) {
    var count = document.getElementsByName('ctl00$_sys' + pageId + '_RowCount')[0];
    count.value = parseInt(count.value, 10) + 1;
    return true;
}

function RemoveRow(pageId, row) {
    formElement('hih_DelPageId').value = pageId;
    formElement('hih_DelRowId').value = row;
    return true;
}
