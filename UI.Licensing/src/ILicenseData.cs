using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace UI.Licensing
{
    /// <summary>
    /// Does double duty as a model for the UserInfoView dialog
    /// </summary>
    public interface ILicenseData
    {
        /// <summary>
        /// Gets or sets full name of the user and/or contact
        /// </summary>
        string FullName { get; set; }

        /// <summary>
        /// Gets or sets company name of the user and/or contact
        /// </summary>
        string Company { get; set; }

        /// <summary>
        /// Gets or sets email of the user and/or contact, for automated emailing of certificates
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// Gets or sets phone number of the user and/or contact
        /// </summary>
        string Phone { get; set; }

        /// <summary>
        /// Gets or sets code that was available from the purchase email
        /// </summary>
        string SerialNumber { get; set; }
    }
}
