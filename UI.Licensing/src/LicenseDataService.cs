/*
 * Keeps the activation state that the wizard views bind to, builds the registration XML, and
 * stores the user's registration details in a local file. OnPrepareForActivation copies the serial
 * number into LicenseCode and puts the XML into RegistrationData. The remaining properties are set
 * by callers, and each raises a change notification. The static helpers share one file path:
 * WriteToDisk writes five lines with every character shifted up by 777, ReadFromDisk shifts them
 * back and reads them in the same order, and ClearInfoFromDisk deletes the file. GetBuildDateTime
 * decrypts a date stored in an attribute on the entry assembly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Xml;
using UI.BusinessLogic.ViewModels.Base;
using System.Composition;
using GARSALIA.Logging;
using System.Reflection;
using UI.BusinessLogic;
using System.IO;


namespace UI.Licensing
{
    [Export]
    [Shared]
    public class LicenseDataService : GarsaliaLightVmBase
    {
        /// <summary>
        /// This is one fixed location under the common application data folder. The relative part
        /// starts with a backslash because it is appended to the folder path without a separator.
        /// </summary>
        readonly static string _infoFile = string.Format("{0}{1}", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"\Vendor Software\SA2\Nalpeiron\userinfo.dat");
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LicenseDataService");

        string _licenseCode;
        string _registrationData;
        string _activationRequestCertificate;
        bool _isLicenseActivated;
        string _deactivationCode;

        /// <summary>
        /// Each setter returns early when the value is unchanged, so bindings are notified only on
        /// a real change.
        /// </summary>
        public string LicenseCode
        {
            get => _licenseCode;
            set
            {
                if (value == _licenseCode)
                    return;
                _licenseCode = value; RaisePropertyChanged("LicenseCode");
            }
        }

        public string RegistrationData
        {
            get => _registrationData;
            set
            {
                if (value == _registrationData)
                    return;

                _registrationData = value;
                RaisePropertyChanged("RegistrationData");
            }
        }

        public string ActivationRequestCertificate
        {
            get => _activationRequestCertificate;
            set
            {
                if (value == _activationRequestCertificate)
                    return;

                _activationRequestCertificate = value;
                RaisePropertyChanged("ActivationRequestCertificate");
            }
        }

        public bool IsLicenseActivated
        {
            get => _isLicenseActivated;
            set
            {
                if (value == _isLicenseActivated)
                    return;

                _isLicenseActivated = value; RaisePropertyChanged("IsLicenseActivated");
            }
        }

        public string DeactivationCode
        {
            get => _deactivationCode;
            set
            {
                if (value == _deactivationCode)
                    return;

                _deactivationCode = value;
                RaisePropertyChanged("DeactivationCode");
            }
        }

        /// <summary>
        /// Will seriously throw an exception if this did not bind correctly. This should be caught by the runtime.
        /// Get the build DateTime in UTC... The Datetime STRING was encrypted at build time.
        /// Push encrypted data to base 64 string into a custom attribute that is applied to our AppClass
        /// </summary>
        public static DateTime GetBuildDateTime()
        {
            // The version string and the metadata bytes both come from the entry assembly and are
            // passed together to DateCipher.DecryptDate.
            Assembly assembly = Assembly.GetEntryAssembly();

            string version = assembly.GetName().Version.ToString();

            string b64 = GetProductMetaData(assembly);

            logger.Debug(string.Format("Encrypted build date as a base64 string: {0}", b64));

            // FromBase64String throws a FormatException if the attribute text is not valid Base64,
            // and nothing here catches it.
            var encryptedBytes = Convert.FromBase64String(b64);

            logger.Debug(string.Format("Encrypted build date as bytes {0} with length {1} bytes.", BitConverter.ToString(encryptedBytes), encryptedBytes.Length));

            DateTime dt = UI.Licensing.Models.DateCipher.DecryptDate(encryptedBytes, version);
               
            return dt;
        }

        private static string GetProductMetaData(ICustomAttributeProvider assembly)
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(CustomMetaAttribute), false);

            string output = string.Empty;
            // With no CustomMetaAttribute the result is an empty string. When there are several,
            // only the first in the returned array is read.
            if (attributes.Length == 0)
                return output;

            //// Since there is only one of this kind of attribute, we just return the first as a CustomAttribute
            output = ((CustomMetaAttribute)attributes[0]).metaData;
            return output;
        }

        /// <summary>
        /// Called when a user requests activations and we have a valid registration response. 
        /// This method will update their saved data as well.
        /// </summary>
        public void OnPrepareForActivation(ILicenseData data)
        {
            // The manual activation step later passes this code to the licensing service together
            // with the activation response.
            LicenseCode = data.SerialNumber;

            // It is cleared first because the XML is appended with +=, so a second call replaces
            // the earlier registration data instead of extending it.
            RegistrationData = "";

            XmlDocument doc = CreateRegistrationFile(data);
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xw);
                    xw.Flush();

                    RegistrationData += doc.InnerXml;
                }
            }
        }

        private XmlDocument CreateRegistrationFile(ILicenseData data)
        {
            // This code has been verified to match the exact XML format needed.
            XmlDocument doc = new XmlDocument();
            XmlElement topElm = doc.CreateElement("clientinfo");
            doc.AppendChild(topElm);

            // The name is split on single spaces and only the first and last pieces are kept. For
            // example, "Ada King Lovelace" gives "Ada" and "Lovelace". A one-word name leaves
            // lastname empty, and a null name gives two empty elements.
            string[] names = (data.FullName == null ? "" : data.FullName).Split(new string[] { " " }, StringSplitOptions.None);

            string firstName = "";
            string lastName = "";
            if (names.Length > 0)
                firstName = names[0];
            if (names.Length > 1)
                lastName = names[names.Length - 1];

            XmlElement elm1 = doc.CreateElement("firstname");
            // Values are HTML-encoded before becoming InnerText, and InnerText is escaped again
            // when written. So "&" ends up as the node text "&amp;".
            elm1.InnerText = HttpUtility.HtmlEncode(firstName);
            topElm.AppendChild(elm1);

            XmlElement elm2 = doc.CreateElement("lastname");
            elm2.InnerText = HttpUtility.HtmlEncode(lastName);
            topElm.AppendChild(elm2);

            // The serial number is not written into this XML; only the names, company, email and
            // telephone are.
            XmlElement elm3 = doc.CreateElement("company");
            elm3.InnerText = HttpUtility.HtmlEncode(data.Company); ;
            topElm.AppendChild(elm3);

            XmlElement elm4 = doc.CreateElement("email");
            elm4.InnerText = HttpUtility.HtmlEncode(data.Email); ;
            topElm.AppendChild(elm4);

            XmlElement elm5 = doc.CreateElement("telephone");
            elm5.InnerText = HttpUtility.HtmlEncode(data.Phone); ;
            topElm.AppendChild(elm5);

            return doc;
        }

        /// <summary>
        /// Dirc file write operation used to save the users info to disk.
        /// </summary>
        public static void WriteToDisk(ILicenseData data)
        {
            try
            {
                var sw = new StringWriter();
                // Null fields become empty lines, so the file always holds five lines in the fixed
                // order that ReadFromDisk relies on.
                sw.WriteLine(data.FullName ?? "");
                sw.WriteLine(data.Company ?? "");
                sw.WriteLine(data.Email ?? "");
                sw.WriteLine(data.Phone ?? "");
                sw.WriteLine(data.SerialNumber ?? "");

                // Any failure, such as a missing folder or no write access, is silently ignored.
                File.WriteAllText(_infoFile, Obfuscate(sw.ToString(), 777));
            }
            catch
            {

            }
        }

        public static void ReadFromDisk(ILicenseData data)
        {
            try
            {
                if(File.Exists(_infoFile))
                {
                    var p = File.ReadAllText(_infoFile);

                    // Shifting by -777 undoes the +777 applied by WriteToDisk. If the file has
                    // fewer lines, the fields after the last one are set to null.
                    StringReader sr = new StringReader(Obfuscate(p, -777));

                    data.FullName = sr.ReadLine();
                    data.Company = sr.ReadLine();
                    data.Email = sr.ReadLine();
                    data.Phone = sr.ReadLine();
                    data.SerialNumber = sr.ReadLine();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unlike the read and write helpers, this one does not catch exceptions from deleting the
        /// file, so they reach the caller.
        /// </summary>
        public static void ClearInfoFromDisk()
        {
            if(File.Exists(_infoFile))
            {
                File.Delete(_infoFile);
            }
        }

        /// <summary>
        /// Shifts each UTF-16 code unit by shift and wraps around by char.MaxValue. With shift 777,
        /// code 65 becomes 842, and code 65000 gives 65777, which is above 65535, so it becomes
        /// 242. Shifting 242 by -777 gives -535, which is below 0, so it becomes 65000 again.
        /// </summary>
        static string Obfuscate(string source, int shift)
        {
            int max = Convert.ToInt32(char.MaxValue);
            int min = Convert.ToInt32(char.MinValue);
            char[] buffer = source.ToCharArray();
            for (int i = 0; i < buffer.Length; i++)
            {
                int shifted = Convert.ToInt32(buffer[i]) + shift;
                if (shifted > max)
                {
                    shifted -= max;
                }
                else if (shifted < min)
                {
                    shifted += max;
                }
                buffer[i] = Convert.ToChar(shifted);
            }
            return new string(buffer);
        }
    }
}
