// Client functions called by the tree and category views that TreeViewI and CategoryView generate
// (DisplayGrid.aspx); they use gridElement and gridValue of grid.js.

// A value of the page's query string, or null.
function viewQuery(name) {
    var m = new RegExp('[?&]' + name + '=([^&]*)').exec(location.search);
    return m ? decodeURIComponent(m[1].replace(/\+/g, ' ')) : null;
}

function viewEncode(text) {
    return (text == null ? '' : String(text)).replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;')
        .replace(/"/g, '&quot;').replace(/'/g, '&#39;');
}

// Delete icons of the tree and the category view: the page posts back with the key in DPK (and
// the page set in DeletePageset), as the list's delete buttons do.
function viewDelete(text, pk, pgs) {
    if (!confirm("Are you sure you want to delete '" + text + "' ?")) {
        return false;
    }
    gridValue('DPK', pk);
    gridValue('DeletePageset', pgs);
    document.forms[0].submit();
    return true;
}

// url: the list page with pgs_id, DPK (the node's key), mn and cp.
function DeleteTreeNode(el, url, text) {
    var key = /[?&]DPK=([^&]*)/.exec(url);
    var pgs = /[?&]pgs_id=([^&]*)/.exec(url);
    if (key && viewDelete(text, decodeURIComponent(key[1]), pgs ? decodeURIComponent(pgs[1]) : '')) {
        el.src = 'images/load.gif';
    }
}

function DeleteCategoryRow(el, text, pk, pgs, imgId) {
    if (viewDelete(text, pk, pgs)) {
        var img = document.getElementById(imgId);
        if (img) img.src = 'images/load.gif';
    }
}

// "More..." of the category view: CVH asks CategoryData.aspx for the next categories, CVI for the
// next items of the category value whose elements have ids starting with prefix. paging is
// "end|rows left|rows a page|page" as CategoryView writes it ("" = first page of the category).
// The link then asks for the following page, and goes when no rows are left.
function DemandMoreRecord(el, view, prefix, value, paging, more) {
    var url = 'CategoryData.aspx' + (location.search || '?') + '&view=' + view +
        '&paging=' + encodeURIComponent(paging) +
        '&field=' + encodeURIComponent(gridElement('hdngroupingField').value) +
        '&value=' + encodeURIComponent(value);
    var req = new XMLHttpRequest();
    req.open('GET', url, true);
    req.onreadystatechange = function () {
        if (req.readyState != 4) return;
        var data = req.status == 200 && req.responseText ? JSON.parse(req.responseText) : {};
        var next = data.PAGEINFO ? data.PAGEINFO[0].PAGEDETAILS : '';
        if (view == 'CVH') {
            addCategories(data.DATA || []);
        } else {
            addCategoryItems(prefix, data);
        }
        var parts = next.split('|');
        if (next == '' || Number(parts[1]) <= Number(parts[2])) {
            el.parentNode.style.display = 'none';
        } else {
            el.onclick = function () { DemandMoreRecord(el, view, prefix, value, next, more); return false; };
        }
    };
    req.send(null);
}

// New categories: caption, empty item table and More link each (as CategoryView draws them), then
// the first items of each.
function addCategories(rows) {
    var field = gridElement('hdngroupingField').value;
    var container = gridElement('CATEGORY_CONTAINER');
    for (var i = 0; i < rows.length; i++) {
        var value = rows[i][field + 'Bind_Storage_Value'] != null ? rows[i][field + 'Bind_Storage_Value'] : rows[i][field];
        value = value == null ? '' : String(value);
        var id = 'ctl00_ContentPlaceHolder3_CATEGORY' + (value.trim() == '' ? 'NULL' : value) + '_';
        var div = document.createElement('div');
        div.style.margin = '0px 0px 10px 0px';
        div.innerHTML = '<div class="Dynamic_PageSectionHeaderRow" id="' + viewEncode(id) + 'CAPTION"><b>' +
            (value.trim() == '' ? '[--No Category--]' : viewEncode(rows[i][field])) + '</b></div>' +
            '<table id="' + viewEncode(id) + 'TABLE" width="100%" border="0" cellpadding="0" cellspacing="0"></table>' +
            '<div class="CategoryMoreDiv" id="' + viewEncode(id) + 'MORE"><a href="javascript:;"><font color="blue">More...</font></a></div>';
        container.appendChild(div);
        var link = div.getElementsByTagName('a')[0];
        DemandMoreRecord(link, 'CVI', 'CATEGORY' + (value.trim() == '' ? 'NULL' : value) + '_', value, '', true);
    }
}

// Item rows as CategoryView.CategoryRow draws them: the actions the rights allow (edit, copy, delete,
// row action), the first column as a link to the record in view mode, the second column.
function addCategoryItems(prefix, data) {
    var table = gridElement(prefix + 'TABLE');
    if (!table || !data.DATA || !data.SCHEMA) return;
    var rights = gridElement('hdnPagePermission').value.split('|');
    var editPage = gridElement('hdnCategoryEditPage').value;
    var pgs = gridElement('hdnCategoryPageSetId').value;
    var query = '&mn=' + encodeURIComponent(viewQuery('mn') || '') +
        (viewQuery('PK') != null ? '&MK=' + encodeURIComponent(viewQuery('PK')) : '');
    var cols = data.SCHEMA;
    for (var i = 0; i < data.DATA.length; i++) {
        var row = data.DATA[i];
        var pk = String(row.keys);
        var text = row[cols[1].CNAME];
        var url = editPage + '?pgs_id=' + encodeURIComponent(pgs) + '&PK=' + encodeURIComponent(pk);
        var actions = '';
        if (rights[1] == 'True' || rights[2] == 'True') {
            actions += '<td width="25px"><a href="' + viewEncode(url + query) + '"><img src="images/edit.gif" border="0" title="Edit" alt="Edit"></a></td>';
        }
        if (rights[1] == 'True') {
            actions += '<td width="25px"><a href="' + viewEncode(url + query + '&CPY=0') + '"><img src="images/copy.gif" border="0" title="Copy" alt="Copy"></a></td>';
        }
        if (rights[3] == 'True') {
            actions += '<td width="25px"><a href="javascript:;" onclick="' + viewEncode('DeleteCategoryRow(this,' + JSON.stringify(String(text)) + ',' +
                JSON.stringify(pk) + ',' + JSON.stringify(pgs) + ',' + JSON.stringify('Img_' + pk + '_Id') + ');') +
                '"><img border="0" style="cursor:pointer" id="' + viewEncode('Img_' + pk + '_Id') + '" title="Delete" src="images/Delete.gif"></a></td>';
        }
        if (data.ACTION) {
            var target = data.ACTION[0].url;
            actions += '<td width="25px"><a href="' + viewEncode(target + (target.indexOf('?') < 0 ? '?' : '&') + 'ID=' + encodeURIComponent(pk) + '&action=1') +
                '" title="' + viewEncode(data.ACTION[0].dsc) + '"><img src="images/action_16.gif" border="0" alt="' + viewEncode(data.ACTION[0].name) + '"></a></td>';
        }
        var tr = table.insertRow(-1);
        var css = 'Grid_Row' + (table.rows.length % 2);
        tr.className = css;
        tr.onmouseover = function () { this.className = 'Grid_Scroll_BG'; };
        tr.onmouseout = (function (c) { return function () { this.className = c; }; })(css);
        tr.style.height = '25px';
        if (actions != '') {
            tr.insertCell(-1).innerHTML = '<table border="0" cellspacing="0" cellpadding="0"><tr>' + actions + '</tr></table>';
        }
        tr.insertCell(-1).innerHTML = '<a href="' + viewEncode(url + '&MK=' + encodeURIComponent(viewQuery('PK') || '') + '&mn=' +
            encodeURIComponent(viewQuery('mn') || '') + '&VMODE=1') + '"><font color="blue">' + viewValue(text, cols[1].DTYPE) + '</font></a>';
        if (cols.length > 2) {
            var cell = tr.insertCell(-1);
            cell.width = '30%';
            cell.innerHTML = viewValue(row[cols[2].CNAME], cols[2].DTYPE);
        }
    }
}

// A JSON value as cell text: dates ("\/Date(ms)\/") in local time, the rest HTML-encoded.
function viewValue(value, type) {
    var date = /^\/Date\((-?\d+)\)\/$/.exec(value == null ? '' : String(value));
    if (date) {
        var d = new Date(Number(date[1]));
        return viewEncode(String(type).toUpperCase() == 'DA' ? d.toLocaleDateString() : d.toLocaleString());
    }
    return value == null || value === '' ? '&nbsp;' : viewEncode(value);
}
