using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// Names the PDF template that a printer class fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(string templateName)
        {
            TemplateName = templateName;
        }

        public string TemplateName { get; }
    }

    /// <summary>
    /// The form type a printer class prints, such as "1098".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }

        public string FormType { get; }
    }

    /// <summary>
    /// The tax year of the form a printer class prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public FormYearAttribute(int year)
        {
            Year = year;
        }

        public int Year { get; }
    }
}
