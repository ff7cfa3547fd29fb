// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: the script behind SortableList<TItem>. It needs SortableJS (npm
// sortablejs) loaded first as the global Sortable, and is loaded by the host page with
// <script src="_content/BlazorBootstrap/sortablelist.js"></script>.
(function () {
    const stub = window.blazorBootstrapStub = window.blazorBootstrapStub || {};

    stub.sortable = {
        // el: the list's element; dotnetRef: the SortableList; options: { group, handle, name }.
        init: function (el, dotnetRef, options) {
            let nextSibling = null;
            // Blazor owns the list's DOM: the dragged element goes back where it was, and the
            // .NET side reorders the data and renders again.
            const putBack = function (evt) {
                evt.from.insertBefore(evt.item, nextSibling && nextSibling.parentNode === evt.from ? nextSibling : null);
            };
            el._bbSortableName = options.name;
            el._bbSortable = Sortable.create(el, {
                group: options.group || undefined,
                handle: options.handle || undefined,
                draggable: '.bb-sortable-list-item',
                onChoose: function (evt) {
                    nextSibling = evt.item.nextSibling;
                },
                onUpdate: function (evt) {
                    putBack(evt);
                    dotnetRef.invokeMethodAsync('OnUpdateJS', evt.oldDraggableIndex, evt.newDraggableIndex);
                },
                onRemove: function (evt) {
                    putBack(evt);
                    dotnetRef.invokeMethodAsync('OnRemoveJS', evt.oldDraggableIndex, evt.newDraggableIndex,
                        options.name ?? null, evt.to._bbSortableName ?? null);
                }
            });
        },

        dispose: function (el) {
            if (el && el._bbSortable) {
                el._bbSortable.destroy();
                delete el._bbSortable;
            }
        }
    };
})();
