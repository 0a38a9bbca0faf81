// Client functions called by the HTML that the classes in src/ generate.

// Quick links (security.loadQuickLinks): shows or hides the child links of a parent link.
function ShowHideChild(id) {
    var tbl = document.getElementById(id);
    var img = document.getElementById('img_' + id);
    var show = tbl.style.display == 'none';
    tbl.style.display = show ? 'block' : 'none';
    if (img) {
        img.alt = show ? 'Click to collapse' : 'Click to expand';
    }
}
