<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebControlLibraryX.WebNavControlX" %>
<script type="text/javascript">
    // Swaps the pressed button's image from "<Name> Up.bmp" to "<Name> Down.bmp". The id given is
    // the server ID; the element's id carries the control's prefix, so it is found by its ending.
    function ChangeImage(id) {
        var inputs = document.getElementsByTagName("input");
        for (var i = 0; i < inputs.length; i++) {
            var element = inputs[i];
            if (element.id.slice(-id.length) == id) {
                element.src = element.src.replace(/Up\.bmp$/, "Down.bmp");
            }
        }
        return true;
    }
</script>
