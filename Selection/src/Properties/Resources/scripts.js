// Rows of tables with full row selection: a click selects the row and tells the host its index.
document.addEventListener('click', function (e) {
    var row = e.target;
    while (row && !(row.tagName === 'TR' && row.parentNode.tagName === 'TBODY')) row = row.parentNode;
    if (!row) return;
    var table = row.parentNode.parentNode;
    if (!/\bfull-row-selected\b/.test(table.className)) return;
    var rows = row.parentNode.rows;
    for (var i = 0; i < rows.length; i++) rows[i].className = rows[i].className.replace(/\s*\bselected\b/g, '');
    row.className += ' selected';
    try { window.external.tableRowIndexChanged(table.id, row.sectionRowIndex); } catch (ex) { }
});

// Hands a drawn chart's image to the host of the page that owns it.
function updateChartImage(owner, chartName, base64ImageData) {
    try { window.external.updateChartImage(chartName, base64ImageData); } catch (ex) { }
}
