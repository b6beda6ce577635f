// Rows of tables with full row selection: a click selects the row and tells the host its index.
document.addEventListener('click', function (e) {
    var row = e.target.closest ? e.target.closest('table.full-row-selected tbody tr') : null;
    if (!row) return;
    var table = row.closest('table');
    Array.prototype.forEach.call(table.querySelectorAll('tbody tr.selected'), function (r) { r.classList.remove('selected'); });
    row.classList.add('selected');
    if (window.external && 'tableRowIndexChanged' in window.external)
        window.external.tableRowIndexChanged(table.id, row.sectionRowIndex);
});

// Hands a drawn chart's image to the host of the page that owns it.
function updateChartImage(owner, chartName, base64ImageData) {
    if (window.external && 'updateChartImage' in window.external)
        window.external.updateChartImage(chartName, base64ImageData);
}
