// Stand-in of the Galralin framework: the modal and widget managers that the pages use.
var galralin = window.galralin || {};
galralin.widgets = galralin.widgets || {};

// Shows an error's text at the top of a form, in place of the one shown before.
galralin.showError = function ($form, text) {
    $form.find('.alert').remove();
    $('<div class="alert alert-danger"></div>').text(text).prependTo($form);
};

// Loads a modal page into a bootstrap modal and posts its form by ajax: onResult callbacks get the
// answer of a post that succeeded, and an error's text is shown in the modal.
galralin.ModalManager = function (options) {
    var callbacks = [];
    this.onResult = callbacks.push.bind(callbacks);

    this.open = function (args) {
        $.get(options.viewUrl, args).done(function (html) {
            var $modal = $('<div class="modal fade" tabindex="-1"><div class="modal-dialog modal-lg"><div class="modal-content"></div></div></div>');
            $modal.find('.modal-content').html(html);
            $('body').append($modal);
            var modal = new bootstrap.Modal($modal[0]);
            var $form = $modal.find('form').first();
            $.validator && $.validator.unobtrusive.parse($form);
            $form.on('submit', function (e) {
                e.preventDefault();
                if ($form.valid && !$form.valid()) {
                    return;
                }
                $.ajax({ url: $form.attr('action'), type: 'POST', data: new FormData($form[0]), processData: false, contentType: false })
                    .done(function (result) {
                        modal.hide();
                        callbacks.forEach(function (callback) { callback(result); });
                    })
                    .fail(function (xhr) {
                        galralin.showError($form, xhr.responseText || xhr.statusText);
                    });
            });
            $modal.on('hidden.bs.modal', function () { $modal.remove(); });
            modal.show();
        }).fail(function (xhr) {
            alert(xhr.responseText || xhr.statusText);
        });
    };
};

// Initializes each widget of an area; refresh() loads each one again from its refresh URL with the
// fields of the area's data-widget-filter form.
galralin.WidgetManager = function (area) {
    var $area = $(area);
    function init($widget) {
        var widget = galralin.widgets[$widget.data('widget-name')];
        widget && widget($widget).init();
    }

    this.init = function () {
        $area.find('.galralin-widget').each(function () { init($(this)); });
    };

    this.refresh = function () {
        var filter = $($area.data('widget-filter')).serialize();
        $area.find('.galralin-widget').each(function () {
            var $widget = $(this);
            $.get($widget.data('refresh-url'), filter).done(function (html) {
                var $new = $($.parseHTML(html)).filter('.galralin-widget');
                $widget.replaceWith($new);
                init($new);
            });
        });
    };
};
