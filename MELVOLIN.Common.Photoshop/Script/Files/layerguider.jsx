// The Layer Guider's methods: Position, Size, Distance, Text, GuideBox and Snips. Each reads the
// LayerGuiderOptions values by their property names (Color is an RGB colour, the others enum
// member names), marks the selected layers on the active document in new layers, and answers the
// description of the selection. Each selects again, at its end, the layers that were selected
// when it started, since the marks' new layers become the selected ones.

var densities = { LDPI: 0.75, MDPI: 1, TVDPI: 1.33, HDPI: 1.5, XHDPI: 2, XXHDPI: 3, XXXHDPI: 4 };
var antialiasing = { None: AntiAlias.NONE, Sharp: AntiAlias.SHARP, Crisp: AntiAlias.CRISP, Strong: AntiAlias.STRONG, Smooth: AntiAlias.SMOOTH };

// A length in the ruler unit: density units as dp, otherwise pixels.
function measure(value, p) {
    var density = densities[p.RulerUnit];
    return density ? Math.round(value / density * 10) / 10 + "dp" : Math.round(value) + "px";
}

function fillRect(doc, left, top, right, bottom, p) {
    doc.artLayers.add().name = "Guider mark";
    doc.selection.select([[left, top], [right, top], [right, bottom], [left, bottom]]);
    doc.selection.fill(p.Color);
    doc.selection.deselect();
}

// A line one pixel wide; Line and BoldLine styles draw it, Cutted adds end ticks.
function drawLine(doc, x1, y1, x2, y2, style, p) {
    var width = style == "BoldLine" ? 2 : 1;
    fillRect(doc, Math.min(x1, x2), Math.min(y1, y2), Math.max(x1, x2) + width, Math.max(y1, y2) + width, p);
    if (style != "Cutted") return;
    if (y1 == y2) {
        fillRect(doc, x1, y1 - 3, x1 + 1, y1 + 4, p);
        fillRect(doc, x2, y2 - 3, x2 + 1, y2 + 4, p);
    } else {
        fillRect(doc, x1 - 3, y1, x1 + 4, y1 + 1, p);
        fillRect(doc, x2 - 3, y2, x2 + 4, y2 + 1, p);
    }
}

function addLabel(doc, text, x, y, p) {
    var layer = doc.artLayers.add();
    layer.kind = LayerKind.TEXT;
    layer.name = "Guider " + text;
    var item = layer.textItem;
    item.contents = text;
    item.size = new UnitValue(12, "px");
    item.color = p.Color;
    item.antiAliasMethod = antialiasing[p.Antialiasing];
    item.position = [px(x), px(y)];
}

function colorText(hex, p) {
    var rgb = [parseInt(hex.substr(0, 2), 16), parseInt(hex.substr(2, 2), 16), parseInt(hex.substr(4, 2), 16)].join(", ");
    if (p.ColorType == "RGB") return rgb;
    if (p.ColorType == "HEX") return "#" + hex;
    return rgb + " / #" + hex;
}

function selection() {
    var bounds = selectedBounds();
    if (bounds.length == 0) throw new Error("Select a layer.");
    return unionBounds(bounds);
}

// The point of the bounds that Alignment names: Left/Center/Right, then Top/Middle/Bottom.
function alignedPoint(b, alignment) {
    var x = /^Center/.test(alignment) ? (b.left + b.right) / 2 : /^Right/.test(alignment) ? b.right : b.left;
    var y = /Middle$/.test(alignment) ? (b.top + b.bottom) / 2 : /Bottom$/.test(alignment) ? b.bottom : b.top;
    return { x: Math.round(x), y: Math.round(y) };
}

methods.Position = function (doc, p) {
    var result = describe(doc), c = alignedPoint(selection(), p.Alignment);
    if (p.PositionIndicator != "None") {
        drawLine(doc, c.x - 8, c.y, c.x + 8, c.y, "Line", p);
        drawLine(doc, c.x, c.y - 8, c.x, c.y + 8, "Line", p);
        if (p.PositionIndicator == "CrossWithEllipse") {
            doc.artLayers.add().name = "Guider mark";
            doc.selection.select([[c.x - 4, c.y - 4], [c.x + 4, c.y - 4], [c.x + 4, c.y + 4], [c.x - 4, c.y + 4]]);
            doc.selection.stroke(p.Color, 1);
            doc.selection.deselect();
        }
    }
    addLabel(doc, "X: " + measure(c.x, p) + ", Y: " + measure(c.y, p), c.x + 4, c.y - 4, p);
    return result;
};

