$(function () {
    var $area = $('#EntityBatchDetailsWidgetsArea');
    var widgetManager = new galralin.WidgetManager($area);
    widgetManager.init();

    $('#EntityBatchDetailsForm').on('submit', function (e) {
        e.preventDefault();
        widgetManager.refresh();
    });

    // While the batch is executing, the widgets refresh every few seconds.
    if ($area.data('refresh-timer-enabled')) {
        setInterval(widgetManager.refresh, 5000);
    }
});
