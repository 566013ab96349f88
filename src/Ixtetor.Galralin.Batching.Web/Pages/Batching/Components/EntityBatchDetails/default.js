galralin.widgets.EntityBatchDetails = function ($wrapper) {
    return {
        init: function () {
            var editModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/EditModal' });
            editModal.onResult(function () {
                location.reload();
            });
            $wrapper.find('[data-edit]').on('click', function () {
                editModal.open({ id: $(this).data('edit') });
            });
        }
    };
};
