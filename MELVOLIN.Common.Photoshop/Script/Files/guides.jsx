// Guide Maker's methods: Guides (a grid from margins, counts, sizes and gutters, each may be
// null), GuidesHCenter, GuidesVCenter and GuidesClear.

// Adds the guides of count cells of size with gutter between start and end; a missing count
// follows from the size, a missing size from the count.
function addGridGuides(doc, direction, start, end, count, size, gutter) {
    gutter = gutter || 0;
    if (!count && size) count = Math.floor((end - start + gutter) / (size + gutter));
    if (!count) return;
    if (!size) size = (end - start - gutter * (count - 1)) / count;
    for (var i = 0; i < count; i++) {
        var from = start + i * (size + gutter);
        doc.guides.add(direction, px(from));
        doc.guides.add(direction, px(from + size));
    }
}

methods.Guides = function (doc, p) {
    var width = doc.width.as("px"), height = doc.height.as("px");
    var left = p.gridleft || 0, top = p.gridtop || 0;
    var right = width - (p.gridright || 0), bottom = height - (p.gridbottom || 0);
    if (right <= left || bottom <= top) throw new Error("The margins leave no room for a grid.");
    if (p.gridleft !== null) doc.guides.add(Direction.VERTICAL, px(left));
    if (p.gridright !== null) doc.guides.add(Direction.VERTICAL, px(right));
    if (p.gridtop !== null) doc.guides.add(Direction.HORIZONTAL, px(top));
    if (p.gridbottom !== null) doc.guides.add(Direction.HORIZONTAL, px(bottom));
    addGridGuides(doc, Direction.VERTICAL, left, right, p.columnCount, p.columnWidth, p.columnGutter);
    addGridGuides(doc, Direction.HORIZONTAL, top, bottom, p.rowCount, p.rowHeight, p.rowGutter);
};

methods.GuidesHCenter = function (doc) {
    doc.guides.add(Direction.HORIZONTAL, px(doc.height.as("px") / 2));
};

methods.GuidesVCenter = function (doc) {
    doc.guides.add(Direction.VERTICAL, px(doc.width.as("px") / 2));
};

methods.GuidesClear = function (doc) {
    while (doc.guides.length > 0) doc.guides[0].remove();
};
