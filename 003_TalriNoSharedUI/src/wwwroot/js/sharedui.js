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

// CustomSelect: a click outside the open dropdown calls its CloseDropdown. The listener is kept
// under the component's key, so that unregisterClickOutside removes the same one after the
// element has left the page. Both live in window.sharedui: the component's own inline script
// replaces the globals of the same names whenever a CustomSelect renders.
(function (sharedui) {
    const listeners = {};

    sharedui.registerClickOutside = function (key, element, dotNetObject) {
        listeners[key] = function (event) {
            if (!element.contains(event.target)) {
                dotNetObject.invokeMethodAsync('CloseDropdown');
            }
        };
        document.addEventListener('click', listeners[key]);
    };

    sharedui.unregisterClickOutside = function (key) {
        if (listeners[key]) {
            document.removeEventListener('click', listeners[key]);
            delete listeners[key];
        }
    };
})(window.sharedui);

// MapComponent: one Leaflet map per component id (the page map and the maps in the dialogs can
// live at once). Calls that reach an id before its initialize has run wait for it in a queue.
(function (sharedui) {
    const maps = {};
    const routeStyle = { color: '#0d6efd', weight: 4, opacity: 0.8 };
    const gpxStyle = { color: '#d63384', weight: 4, opacity: 0.8 };

    function withMap(id, action) {
        const state = maps[id] || (maps[id] = { queue: [] });
        if (state.map) {
            action(state);
        } else {
            state.queue.push(action);
        }
    }

    // The full page mode lays the map over the whole window; the resize observer redraws it.
    function setFullpage(state, on) {
        if (!!state.fullpage === on) return;
        const element = state.map.getContainer();
        if (on) {
            state.savedStyle = element.style.cssText;
            element.style.cssText += ';position:fixed;top:0;left:0;width:100vw;height:100vh;z-index:1040';
        } else {
            element.style.cssText = state.savedStyle;
        }
        state.fullpage = on;
    }

    const FullpageControl = L.Control.extend({
        options: { position: 'topleft' },
        onAdd: function () {
            const bar = L.DomUtil.create('div', 'leaflet-bar');
            const button = L.DomUtil.create('a', '', bar);
            button.href = '#';
            button.setAttribute('role', 'button');
            button.innerHTML = '<i class="fa-solid fa-expand"></i>';
            L.DomEvent.disableClickPropagation(bar);
            L.DomEvent.on(button, 'click', event => {
                L.DomEvent.preventDefault(event);
                setFullpage(this.options.state, !this.options.state.fullpage);
            });
            return bar;
        }
    });

    // The bounds of a POI's marker (-1: the selection marker) and, when asked, of its route and GPX lines.
    function extentOf(state, poiId, withLines) {
        const bounds = L.latLngBounds([]);
        if (poiId === -1 && state.selection) bounds.extend(state.selection.getLatLng());
        if (state.markers[poiId]) bounds.extend(state.markers[poiId].getLatLng());
        if (withLines) {
            (state.lines[poiId] || []).forEach(line => bounds.extend(line.getBounds()));
        }
        return bounds;
    }

    function fit(state, bounds) {
        if (bounds.isValid()) {
            state.map.fitBounds(bounds, { padding: [30, 30], maxZoom: 16 });
        }
    }

    function line(state, poiId, geoJson, style) {
        const layer = L.geoJSON(geoJson, {
            style: style,
            bubblingMouseEvents: false,
            pointToLayer: (feature, latlng) => L.circleMarker(latlng, Object.assign({ radius: 4 }, style))
        });
        layer.on('click', () => state.objRef.invokeMethodAsync('OnGeometryClick', poiId));
        (state.lines[poiId] || (state.lines[poiId] = [])).push(layer);
        return layer;
    }

    sharedui.mapcomponent = {
        // The layers' tile URLs carry the API key already; the mode only changes the .NET side.
        initialize: function (objRef, id, apiKey, translations, sourceSwitchControlEnabled, fullpageControlEnabled, layers, lastLayerIndex, mode) {
            const queued = maps[id] ? maps[id].queue : [];
            const map = L.map(id, { contextmenu: true, contextmenuWidth: 180 }).setView([49.8, 15.5], 7);
            const state = maps[id] = { map: map, objRef: objRef, queue: [], markers: {}, lines: {}, pois: [], userCanEdit: false };
            state.markerLayer = L.layerGroup().addTo(map);
            state.routeLayer = L.layerGroup().addTo(map);
            state.gpxLayer = L.layerGroup().addTo(map);

            // The layers keep their order: the index saved by SetLastMapLayer is a position in it.
            const tiles = layers.map(layer => L.tileLayer(layer.tileURL, { attribution: layer.atribution, maxZoom: 19 }));
            const baseLayers = {};
            layers.forEach((layer, index) => baseLayers[layer.title] = tiles[index]);
            (tiles[lastLayerIndex] || tiles[0]).addTo(map);
            map.on('baselayerchange', event => objRef.invokeMethodAsync('SetLastMapLayer', tiles.indexOf(event.layer)));
            if (sourceSwitchControlEnabled) {
                const overlays = {};
                overlays[translations.layers_routes] = state.routeLayer;
                overlays[translations.layers_gpx] = state.gpxLayer;
                L.control.layers(baseLayers, overlays).addTo(map);
            }
            if (fullpageControlEnabled) {
                new FullpageControl({ state: state }).addTo(map);
            }

            // Context menu: "add POI" shows only where the page allows it and the user may edit.
            const addPoi = map.contextmenu.addItem({
                text: translations.contextmenu_addpoi,
                callback: event => objRef.invokeMethodAsync('OnAddPOI', event.latlng.lng, event.latlng.lat)
            });
            map.contextmenu.addItem({
                text: translations.contextmenu_share,
                callback: event => objRef.invokeMethodAsync('OnShareToOtherApps', event.latlng.lng, event.latlng.lat)
            });
            map.contextmenu.addItem('-');
            map.contextmenu.addItem({ text: translations.contextmenu_close, callback: () => map.contextmenu.hide() });
            map.on('contextmenu.show', () => {
                addPoi.style.display = 'none';
                objRef.invokeMethodAsync('IsAddPOIFromMapAvailable').then(available => {
                    addPoi.style.display = available && state.userCanEdit ? '' : 'none';
                });
            });

            map.on('click', event => objRef.invokeMethodAsync('OnMapClick', event.latlng.lng, event.latlng.lat));

            // The map's box changes size with the dialogs that show it and with the full page mode.
            state.observer = new ResizeObserver(() => map.invalidateSize());
            state.observer.observe(map.getContainer());

            queued.forEach(action => action(state));
        },

        UpdateTrip: function (pois, objRef, id, userCanEdit) {
            withMap(id, state => {
                state.pois = pois;
                state.userCanEdit = userCanEdit;
                state.markers = {};
                state.lines = {};
                state.markerLayer.clearLayers();
                state.routeLayer.clearLayers();
                state.gpxLayer.clearLayers();
                pois.forEach(poi => {
                    if (poi.lat !== 0 || poi.lon !== 0) {
                        const marker = L.marker([poi.lat, poi.lon], { title: poi.title || '' });
                        marker.on('click', () => state.objRef.invokeMethodAsync('OnMarkerClick', poi.id));
                        state.markers[poi.id] = marker.addTo(state.markerLayer);
                    }
                    if (poi.geometry) {
                        line(state, poi.id, JSON.parse(poi.geometry), routeStyle).addTo(state.routeLayer);
                    }
                    if (poi.gpxGeometry) {
                        const gpx = new DOMParser().parseFromString(poi.gpxGeometry, 'text/xml');
                        line(state, poi.id, toGeoJSON.gpx(gpx), gpxStyle).addTo(state.gpxLayer);
                    }
                });
            });
        },

        // The whole trip, without the POIs that are left out of its overview.
        ZoomToTrip: function (id) {
            withMap(id, state => {
                const bounds = L.latLngBounds([]);
                state.pois.filter(poi => !poi.removePoiFromTripOverview)
                    .forEach(poi => bounds.extend(extentOf(state, poi.id, true)));
                fit(state, bounds);
            });
        },

        // dayId -2 centres on a single point (-1 in poiIds is the selection marker); otherwise the
        // listed POIs and the lines between them (the first one's line leads away from the list).
        ZoomToPois: function (poiIds, id, dayId) {
            withMap(id, state => {
                const bounds = L.latLngBounds([]);
                poiIds.forEach((poiId, index) => bounds.extend(extentOf(state, poiId, dayId !== -2 && index > 0)));
                if (dayId === -2) {
                    if (bounds.isValid()) state.map.setView(bounds.getCenter(), Math.max(state.map.getZoom(), 14));
                } else {
                    fit(state, bounds);
                }
            });
        },

        hideFullpage: function (id) {
            withMap(id, state => setFullpage(state, false));
        },

        // The single draggable marker of a position being picked.
        addOrUpdateMarker: function (id, lng, lat, objRef) {
            withMap(id, state => {
                if (state.selection) {
                    state.selection.setLatLng([lat, lng]);
                    return;
                }
                state.selection = L.marker([lat, lng], { draggable: true, zIndexOffset: 1000 }).addTo(state.map);
                state.selection.on('dragend', () => {
                    const position = state.selection.getLatLng();
                    state.objRef.invokeMethodAsync('OnMarkerDragEnd', position.lng, position.lat);
                });
            });
        },

        HighlightMarker: function (poiId, highlight, id) {
            withMap(id, state => {
                const marker = state.markers[poiId];
                if (!marker) return;
                marker.setZIndexOffset(highlight ? 1000 : 0);
                if (marker.getElement()) marker.getElement().style.filter = highlight ? 'hue-rotate(150deg) saturate(2)' : '';
            });
        },

        HighlightGeometry: function (poiId, highlight, id) {
            withMap(id, state => {
                (state.lines[poiId] || []).forEach(layer => {
                    if (highlight) {
                        layer.setStyle({ color: '#fd7e14', weight: 7, opacity: 1 }).bringToFront();
                    } else {
                        layer.resetStyle();
                    }
                });
            });
        },

        setPositionAndZoom: function (id, lng, lat, zoom) {
            withMap(id, state => {
                state.map.invalidateSize();
                state.map.setView([lat, lng], zoom);
            });
        },

        getMapPosition: function (id) {
            const map = maps[id].map;
            const center = map.getCenter();
            return { lat: center.lat, lng: center.lng, zoom: map.getZoom() };
        },

        dispose: function (id) {
            const state = maps[id];
            delete maps[id];
            if (state && state.map) {
                state.observer.disconnect();
                state.map.remove();
            }
        }
    };
})(window.sharedui);

