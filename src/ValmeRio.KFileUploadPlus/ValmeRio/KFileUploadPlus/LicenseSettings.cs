using System;
using System.Security.Cryptography;
using System.Text;

internal sealed partial class LicenseSettings {
    // Methods
    internal LicenseEdition GetEdition() {
        return this.license.Edition;
    }

    internal string GetLicenseKey() {
        return this.license.LicenseKey;
    }

    /// <summary>
    /// The licence information: product, edition, expiry date, trial days and notes.
    /// </summary>
    internal string HV() {
        return "Product: " + this.license.ProductName
            + "; Edition: " + this.license.Edition
            + "; Expiry date: " + this.license.ExpiryDate.ToString("yyyy-MM-dd")
            + "; Trial days: " + this.license.TrialDays
            + "; Notes: " + this.license.Notes;
    }

    /// <summary>
    /// Code of a text: its upper-case SHA-1 digest in hexadecimal.
    /// </summary>
    internal string az(string text) {
        using (SHA1 sha1 = SHA1.Create()) {
            return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
        }
    }
}
