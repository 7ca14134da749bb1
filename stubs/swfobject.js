/*
 * Stand-in for the SWFObject 1.x script that the Chart control includes as a web resource: a small
 * replacement written from the calls that SwfObjectScriptControl emits, new SWFObject(src, id,
 * width, height, version, bgcolor), addParam(name, value) and write(containerId). write puts an
 * <embed> of the movie into the container, with the id, size, background colour and each param as
 * an attribute. It checks no player version.
 */
function SWFObject(src, id, width, height, version, bgcolor) {
    this.attributes = { src: src, id: id, name: id, width: width, height: height, bgcolor: bgcolor };
    this.params = {};
}

SWFObject.prototype.addParam = function (name, value) {
    this.params[name] = value;
};

SWFObject.prototype.write = function (containerId) {
    var embed = document.createElement("embed");
    embed.setAttribute("type", "application/x-shockwave-flash");
    var sets = [this.attributes, this.params];
    for (var i = 0; i < sets.length; i++) {
        for (var name in sets[i])
            embed.setAttribute(name, sets[i][name]);
    }
    document.getElementById(containerId).appendChild(embed);
};
