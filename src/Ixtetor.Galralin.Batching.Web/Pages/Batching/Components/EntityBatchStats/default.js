galralin.widgets.EntityBatchStats = function () {
    return { init: function () { } };
};
