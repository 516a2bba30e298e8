/*
 * Holds the five registration fields a user enters. Each field is marked required with its own
 * message, so data-annotation validation rejects any that is left empty.
 */
using System.ComponentModel.DataAnnotations;

namespace UI.Licensing
{
    public class LicenseData : ILicenseData
    {
        [Required(ErrorMessage = @"Full name must be provided.")]
        public string FullName { get; set; }

        [Required(ErrorMessage = "Company must be provided.")]
        public string Company { get; set; }

        [Required(ErrorMessage = "Email address must be provided.")]
        public string Email { get; set; }

        [Required(ErrorMessage = "Phone number must be provided.")]
        public string Phone { get; set; }

        [Required(ErrorMessage = "Serial number must be provided.")]
        public string SerialNumber { get; set; }
    }
}
