// Description: the JSON that Description.Parse reads, for the selected layers: their count and
// joint bounds in pixels, and the font and effects of the active layer.

// The ActionManager descriptors of the selected layers.
function selectedLayerDescriptors() {
    var ref = new ActionReference();
    ref.putEnumerated(charIDToTypeID("Dcmn"), charIDToTypeID("Ordn"), charIDToTypeID("Trgt"));
    var document = executeActionGet(ref);
    var key = stringIDToTypeID("targetLayers");
    var offset = 1;
    try { app.activeDocument.backgroundLayer; offset = 0; } catch (e) { }
    var result = [];
    if (!document.hasKey(key)) {
        var active = new ActionReference();
        active.putEnumerated(charIDToTypeID("Lyr "), charIDToTypeID("Ordn"), charIDToTypeID("Trgt"));
        return [executeActionGet(active)];
    }
    var list = document.getList(key);
    for (var i = 0; i < list.count; i++) {
        var layer = new ActionReference();
        layer.putIndex(charIDToTypeID("Lyr "), list.getReference(i).getIndex() + offset);
        result.push(executeActionGet(layer));
    }
    return result;
}

function describe(doc) {
    var layers = selectedLayerDescriptors();
    var left = Infinity, top = Infinity, right = -Infinity, bottom = -Infinity, effects = [];
    for (var i = 0; i < layers.length; i++) {
        var bounds = layers[i].getObjectValue(stringIDToTypeID("bounds"));
        left = Math.min(left, bounds.getUnitDoubleValue(stringIDToTypeID("left")));
        top = Math.min(top, bounds.getUnitDoubleValue(stringIDToTypeID("top")));
        right = Math.max(right, bounds.getUnitDoubleValue(stringIDToTypeID("right")));
        bottom = Math.max(bottom, bounds.getUnitDoubleValue(stringIDToTypeID("bottom")));
        if (layers[i].hasKey(stringIDToTypeID("layerEffects"))) {
            var fx = layers[i].getObjectValue(stringIDToTypeID("layerEffects"));
            for (var j = 0; j < fx.count; j++) {
                if (fx.getType(fx.getKey(j)) == DescValueType.OBJECTTYPE) effects.push(typeIDToStringID(fx.getKey(j)));
            }
        }
    }
    var result = { SelectedLayerCount: layers.length, X: left, Y: top, Width: right - left, Height: bottom - top,
                   FontName: "", FontSize: "", LineHeight: "", FontColor: "", Effect: effects.join(", ") };
    var layer = doc.activeLayer;
    if (layers.length == 1 && layer.kind == LayerKind.TEXT) {
        var text = layer.textItem;
        result.FontName = text.font;
        result.FontSize = String(text.size.as("px")) + "px";
        try { if (!text.useAutoLeading) result.LineHeight = String(text.leading.as("px")) + "px"; } catch (e) { }
        result.FontColor = "#" + text.color.rgb.hexValue;
    }
    return toJson(result);
}

methods.Description = function (doc) {
    return describe(doc);
};
