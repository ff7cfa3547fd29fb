// The script of TalriNo.SharedUI, loaded by the host page as a classic script
// (<script src="_content/TalriNo.SharedUI/js/sharedui.js">) after the Bootstrap bundle. The
// components call window.sharedui.* and the globals below through IJSRuntime; each part adds
// itself to window.sharedui, so the file can grow part by part.
window.sharedui = window.sharedui || {};

(function (sharedui) {
    // NavBar: closes the expanded menu (small screens) after a link or action in it is used.
    sharedui.navbar = sharedui.navbar || {};
    sharedui.navbar.collapseMenu = function () {
        const menu = document.getElementById('navbarSupportedContent');
        if (menu && menu.classList.contains('show') && window.bootstrap) {
            bootstrap.Collapse.getOrCreateInstance(menu, { toggle: false }).hide();
        }
    };

    // Trip_Itinerary_Day: brings the element with this id (e.g. "poi-12") into view.
    sharedui.scrollToElement = function (elementId) {
        const element = document.getElementById(elementId);
        if (element) {
            element.scrollIntoView({ behavior: 'smooth', block: 'nearest' });
        }
    };
})(window.sharedui);

// Settings, Documents, Poi_Item: saves the stream the .NET side hands over (DotNetStreamReference)
// as a file download under the given name.
window.downloadFileFromStream = async function (fileName, streamRef) {
    const buffer = await streamRef.arrayBuffer();
    const url = URL.createObjectURL(new Blob([buffer]));
    const anchor = document.createElement('a');
    anchor.href = url;
    anchor.download = fileName ?? '';
    anchor.click();
    anchor.remove();
    URL.revokeObjectURL(url);
};

// CustomSelect: a click outside the open dropdown calls its CloseDropdown; the listener is kept
// on the element so that unregisterClickOutside removes the same one.
window.registerClickOutside = function (element, dotNetObject) {
    window.unregisterClickOutside(element);
    element._sharedUiClickOutside = function (event) {
        if (!element.contains(event.target)) {
            dotNetObject.invokeMethodAsync('CloseDropdown');
        }
    };
    document.addEventListener('click', element._sharedUiClickOutside);
};

window.unregisterClickOutside = function (element) {
    if (element && element._sharedUiClickOutside) {
        document.removeEventListener('click', element._sharedUiClickOutside);
        delete element._sharedUiClickOutside;
    }
};
