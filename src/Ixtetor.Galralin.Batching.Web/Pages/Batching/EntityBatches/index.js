$(function () {
    var $rows = $('#EntityBatchesTable tbody');
    var createModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/CreateModal' });
    var importModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/ImportFromFileModal' });

    // CreateModal answers with the new batch's details path, relative to /Batching/.
    createModal.onResult(function (path) {
        location.href = '/Batching/' + path;
    });

    function load() {
        $.get('/api/batching/entity-batches', $('#EntityBatchesFilterForm').serialize()).done(function (result) {
            $rows.empty();
            result.items.forEach(function (batch) {
                var $actions = $($('#EntityBatchRowActions').html()).attr('data-id', batch.id);
                $actions.filter('[data-details]').attr('href', '/Batching/EntityBatches/Details/' + batch.id);
                $('<tr>').append(
                    $('<td>').text(batch.entity),
                    $('<td>').text(batch.name),
                    $('<td>').text($('#StatusFilter option[value="' + batch.status + '"]').text()),
                    $('<td>').text(batch.version),
                    $('<td>').text(new Date(batch.creationTime).toLocaleString()),
                    $('<td>').append($actions)
                ).appendTo($rows);
            });
        });
    }

    $('#EntityBatchesFilterForm').on('submit', function (e) {
        e.preventDefault();
        load();
    });
    $rows.on('click', '[data-import]', function () {
        importModal.open({ id: $(this).data('id'), fileType: $(this).data('import') });
    });
    $('#NewEntityBatchButton').on('click', function () {
        createModal.open();
    });
    load();
});
