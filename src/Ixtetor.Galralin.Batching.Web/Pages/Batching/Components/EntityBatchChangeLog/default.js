galralin.widgets.EntityBatchChangeLog = function () {
    return { init: function () { } };
};