// Trip_Itinerary: a swipe across the selected day's content moves to the day before or after;
// selectIndex brings the selected day's tab into view.
(function (sharedui) {
    let itinerary = null;
    let start = null;

    function dayTabs(target) {
        const content = target.closest('.right-content');
        const tabContent = content && content.closest('.tab-content');
        const tabs = tabContent && tabContent.previousElementSibling;
        return tabs && tabs.classList.contains('daytabs') && !target.closest('.dragdropicon') ? tabs : null;
    }

    document.addEventListener('touchstart', event => {
        start = event.touches.length === 1 && dayTabs(event.target) ? event.touches[0] : null;
    }, { passive: true });

    document.addEventListener('touchend', event => {
        const tabs = start && dayTabs(event.target);
        if (!tabs || !itinerary) return;
        const dx = event.changedTouches[0].clientX - start.clientX;
        const dy = event.changedTouches[0].clientY - start.clientY;
        start = null;
        if (Math.abs(dx) < 60 || Math.abs(dx) < 2 * Math.abs(dy)) return;
        const links = Array.from(tabs.querySelectorAll('.nav-link'));
        const next = links.findIndex(link => link.classList.contains('active')) + (dx < 0 ? 1 : -1);
        if (next >= 0 && next < links.length) {
            itinerary.invokeMethodAsync('SetTabToActiveDay', next);
        }
    });

    sharedui.trip_itinerary = {
        initialize: function (objRef) {
            itinerary = objRef;
        },
        selectIndex: function (dayIndex) {
            const link = document.querySelectorAll('.daytabs .nav-link')[dayIndex];
            if (link) {
                link.scrollIntoView({ behavior: 'smooth', block: 'nearest', inline: 'nearest' });
            }
        }
    };
})(window.sharedui);

