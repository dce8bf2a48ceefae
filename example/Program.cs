/*
 * Runs a printer class from the command line. With no arguments it lists each IPrint class in the
 * assembly that declares IPrint, with its form type, year and template name. With a template name
 * and a JSON job file it builds that class and writes the PDF to a third path if one is given, or
 * else sends the pages to the printer. Exit code 0 means success, 2 a usage or unknown-layout
 * error, and 1 any exception while reading or printing the job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using FireFormData.Forms2023;
using FireFormInterfaces;

namespace Example
{
    /// <summary>
    /// Does the host program's part: finds the printer classes by their attributes and prints a
    /// job file with the one that is named.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// A job file: the print parameters and the forms to print.
        /// </summary>
        public class Job
        {
            /// <summary>
            /// JSON that omits Parameters keeps these defaults: Sequential, Plain, no draft mark,
            /// no default data and zero offsets.
            /// </summary>
            public PrintParameters Parameters { get; set; } = new PrintParameters();
            public List<_1098> Forms { get; set; } = new List<_1098>();
        }

        public static int Main(string[] args)
        {
            List<Type> printers = typeof(IPrint).Assembly.GetTypes().Where(t => t.IsClass && typeof(IPrint).IsAssignableFrom(t)).ToList();
            if (args.Length == 0)
            {
                foreach (Type printer in printers)
                {
                    Console.WriteLine(printer.GetCustomAttribute<FormTypeAttribute>().FormType + " "
                        + printer.GetCustomAttribute<FormYearAttribute>().Year + " "
                        + printer.GetCustomAttribute<PrintAttribute>().TemplateName);
                }
                return 0;
            }
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: example [<layout> <job.json> [<out.pdf>]]");
                return 2;
            }
            // The name must match exactly, case included; if two classes share a name, the first
            // in GetTypes order wins.
            Type layout = printers.FirstOrDefault(t => t.GetCustomAttribute<PrintAttribute>().TemplateName == args[0]);
            if (layout == null)
            {
                Console.Error.WriteLine("No layout named " + args[0]);
                return 2;
            }
            try
            {
                JsonSerializerOptions options = new JsonSerializerOptions();
                // Lets enum values be given by name, such as "Dense" or its alias
                // "SameRecipientPerPage", as well as by number.
                options.Converters.Add(new JsonStringEnumConverter());
                Job job = JsonSerializer.Deserialize<Job>(File.ReadAllText(args[1]), options);
                IPrint printer = (IPrint)Activator.CreateInstance(layout);
                // IPrint takes a List<object>, and a List<_1098> is not one, so the forms are
                // copied into a new list.
                List<object> forms = job.Forms.Cast<object>().ToList();
                if (args.Length > 2)
                {
                    // The caller owns the returned stream, so both it and the output file are
                    // disposed here.
                    using (Stream pdf = printer.PrintToPDF(forms, job.Parameters))
                    using (FileStream output = File.Create(args[2]))
                    {
                        pdf.CopyTo(output);
                    }
                }
                else
                {
                    printer.Print(forms, job.Parameters);
                }
                return 0;
            }
            catch (Exception error)
            {
                Console.Error.WriteLine(error.Message);
                return 1;
            }
        }
    }
}
