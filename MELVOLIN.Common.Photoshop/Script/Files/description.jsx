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

// The IDs of the selected layers.
function selectedLayerIds() {
    var layers = selectedLayerDescriptors(), ids = [];
    for (var i = 0; i < layers.length; i++) ids.push(layers[i].getInteger(stringIDToTypeID("layerID")));
    return ids;
}

// Selects the layers of the given IDs, and only them.
function selectLayers(ids) {
    for (var i = 0; i < ids.length; i++) {
        var ref = new ActionReference();
        ref.putIdentifier(charIDToTypeID("Lyr "), ids[i]);
        var desc = new ActionDescriptor();
        desc.putReference(charIDToTypeID("null"), ref);
        if (i > 0) desc.putEnumerated(stringIDToTypeID("selectionModifier"), stringIDToTypeID("selectionModifierType"), stringIDToTypeID("addToSelection"));
        executeAction(charIDToTypeID("slct"), desc, DialogModes.NO);
    }
}

// A text size in pixels and points at the document's resolution (px = pt * resolution / 72).
function textSize(doc, size) {
    var px = size.type == "pt" ? size.value * doc.resolution / 72 : size.as("px");
    return { px: px, pt: px * 72 / doc.resolution };
}

// The bounds in pixels of each selected layer.
function selectedBounds() {
    var layers = selectedLayerDescriptors(), result = [];
    for (var i = 0; i < layers.length; i++) {
        var bounds = layers[i].getObjectValue(stringIDToTypeID("bounds"));
        result.push({ left: bounds.getUnitDoubleValue(stringIDToTypeID("left")), top: bounds.getUnitDoubleValue(stringIDToTypeID("top")),
                      right: bounds.getUnitDoubleValue(stringIDToTypeID("right")), bottom: bounds.getUnitDoubleValue(stringIDToTypeID("bottom")) });
    }
    return result;
}

// The bounds that hold all the given bounds.
function unionBounds(list) {
    var result = { left: Infinity, top: Infinity, right: -Infinity, bottom: -Infinity };
    for (var i = 0; i < list.length; i++) {
        result.left = Math.min(result.left, list[i].left);
        result.top = Math.min(result.top, list[i].top);
        result.right = Math.max(result.right, list[i].right);
        result.bottom = Math.max(result.bottom, list[i].bottom);
    }
    return result;
}

function describe(doc) {
    var layers = selectedLayerDescriptors(), effects = [];
    var bounds = unionBounds(selectedBounds());
    for (var i = 0; i < layers.length; i++) {
        if (layers[i].hasKey(stringIDToTypeID("layerEffects"))) {
            var fx = layers[i].getObjectValue(stringIDToTypeID("layerEffects"));
            for (var j = 0; j < fx.count; j++) {
                if (fx.getType(fx.getKey(j)) == DescValueType.OBJECTTYPE) effects.push(typeIDToStringID(fx.getKey(j)));
            }
        }
    }
    var result = { SelectedLayerCount: layers.length, X: bounds.left, Y: bounds.top, Width: bounds.right - bounds.left, Height: bounds.bottom - bounds.top,
                   FontName: "", FontSize: "", LineHeight: "", FontColor: "", Effect: effects.join(", ") };
    var layer = doc.activeLayer;
    if (layers.length == 1 && layer.kind == LayerKind.TEXT) {
        var text = layer.textItem;
        result.FontName = text.font;
        result.FontSize = String(textSize(doc, text.size).px) + "px";
        try { if (!text.useAutoLeading) result.LineHeight = String(textSize(doc, text.leading).px) + "px"; } catch (e) { }
        result.FontColor = "#" + text.color.rgb.hexValue;
    }
    return toJson(result);
}

methods.Description = function (doc) {
    return describe(doc);
};
