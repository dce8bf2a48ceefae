using System.Collections.Generic;
using System.IO;

namespace FireFormInterfaces
{
    /// <summary>
    /// A printer class for one form layout. The host finds it by its Print, FormType and FormYear
    /// attributes and hands it the forms to print.
    /// </summary>
    public interface IPrint
    {
        /// <summary>
        /// Fills the layout with the printable forms in the list and returns the PDF; the caller
        /// owns the stream.
        /// </summary>
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);

        /// <summary>
        /// Fills the layout with the printable forms in the list and sends the pages to the
        /// printer, moved by the pre-printed offsets.
        /// </summary>
        void Print(List<object> forms, PrintParameters parameters);
    }
}
