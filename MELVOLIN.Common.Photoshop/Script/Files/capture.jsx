// Capture: saves the composite image of the active document as PNG to captureFilePath.
methods.Capture = function (doc, p) {
    var copy = doc.duplicate();
    copy.flatten();
    var options = new PNGSaveOptions();
    copy.saveAs(new File(p.captureFilePath), options, true, Extension.LOWERCASE);
    copy.close(SaveOptions.DONOTSAVECHANGES);
};
