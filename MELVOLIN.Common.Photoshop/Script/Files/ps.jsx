// The dispatcher that ScriptProvider.Execute has Photoshop run. It reads the RootDir parameter
// file beside it (key=value lines, then the #include lines naming script.result and
// script.notify), loads the other .jsx files of this folder, runs methods[method] on the active
// document in pixels, whatever the user's rulers, writes script.result and only then deletes
// script.notify.
#target photoshop

var methods = {};

// Quotes a value as JSON: strings escaped, numbers and booleans as they are.
function toJson(value) {
    if (value === null || value === undefined) return "null";
    if (typeof value === "number" || typeof value === "boolean") return String(value);
    if (typeof value === "object") {
        var parts = [];
        for (var key in value) parts.push(toJson(key) + ":" + toJson(value[key]));
        return "{" + parts.join(",") + "}";
    }
    return "\"" + String(value).replace(/\\/g, "\\\\").replace(/"/g, "\\\"").replace(/\r/g, "\\r").replace(/\n/g, "\\n") + "\"";
}

function px(value) {
    return new UnitValue(value, "px");
}

(function () {
    // new RGBColor(r, g, b) in the parameter file becomes a Photoshop colour.
    function RGBColor(r, g, b) {
        var color = new SolidColor();
        color.rgb.red = r;
        color.rgb.green = g;
        color.rgb.blue = b;
        return color;
    }

    var root = File($.fileName).parent;
    var file = new File(root + "/RootDir");
    file.encoding = "UTF-8";
    file.open("r");
    var lines = file.read().split(/\r?\n/);
    file.close();

    var p = {}, paths = [];
    for (var i = 0; i < lines.length; i++) {
        var include = lines[i].match(/^#include "(.*)"$/);
        var split = lines[i].indexOf("=");
        if (include) paths.push(include[1]);
        else if (split > 0) p[lines[i].substring(0, split)] = eval("(" + lines[i].substring(split + 1) + ")");
    }

    var result = { Success: true, Exception: "", Result: "" };
    try {
        var scripts = root.getFiles("*.jsx");
        for (var j = 0; j < scripts.length; j++) {
            if (scripts[j].name != File($.fileName).name) $.evalFile(scripts[j]);
        }
        if (!methods[p.method]) throw new Error("Unknown method: " + p.method);
        if (app.documents.length == 0) throw new Error("No document is open.");
        var rulerUnits = app.preferences.rulerUnits, typeUnits = app.preferences.typeUnits;
        app.preferences.rulerUnits = Units.PIXELS;
        app.preferences.typeUnits = TypeUnits.PIXELS;
        try {
            var value = methods[p.method](app.activeDocument, p);
        } finally {
            app.preferences.rulerUnits = rulerUnits;
            app.preferences.typeUnits = typeUnits;
        }
        result.Result = value === undefined ? "" : String(value);
    } catch (e) {
        result.Success = false;
        result.Exception = String(e.message || e);
    }

    var output = new File(paths[0]);
    output.encoding = "UTF-8";
    output.open("w");
    output.write(toJson(result));
    output.close();
    new File(paths[1]).remove();
})();
