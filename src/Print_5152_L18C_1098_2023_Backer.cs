/*
 * Fills an embedded PDF template with 1098 form data, either returning the PDF as a stream or
 * sending it to the renderer. Both public methods filter the input with ExtractOperableItems and
 * turn each item into a FieldData list. FillFormsData groups those lists into one field list per
 * page, and each list is applied to a page of a Generate built from the embedded resource. Because
 * FORMS_PER_PAGE is 0, each form gets its own page. PrintToPDF copies the result into memory
 * through a temporary file, while Print passes the generator's saved files to Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using System.IO;
using FireFormData;
using FireFormInterfaces.Forms2023;
using FireFormData.Forms2023;
using ImageMaker;

namespace FireFormPDF.Forms2023
{
    /// <summary>
    /// The attributes link this printer to a PDF file name, form type "1098" and year 2023. The
    /// class holds only constants, so each call builds its own generator.
    /// </summary>
    [PrintAttribute("5152_L18C-1098-2023-Backer.pdf")]
    [FormTypeAttribute("1098")]
    [FormYearAttribute(2023)]
    public class Print_5152_L18C_1098_2023_Backer : IPrint
    {
        /// <summary>
        /// Name of the manifest resource loaded as the page template; it must be embedded in the
        /// executing assembly, or GetManifestResourceStream returns null.
        /// </summary>
        public const string RESOURCE_NAME = "37dd4e48-7440-4582-bcbb-dad5ad3018da";
        /// <summary>
        /// Slot count passed to FillFormsData; at 0, no slot suffix is ever added.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Keeps only objects whose runtime type implements I_1098, in input order; a null entry
        /// throws at GetType.
        /// </summary>
        public List<I_1098> ExtractOperableItems(List<object> objects)
        {
            Type itemType = typeof(I_1098);
            return objects.Where(q => itemType.IsAssignableFrom(q.GetType())).Select(q=>(I_1098)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            // Empty input throws before the template is loaded.
            if (operableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                // Each item must be a _1098, since the as-cast gives null otherwise.
                var typedItem = form as _1098;
                data.Add(typedItem.ToFieldData()); // Convert item to FieldData
            }

            // The FormKind test picks which FillFormsData branch runs.
            var mergedData = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage, parameters.DefaultData);

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            // Each ApplyDataToPage call below gets one page's field list, in the order
            // FillFormsData built them.
            var generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Blue);
            foreach (var dataList in mergedData)
            {
                generator.ApplyDataToPage(dataList);
            }

            // Generate saves to a path, so the output passes through a temporary file that is read
            // into memory and deleted.
            string tempPath = Path.GetTempFileName();
            generator.Save(tempPath);
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(tempPath));
            // Rewinds so the caller reads from the first byte.
            stream.Position = 0;
            File.Delete(tempPath);
            return stream;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            var operableForms = ExtractOperableItems(forms);
            if (operableForms.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var form in operableForms)
            {
                var typedItem = form as _1098;
                data.Add(typedItem.ToFieldData()); // Convert item to FieldData
            }

            var mergedData = FillFormsData(data, FORMS_PER_PAGE,parameters.FormKind == PrintParameters.FormKindEnum.SameRecipientPerPage, parameters.DefaultData);

            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var inputStream = assembly.GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(inputStream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Blue);
            foreach (var dataList in mergedData)
            {
                generator.ApplyDataToPage(dataList);
            }

            // The saved storage goes to Render along with the pre-printed position and size
            // offsets.
            var tempStorage = generator.SaveToFiles();


            var renderEngine = new Render(tempStorage, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderEngine.PrintPdf();
        }

        /// <summary>
        /// Fields are cloned before renaming, so the caller's FieldData objects keep their names.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage,bool sameRecipientPerPage,List<FieldData> defaultData)
        {
            var formsWithData = new List<List<FieldData>>();

            // With 0 slots the for loop below never runs, so each form yields an empty field list
            // for its page.
            if (sameRecipientPerPage)
            {
                foreach (var row in data)
                {
                    var filledRow = new List<FieldData>();

                    // Add the same data for all forms on this page
                    for (int formNumber = 1; formNumber <= numberOfFormsPerPage; formNumber++)
                    {
                        foreach (var field in row)
                        {
                            var cloneField = field.Clone();
                            if (cloneField.Name.Contains('#'))
                            {
                                cloneField.Name += formNumber; // Add number suffix to make it unique
                            }
                            filledRow.Add(cloneField);
                        }
                        // Default fields are added as the same objects, not clones, once per slot.
                        if(defaultData.Count > 0)
                            filledRow.AddRange(defaultData);
                    }

                    formsWithData.Add(filledRow); // Add the completed row to formsWithData
                }
            }
            else
            {
                // formNo is the 1-based slot the current form fills.
                var formNo = 1;//forms per page number
                List<FieldData> filledRow = new List<FieldData>();
                foreach (var row in data)
                {
                    foreach (var field in row)
                    {
                        var cloneField = field.Clone();
                        if (cloneField.Name.Contains('#'))
                        {
                            cloneField.Name += formNo; // Add number suffix to make it unique
                        }
                        filledRow.Add(cloneField);
                    }

                    if (defaultData.Count > 0)
                    {
                        // Only default fields whose names end with the slot number go with this
                        // form; at 0 slots that is always "1".
                        filledRow.AddRange(defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList());
                    }

                    // With 0 slots, 1 >= 0 holds for every form, so each form closes its own page
                    // right away.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        formsWithData.Add(filledRow); // Add the completed row to formsWithData
                        // Set to 0 because the increment below makes it 1 for the next page.
                        formNo = 0;
                        filledRow = new List<FieldData>();
                    }
                    formNo++;
                }
                // With 0 slots the list is always emptied in the loop, so no extra page is added
                // here.
                if (filledRow.Count > 0)
                {
                    formsWithData.Add(filledRow); // Add the completed row to formsWithData
                }

            }


            return formsWithData;
        }
    }
}