// PhotoGallery_Detail: a click on a photo of the gallery with this class opens the lightbox on
// the gallery's photos as they are at that moment, so a reloaded gallery needs no new init.
(function (sharedui) {
    const galleries = {};

    sharedui.lightbox = {
        init: function (key) {
            if (galleries[key]) return;
            galleries[key] = true;
            const selector = '.' + CSS.escape(key) + ' a';
            document.addEventListener('click', event => {
                const link = event.target.closest(selector);
                if (!link) return;
                event.preventDefault();
                const links = Array.from(document.querySelectorAll(selector));
                const lightbox = GLightbox({
                    elements: links.map(a => ({ href: a.href, type: 'image', title: a.querySelector('img')?.title || '' }))
                });
                lightbox.on('close', () => setTimeout(() => lightbox.destroy()));
                lightbox.openAt(links.indexOf(link));
            });
        }
    };
})(window.sharedui);

// UploadPhoto: the dialog's form becomes a Dropzone that posts each photo to the API's
// /api/Photo/Upload with the trip, the POI (0 = the trip's gallery) and the bearer token.
(function (sharedui) {
    let zone = null;
    if (window.Dropzone) Dropzone.autoDiscover = false;

    sharedui.uploadzone = {
        initialize: function (objRef, tripGuid, poiId, apiBaseAddress, bearerToken) {
            sharedui.uploadzone.dispose();
            // Every Poi_Item renders its own dialog; the shown one holds the visible form.
            const form = Array.from(document.querySelectorAll('#imageUploadForm')).find(f => f.offsetParent !== null)
                || document.getElementById('imageUploadForm');
            zone = new Dropzone(form, {
                url: apiBaseAddress + '/api/Photo/Upload',
                paramName: 'file',
                params: () => ({ tripGuid: tripGuid, poiId: poiId }),
                headers: bearerToken ? { Authorization: 'Bearer ' + bearerToken } : {},
                acceptedFiles: 'image/*'
            });
        },
        dispose: function () {
            if (zone) {
                zone.destroy();
                zone = null;
            }
        }
    };
})(window.sharedui);

