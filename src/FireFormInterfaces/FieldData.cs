namespace FireFormInterfaces
{
    /// <summary>
    /// One value for the template field of the same name.
    /// </summary>
    public class FieldData
    {
        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// A separate copy, so renaming it leaves this field unchanged.
        /// </summary>
        public FieldData Clone()
        {
            return new FieldData { Name = Name, Value = Value };
        }
    }
}
