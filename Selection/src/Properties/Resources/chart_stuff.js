// Legend click: hides or shows the clicked series.
function chart_disableLegend(e, legendItem) {
    var meta = this.chart.getDatasetMeta(legendItem.datasetIndex);
    meta.hidden = meta.hidden === null ? !this.chart.data.datasets[legendItem.datasetIndex].hidden : null;
    this.chart.update();
}

// The unit of an axis title "Name [unit]" as " unit", or an empty string.
function extractMeasureLabel(labelString) {
    var match = /\[([^\]]*)\]/.exec(labelString || '');
    return match ? ' ' + match[1] : '';
}

// Cursor lines that follow the mouse, as the chart's options.cursors ask.
function cursorsUpdate(chart, evt) {
    return function () {
        var c = chart.options.cursors;
        if (!c || (!c.showHorizontal && !c.showVertical)) return;
        c.mouseX = evt.type === 'mouseout' ? 0 : evt.x;
        c.mouseY = evt.type === 'mouseout' ? 0 : evt.y;
        if (c.onDataPointsOnly && c.mouseX) {
            var items = chart.getElementsAtXAxis(evt);
            if (items.length) c.mouseX = items[0]._model.x;
        }
        chart.draw();
    };
}

function cursorsDraw(chart) {
    return function () {
        var c = chart.options.cursors, a = chart.chartArea, ctx = chart.ctx;
        if (!c || !c.mouseX || c.mouseX < a.left || c.mouseX > a.right || c.mouseY < a.top || c.mouseY > a.bottom) return;
        ctx.save();
        ctx.strokeStyle = 'rgba(0, 0, 0, 0.4)';
        ctx.lineWidth = 1;
        ctx.beginPath();
        if (c.showVertical) { ctx.moveTo(c.mouseX, a.top); ctx.lineTo(c.mouseX, a.bottom); }
        if (c.showHorizontal) { ctx.moveTo(a.left, c.mouseY); ctx.lineTo(a.right, c.mouseY); }
        ctx.stroke();
        ctx.restore();
    };
}
