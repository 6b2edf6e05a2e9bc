// Tiler: repeats the active layer columnCount x rowCount times, columnMargin and rowMargin
// pixels apart, growing the canvas to hold the tiles.
methods.Tiler = function (doc, p) {
    var width = doc.width.as("px"), height = doc.height.as("px");
    var layer = doc.activeLayer;
    doc.resizeCanvas(px(width * p.columnCount + p.columnMargin * (p.columnCount - 1)),
                     px(height * p.rowCount + p.rowMargin * (p.rowCount - 1)), AnchorPosition.TOPLEFT);
    for (var row = 0; row < p.rowCount; row++) {
        for (var column = 0; column < p.columnCount; column++) {
            if (row == 0 && column == 0) continue;
            layer.duplicate().translate(px(column * (width + p.columnMargin)), px(row * (height + p.rowMargin)));
        }
    }
};
