// The change log widget has nothing to set up; the widget manager refreshes it.
galralin.widgets.EntityBatchChangeLog = function () {
    return { init: function () { } };
};
