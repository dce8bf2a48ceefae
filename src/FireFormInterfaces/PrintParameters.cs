using System.Collections.Generic;
using System.Drawing;

namespace FireFormInterfaces
{
    /// <summary>
    /// How a printer class lays out, colours and places the forms it prints.
    /// </summary>
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            /// <summary>
            /// Successive forms fill the slots of each page.
            /// </summary>
            Sequential,
            /// <summary>
            /// Each form is copied into every slot of its own page.
            /// </summary>
            Dense,
            SameRecipientPerPage = Dense
        }

        public enum PrintTypeEnum
        {
            /// <summary>
            /// Values printed in black.
            /// </summary>
            Plain,
            /// <summary>
            /// Values printed in blue.
            /// </summary>
            Copy,
            Blue = Copy
        }

        public FormKindEnum FormKind { get; set; }

        public PrintTypeEnum PrintType { get; set; }

        /// <summary>
        /// Marks every page with the word DRAFT.
        /// </summary>
        public bool IsDraft { get; set; }

        /// <summary>
        /// Values added to the forms' own; template field names, as FillFormsData describes.
        /// </summary>
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();

        /// <summary>
        /// Moves each printed page, in points: X to the right, Y down.
        /// </summary>
        public PointF PrePrintedOffset { get; set; }

        /// <summary>
        /// Points added to each printed page's width and height.
        /// </summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
