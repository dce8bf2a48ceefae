namespace FireFormInterfaces.Forms2023
{
    /// <summary>
    /// A 2023 Form 1098, mortgage interest statement: the form type the 1098 printers accept.
    /// </summary>
    public interface I_1098
    {
    }
}
