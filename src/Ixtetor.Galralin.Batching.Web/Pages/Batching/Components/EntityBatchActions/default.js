galralin.widgets.EntityBatchActions = function ($wrapper) {
    return {
        init: function () {
            var actionModal = new galralin.ModalManager({ viewUrl: '/Batching/EntityBatches/ActionModal' });
            actionModal.onResult(function () {
                location.reload();
            });
            $wrapper.find('[data-entity-action]').on('click', function () {
                actionModal.open({ id: $(this).data('id'), entityAction: $(this).data('entity-action') });
            });
        }
    };
};
