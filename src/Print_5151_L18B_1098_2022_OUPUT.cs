/*
 * Fills an embedded 1098 PDF template with data from 1098 form objects, then either returns the
 * finished PDF as a stream or sends it to print. Both public entry points follow the same path:
 * they filter the input to 1098 items, turn each item into field data, group that data into pages
 * with FillFormsData, and apply every page to one Generate instance built from the template.
 * PrintToPDF then saves through a temporary file, and Print saves to files that Render prints. Two
 * forms share a template page, so field names containing "#" get a suffix of 1 or 2.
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
    [FormType("1098"), FormYear(2023), Print("5151_L18B-1098-2022-OUPUT.pdf")]
    public class Print_5151_L18B_1098_2022_OUPUT : IPrint
    {
        /// <summary>
        /// Manifest resource name of the embedded template. GetManifestResourceStream returns null
        /// when no resource carries this name.
        /// </summary>
        public const string RESOURCE_NAME = "7cf84b87-0d22-48a8-ab55-60c47d770562";
        /// <summary>
        /// Used by FillFormsData in two ways: as the number of copies of each form in dense mode,
        /// and as the slot at which a page closes in sequential mode.
        /// </summary>
        public const int FORMS_PER_PAGE = 2;

        public List<FireFormInterfaces.Forms2023.I_1098> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(FireFormInterfaces.Forms2023.I_1098);
            // Keeps, in input order, only objects whose runtime type implements I_1098. A null
            // entry throws, because GetType is called on it.
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (FireFormInterfaces.Forms2023.I_1098)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            List<FireFormInterfaces.Forms2023.I_1098> items = ExtractOperableItems(forms);
            // Stops an empty list, or a list with no 1098 items, before any template is loaded.
            if (items.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> data = new List<List<FieldData>>();
            foreach (var item in items)
            {
                // The as-cast gives null for an I_1098 that is not this _1098 class, and the
                // ToFieldData call then throws. Callers must therefore pass this concrete type.
                FireFormData.Forms2023._1098 frm = item as FireFormData.Forms2023._1098;
                data.Add(frm.ToFieldData());
            }

            // The Dense form kind repeats each form on a page of its own. Any other kind packs
            // forms onto pages in sequence.
            List<List<FieldData>> actualPages = FillFormsData(data, FORMS_PER_PAGE, (parameters.FormKind == PrintParameters.FormKindEnum.Dense),parameters.DefaultData);

            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stFile = assembly.GetManifestResourceStream(RESOURCE_NAME);
            // One generator collects every page. Its flags come from the draft setting and from
            // whether a copy print was asked for.
            Generate generator = new Generate(stFile, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Copy);
            foreach (var page in actualPages)
            {
                generator.ApplyDataToPage(page);
            }
            string tempPdf = Path.GetTempFileName();
            generator.Save(tempPdf);
            // The whole file is read into memory so the temp file can be deleted before returning.
            // Position is reset so the caller reads from the first byte.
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
            // The generator writes the pages to files and returns their paths. Render prints them
            // using the pre-printed position and size offsets.
            List<string> fileList = generator.SaveToFiles();
            Render renderEngine = new Render(fileList, parameters.PrePrintedOffset,parameters.PrePrintedSizeOffset);
            renderEngine.PrintPdf();

        }

        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data,
          int numberOfFormsPerPage, bool sameRecipientPerPage,List<FieldData> defaultData)
        {
            List<List<FieldData>> retList = new List<List<FieldData>>();

            // Dense mode gives every form its own page holding numberOfFormsPerPage copies. With 2
            // per page, a field "Box#" appears as "Box#1" and "Box#2".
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
                            // Each copy is cloned so renaming it never changes the FieldData
                            // objects from ToFieldData, which are reused for every copy.
                            var clone = fld.Clone();
                            if (clone.Name.Contains("#"))
                                clone.Name = clone.Name + index;
                            lstPageData.Add(clone);
                        }
                        if(defaultData.Count>0)
                        {
                            // The whole defaultData list is added after each copy, as the same
                            // objects rather than clones, so here it appears twice per page.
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
                // formNo is the slot of the current form on the page and runs from 1 to
                // numberOfFormsPerPage.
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
                        // Only default fields whose names end with the slot number go with this
                        // form. Slot 2 takes names ending in "2"; because the match is on text,
                        // slot 1 also takes a name ending in "11".
                        lstPageData.AddRange(defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList());
                    }
                    // A page closes when the slot reaches the limit. formNo drops to 0 so the
                    // increment below restarts at 1. With 3 forms: forms 1 and 2 fill page one,
                    // and form 3 takes slot 1 of page two.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        retList.Add(lstPageData);
                        formNo = 0;
                        lstPageData = new List<FieldData>();
                    }
                    formNo++;
                }

                // Adds the last, partly filled page. It is skipped when the form count divides
                // evenly, because the list was just replaced by an empty one.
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
