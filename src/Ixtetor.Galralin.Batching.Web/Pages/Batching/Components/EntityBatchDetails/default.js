galralin.widgets.EntityBatchDetails = function ($wrapper) {
    return {
        init: function () {
            var editModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/EditModal' });
            editModal.onResult(function () {
                location.reload();
            });
            var importModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/ImportFromFileModal' });
            $wrapper.find('[data-edit]').on('click', function () {
                editModal.open({ id: $(this).data('edit') });
            });
            $wrapper.find('[data-import]').on('click', function () {
                importModal.open({ id: $(this).data('id'), fileType: $(this).data('import') });
            });
        }
    };
};
