// Stand-in for Aspose.Words (paid, not to use here): only what src/ calls, written from the callers. No job of this
// program's configuration (Office 365 source, delete job) reaches it, so every member is compile-only: methods throw
// NotSupportedException naming the member, constructors are empty. License.SetLicense is named at start-up
// (Wizard.MessageStatus.cs ReadEncodedLicenceRead) but never reached: the placeholder key there is not base64, so
// Convert.FromBase64String throws first, and the caller catches either way.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public License() { }
        public void SetLicense(Stream stream) => throw new NotSupportedException("License.SetLicense");
    }

    public class Document
    {
        public Document(string fileName) { }
        public SaveOutputParameters Save(string fileName, SaveFormat saveFormat) => throw new NotSupportedException("Document.Save");
    }

    public class SaveOutputParameters { }

    public enum SaveFormat { Doc, Rtf }
}

namespace Aspose.Words.Saving
{
    // Wizard.cs imports this namespace and uses nothing from it; a namespace exists in an assembly only through a
    // type, so this internal placeholder is all it holds.
    internal static class NamespacePlaceholder { }
}