// UploadPhotoOld (the older upload dialog): images pasted while it is open go to OnPaste as
// {clipboardData: {items: [{kind, type, name, size, base64}]}}.
(function (sharedui) {
    let onPaste = null;

    const read = item => new Promise(resolve => {
        const file = item.kind === 'file' ? item.getAsFile() : null;
        if (!file) return resolve({ kind: item.kind, type: item.type, name: '', size: 0, base64: '' });
        const reader = new FileReader();
        reader.onload = () => resolve({ kind: item.kind, type: item.type, name: file.name, size: file.size, base64: reader.result.split(',')[1] });
        reader.readAsDataURL(file);
    });

    sharedui.dropZone = {
        initialize: function (objRef) {
            sharedui.dropZone.dispose();
            onPaste = async event => {
                const items = await Promise.all(Array.from(event.clipboardData ? event.clipboardData.items : []).map(read));
                objRef.invokeMethodAsync('OnPaste', { clipboardData: { items: items } });
            };
            document.addEventListener('paste', onPaste);
        },
        dispose: function () {
            if (onPaste) document.removeEventListener('paste', onPaste);
            onPaste = null;
        }
    };
})(window.sharedui);

// AutoCompletePoi: suggestions of the address search under the input; a pick goes to
// HandleOnSelection as {name, label, position {lon, lat}, type, location}. The host page may
// point the search at another service (window.sharedui.suggestUrl).
(function (sharedui) {
    sharedui.autocompletepoi = {
        initialize: function (objRef, id, apiKey) {
            const input = document.getElementById(id);
            const menu = document.createElement('ul');
            menu.className = 'dropdown-menu w-100';
            menu.style.top = '100%';
            input.after(menu);
            input.setAttribute('autocomplete', 'off');
            let items = [];
            let active = -1;
            let timer = null;
            let asked = 0;

            const hide = () => {
                menu.classList.remove('show');
                active = -1;
            };
            const pick = index => {
                const item = items[index];
                if (!item) return;
                input.value = item.name;
                hide();
                objRef.invokeMethodAsync('HandleOnSelection', item);
            };
            const show = () => {
                menu.replaceChildren(...items.map((item, index) => {
                    const entry = document.createElement('li');
                    const button = document.createElement('button');
                    button.type = 'button';
                    button.className = 'dropdown-item' + (index === active ? ' active' : '');
                    button.textContent = item.name;
                    const details = document.createElement('small');
                    details.className = 'd-block text-body-secondary';
                    details.textContent = [item.label, item.location].filter(Boolean).join(', ');
                    button.append(details);
                    button.addEventListener('mousedown', event => {
                        event.preventDefault();
                        pick(index);
                    });
                    entry.append(button);
                    return entry;
                }));
                menu.classList.toggle('show', items.length > 0);
            };
            const search = () => {
                const query = input.value.trim();
                const ask = ++asked;
                if (query.length < 2) return hide();
                const url = new URL(sharedui.suggestUrl || 'https://api.mapy.cz/v1/suggest', document.baseURI);
                url.searchParams.set('query', query);
                url.searchParams.set('apikey', apiKey);
                fetch(url).then(response => response.json()).then(answer => {
                    if (ask !== asked) return;
                    items = answer.items || [];
                    active = -1;
                    show();
                }).catch(hide);
            };

            input.addEventListener('input', () => {
                clearTimeout(timer);
                timer = setTimeout(search, 300);
            });
            input.addEventListener('keydown', event => {
                if (!menu.classList.contains('show')) return;
                if (event.key === 'ArrowDown' || event.key === 'ArrowUp') {
                    const step = event.key === 'ArrowDown' ? 1 : items.length - 1;
                    active = active < 0 ? (step === 1 ? 0 : items.length - 1) : (active + step) % items.length;
                    show();
                } else if (event.key === 'Enter') {
                    pick(Math.max(active, 0));
                } else if (event.key === 'Escape') {
                    hide();
                } else {
                    return;
                }
                event.preventDefault();
            });
            input.addEventListener('blur', hide);
        }
    };
})(window.sharedui);