methods.Size = function (doc, p) {
    var result = describe(doc), b = selection();
    var width = measure(b.right - b.left, p), height = measure(b.bottom - b.top, p);
    if (p.SizeDisplayFormat != "Height") {
        if (p.SizeIndicator != "None") drawLine(doc, b.left, b.top - 6, b.right - 1, b.top - 6, p.SizeIndicator, p);
        addLabel(doc, width, (b.left + b.right) / 2, b.top - 10, p);
    }
    if (p.SizeDisplayFormat != "Width") {
        if (p.SizeIndicator != "None") drawLine(doc, b.right + 6, b.top, b.right + 6, b.bottom - 1, p.SizeIndicator, p);
        addLabel(doc, height, b.right + 10, (b.top + b.bottom) / 2, p);
    }
    return result;
};

// The gaps between the first two selected layers, across and down.
methods.Distance = function (doc, p) {
    var result = describe(doc), list = selectedBounds();
    if (list.length < 2) throw new Error("Select two layers.");
    var a = list[0], b = list[1];
    if (a.left > b.left) { var t = a; a = b; b = t; }
    if (b.left > a.right) {
        var y = (Math.max(a.top, b.top) + Math.min(a.bottom, b.bottom)) / 2;
        drawLine(doc, a.right, y, b.left - 1, y, p.SpacingIndicator, p);
        addLabel(doc, measure(b.left - a.right, p), (a.right + b.left) / 2, y - 4, p);
    }
    if (a.top > b.top) { var s = a; a = b; b = s; }
    if (b.top > a.bottom) {
        var x = (Math.max(a.left, b.left) + Math.min(a.right, b.right)) / 2;
        drawLine(doc, x, a.bottom, x, b.top - 1, p.SpacingIndicator, p);
        addLabel(doc, measure(b.top - a.bottom, p), x + 4, (a.bottom + b.top) / 2, p);
    }
    return result;
};

methods.Text = function (doc, p) {
    var result = describe(doc), layer = doc.activeLayer, b = selection();
    if (layer.kind != LayerKind.TEXT) throw new Error("Select a text layer.");
    var item = layer.textItem;
    var sizes = textSize(doc, item.size);
    var size = p.TypeUnit == "PX" ? Math.round(sizes.px) + "px" : Math.round(p.TypeUnit == "PT" ? sizes.pt : sizes.px / (densities[p.RulerUnit] || 1)) + (p.TypeUnit == "PT" ? "pt" : "sp");
    addLabel(doc, item.font + " " + size + " " + colorText(item.color.rgb.hexValue, p), b.right + 8, b.top + 12, p);
    return result;
};

methods.GuideBox = function (doc, p) {
    var result = describe(doc), b = selection();
    doc.guides.add(Direction.VERTICAL, px(b.left));
    doc.guides.add(Direction.VERTICAL, px(b.right));
    doc.guides.add(Direction.HORIZONTAL, px(b.top));
    doc.guides.add(Direction.HORIZONTAL, px(b.bottom));
    return result;
};

// Saves the selection's area, scaled, beside the document (or on the desktop for a new one).
methods.Snips = function (doc, p) {
    var result = describe(doc), b = selection();
    var scales = { None: 1, Twice: 2, Half: 0.5 };
    var scale = scales[p.SnipsExportScale] || densities[p.SnipsExportScale] || 1;
    var folder;
    try { folder = doc.path; } catch (e) { folder = Folder.desktop; }
    var name = doc.activeLayer.name.replace(/[\\\/:*?"<>|]/g, "_");
    var copy = doc.duplicate();
    copy.crop([px(b.left), px(b.top), px(b.right), px(b.bottom)]);
    copy.resizeImage(px((b.right - b.left) * scale), px((b.bottom - b.top) * scale));
    var options = { PNG: new PNGSaveOptions(), JPG: new JPEGSaveOptions(), BMP: new BMPSaveOptions(), PSD: new PhotoshopSaveOptions() };
    if (p.SnipsFormat != "PSD") copy.flatten();
    copy.saveAs(new File(folder + "/" + name + "." + p.SnipsFormat.toLowerCase()), options[p.SnipsFormat], true, Extension.LOWERCASE);
    copy.close(SaveOptions.DONOTSAVECHANGES);
    return result;
};

(function () {
    var names = ["Position", "Size", "Distance", "Text", "GuideBox", "Snips"];
    for (var i = 0; i < names.length; i++) (function (name, method) {
        methods[name] = function (doc, p) {
            var ids = selectedLayerIds();
            try { return method(doc, p); } finally { selectLayers(ids); }
        };
    })(names[i], methods[names[i]]);
})();
