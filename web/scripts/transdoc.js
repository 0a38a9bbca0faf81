// Client functions called by the transaction-document HTML that DynamicDisplayI generates
// (TransDoc.aspx); form.js has the form's others. transdoc_document (written by the page) names
// the header and line pages and holds the document's tax and grand-total definitions.

// Add: the page draws one line more when hfrowcount says "add".
function AddRow(pageId) {
    formElement('hfrowcount').value = 'add';
    return true;
}

// A total drop-down posts back (DynamicDisplayI.AssignTotalFieldEvents); the server recalculates.
var transdoc_eventsender = '';
function seteventsender(id) {
    transdoc_eventsender = id;
}

// Value of a field as a number (a check box: whether it is checked); null when there is none.
function transdoc_value(id) {
    var el = formElement(id);
    if (!el) return null;
    if (el.type == 'checkbox') return el.checked;
    var n = parseFloat(String(el.value).replace(/,/g, ''));
    return isNaN(n) ? 0 : n;
}

// Sum of a line field over the lines (those whose flag field is checked, when one is named).
function transdoc_sum(pageId, attrib, flagAttrib) {
    var total = 0;
    for (var row = 1; formElement(pageId + '_' + attrib + '_' + row); row++) {
        if (!flagAttrib || transdoc_value(pageId + '_' + flagAttrib + '_' + row)) {
            total += transdoc_value(pageId + '_' + attrib + '_' + row);
        }
    }
    return total;
}

function transdoc_round(n) {
    return (Math.round(n * 100) / 100).toFixed(2);
}

// A total field of a line changed: the column's total (shown as #,##0.00), then tax and grand total.
function transdoc_calculateTotal(pageId, attrib, unused, totalId) {
    var label = formElement(totalId);
    if (label) label.innerHTML = transdoc_round(transdoc_sum(pageId, attrib, '')).replace(/\B(?=(\d{3})+\.)/g, ',');
    transdoc_refreshTotalFields();
}

// Each tax is its percentage of the taxable lines' field; each grand total is the lines' field
// plus the taxes on it.
function transdoc_refreshTotalFields() {
    var doc = window.transdoc_document;
    if (!doc) return;
    var i, tax, taxField;
    for (i = 0; i < doc.taxes.length; i++) {
        tax = doc.taxes[i];
        taxField = formElement(doc.master + '_' + tax.master_field);
        if (tax.percentage_field && taxField) {
            taxField.value = transdoc_round(transdoc_sum(doc.lines, tax.child_field, tax.taxable_field) *
                transdoc_value(doc.master + '_' + tax.percentage_field) / 100);
        }
    }
    for (i = 0; i < doc.grandtotals.length; i++) {
        var grand = doc.grandtotals[i];
        var total = transdoc_sum(doc.lines, grand.associated_child_attrib_id, '');
        for (var j = 0; j < doc.taxes.length; j++) {
            if (doc.taxes[j].child_field == grand.associated_child_attrib_id) {
                total += transdoc_value(doc.master + '_' + doc.taxes[j].master_field) || 0;
            }
        }
        var grandField = formElement(doc.master + '_' + grand.grand_total_attrib_id);
        if (grandField) grandField.value = transdoc_round(total);
    }
}

// Control event of a line field (sy_pg_ctr_evnt): the target field of the same line takes the
// expression's value, each [field] in it read from that line; the target's change handler follows.
function contrlevnt_handleEvent(pageId, target, expression, eventType, row, source, triggers) {
    var suffix = row == '' ? '' : '_' + row;
    var script = expression.replace(/\[(\w+)\]/g, function (match, attrib) {
        return '(' + (transdoc_value(pageId + '_' + attrib + suffix) || 0) + ')';
    });
    var value = new Function('return ' + script)();
    var field = formElement(pageId + '_' + target + suffix);
    if (!field || isNaN(value)) return;
    field.value = transdoc_round(value);
    if (field.onchange) field.onchange();
}

// After a line is added or removed on the server the tax and grand total follow the lines drawn.
window.addEventListener('load', transdoc_refreshTotalFields);
