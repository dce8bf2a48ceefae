using System;
using System.Collections.Generic;
using System.Globalization;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormData.Forms2023
{
    /// <summary>
    /// The boxes of one 2023 Form 1098, mortgage interest statement.
    /// </summary>
    public class _1098 : I_1098
    {
        public string LenderName { get; set; }
        public string LenderAddress { get; set; }
        public string LenderTIN { get; set; }
        public string BorrowerTIN { get; set; }
        public string BorrowerName { get; set; }
        public string BorrowerAddress { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>Box 1: mortgage interest received from the borrower.</summary>
        public decimal? MortgageInterest { get; set; }
        /// <summary>Box 2: outstanding mortgage principal.</summary>
        public decimal? OutstandingPrincipal { get; set; }
        /// <summary>Box 3: mortgage origination date.</summary>
        public DateTime? OriginationDate { get; set; }
        /// <summary>Box 4: refund of overpaid interest.</summary>
        public decimal? RefundOfOverpaidInterest { get; set; }
        /// <summary>Box 5: mortgage insurance premiums.</summary>
        public decimal? MortgageInsurancePremiums { get; set; }
        /// <summary>Box 6: points paid on purchase of principal residence.</summary>
        public decimal? PointsPaid { get; set; }
        /// <summary>Box 7: the property's address is the borrower's address.</summary>
        public bool PropertyAddressSameAsBorrower { get; set; }
        /// <summary>Box 8: address or description of the property securing the mortgage.</summary>
        public string PropertyAddress { get; set; }
        /// <summary>Box 9: number of properties securing the mortgage.</summary>
        public int? NumberOfProperties { get; set; }
        /// <summary>Box 10: other.</summary>
        public string Other { get; set; }
        /// <summary>Box 11: mortgage acquisition date.</summary>
        public DateTime? AcquisitionDate { get; set; }

        /// <summary>
        /// One field per box. Each name ends in '#', so the printer appends the slot number that
        /// the template field carries.
        /// </summary>
        public List<FieldData> ToFieldData()
        {
            return new List<FieldData>
            {
                Field("LenderName#", LenderName),
                Field("LenderAddress#", LenderAddress),
                Field("LenderTIN#", LenderTIN),
                Field("BorrowerTIN#", BorrowerTIN),
                Field("BorrowerName#", BorrowerName),
                Field("BorrowerAddress#", BorrowerAddress),
                Field("AccountNumber#", AccountNumber),
                Field("Box1#", Amount(MortgageInterest)),
                Field("Box2#", Amount(OutstandingPrincipal)),
                Field("Box3#", Date(OriginationDate)),
                Field("Box4#", Amount(RefundOfOverpaidInterest)),
                Field("Box5#", Amount(MortgageInsurancePremiums)),
                Field("Box6#", Amount(PointsPaid)),
                Field("Box7#", PropertyAddressSameAsBorrower ? "X" : ""),
                Field("Box8#", PropertyAddress),
                Field("Box9#", NumberOfProperties?.ToString(CultureInfo.InvariantCulture)),
                Field("Box10#", Other),
                Field("Box11#", Date(AcquisitionDate))
            };
        }

        private static FieldData Field(string name, string value)
        {
            return new FieldData { Name = name, Value = value ?? "" };
        }

        private static string Amount(decimal? value)
        {
            return value?.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Date(DateTime? value)
        {
            return value?.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }
    }
}
