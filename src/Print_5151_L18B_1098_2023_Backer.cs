/*
 * Fills an embedded 1098 backer template with data from 1098 form objects, producing either an
 * in-memory PDF stream or a print job. Each entry point filters the input to 1098 items, converts
 * each to field data, lays the data out in pages with FillFormsData, and applies each page to a
 * single Generate instance. PrintToPDF saves the pages through a temp file, and Print hands the
 * saved files to Render. The per-page count here is zero, which changes how both layout modes
 * behave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FireFormInterfaces;
using System.Reflection;
using System.IO;
using ImageMaker;

namespace FireFormPDF.Forms2023
{
    [FormType("1098"), FormYear(2023), Print("5151_L18B-1098-2023-Backer.pdf")]
    public class Print_5151_L18B_1098_2023_Backer : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. GetManifestResourceStream returns null
        /// if no resource has this name.
        /// </summary>
        public const string RESOURCE_NAME = "5449519c-25aa-49fe-b401-57ffce687734";
        /// <summary>
        /// With zero slots, the dense copy loop never runs, so each form yields an empty page list.
        /// The sequential page check passes at once, so each form takes a page of its own with
        /// suffix 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        public List<FireFormInterfaces.Forms2023.I_1098> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(FireFormInterfaces.Forms2023.I_1098);
            // Filters on the runtime type implementing I_1098 and keeps the input order. A null
            // element throws on GetType.
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (FireFormInterfaces.Forms2023.I_1098)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<FireFormInterfaces.Forms2023.I_1098> items = ExtractOperableItems(forms);
            // Throws before loading the template when no 1098 item is found.
            if (items.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var item in items)
            {
                // Items must be the concrete _1098 class. For any other I_1098, frm is null and
                // ToFieldData throws.
                FireFormData.Forms2023._1098 frm = item as FireFormData.Forms2023._1098;
                data.Add(frm.ToFieldData());
            }

            // Dense mode is chosen only for FormKindEnum.Dense. Every other kind uses sequential
            // layout.
            List<List<FieldData>> actualPages = FillFormsData(data, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Dense),parameters.DefaultData);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stFile = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // All pages go through this one generator. Its flags are the draft setting and whether
            // PrintType is Copy.
            Generate generator = new Generate(stFile, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Copy);
            foreach (var page in actualPages)
            {
                generator.ApplyDataToPage(page);
            }
            string tempPdf = Path.GetTempFileName();
            generator.Save(tempPdf);
            // Copies the saved PDF into memory so the temp file can be removed. Rewinding lets the
            // caller read it from the start.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempPdf));
            ms.Position = 0;
            File.Delete(tempPdf);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            List<FireFormInterfaces.Forms2023.I_1098> items = ExtractOperableItems(forms);
            if (items.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var item in items)
            {
                FireFormData.Forms2023._1098 frm = item as FireFormData.Forms2023._1098;
                data.Add(frm.ToFieldData());
            }

            List<List<FieldData>> actualPages = FillFormsData(data, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Dense),parameters.DefaultData);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stFile = assembly.GetManifestResourceStream(RESOURCE_NAME);
            Generate generator = new Generate(stFile, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Copy);
            foreach (var page in actualPages)
            {
                generator.ApplyDataToPage(page);
            }
            // Pages are saved to files whose paths Render prints, shifted by the pre-printed
            // offsets.
            List<string> fileList = generator.SaveToFiles();
            Render renderEngine = new Render(fileList, parameters.PrePrintedOffset,parameters.PrePrintedSizeOffset);
            renderEngine.PrintPdf();

        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data,
          int numberOfFormsPerPage, bool sameRecipientPerPage,List<FieldData> defaultData)
        {
            List<List<FieldData>> retList = new List<List<FieldData>>();

            // Dense mode builds one page per form from numberOfFormsPerPage suffixed copies. With
            // zero copies here, each page list stays empty but is still added.
            if (sameRecipientPerPage)
            {
                #region Same Recipient per form on single page copying
                foreach (var formData in data)
                {
                    List<FieldData> lstPageData;
                    var index = 1;
                    for (lstPageData = new List<FieldData>(); index <= numberOfFormsPerPage; index++)
                    {
                        foreach (FieldData fld in formData)
                        {
                            // The clone is renamed so the shared FieldData from ToFieldData keeps
                            // its name.
                            var clone = fld.Clone();
                            if (clone.Name.Contains("#"))
                                clone.Name = clone.Name + index;
                            lstPageData.Add(clone);
                        }
                        if(defaultData.Count>0)
                        {
                            // Defaults are added in full after every copy, as the same objects
                            // rather than clones.
                            lstPageData.AddRange(defaultData);
                        }
                    }
                    retList.Add(lstPageData);
                }
                #endregion
            }
            else
            {
                #region Forms per page, each with sequential forms
                // formNo is the 1-based slot of the current form on the page.
                var formNo = 1;
                List<FieldData> lstPageData = new List<FieldData>();
                foreach (var formData in data)
                {
                    foreach (FieldData fld in formData)
                    {
                        FieldData fd = fld.Clone();
                        if (fd.Name.Contains("#"))
                            fd.Name = fd.Name + formNo;

                        lstPageData.Add(fd);
                    }
                    if (defaultData.Count > 0)
                    {
                        // Adds default fields whose names end with the slot number as text. Slot 1
                        // therefore also matches names ending in "11".
                        lstPageData.AddRange(defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList());
                    }
                    // With a limit of zero, formNo of 1 always passes, so each form is added as
                    // its own page. Resetting to 0 and then incrementing brings the next form back
                    // to slot 1.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        retList.Add(lstPageData);
                        formNo = 0;
                        lstPageData = new List<FieldData>();
                    }
                    formNo++;
                }

                // Adds a trailing page only if it holds fields. With a zero limit the list is
                // always empty at this point, so nothing is added.
                if (lstPageData.Count > 0)
                {
                    retList.Add(lstPageData);
                }

                #endregion
            }

            return retList;
        }
    }
}
