// The statistics widget has nothing to set up; the widget manager refreshes it.
galralin.widgets.EntityBatchStats = function () {
    return { init: function () { } };
};
