// Stand-in for Aspose.Email's MapiContact and Contact: a contact of the plain stand-in store,
// saved for real as vCard 3.0 text.
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace Aspose.Email.Mapi
{
    public enum ContactSaveFormat
    {
        VCard
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; internal set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string MobileTelephoneNumber { get; internal set; }

        public string HomeTelephoneNumber { get; internal set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; internal set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; internal set; }

        public string Title { get; internal set; }
    }

    public class MapiContact : IMapiMessageItem
    {
        /// <summary>
        /// The constructor is internal here, while Aspose.Email's MapiContact has public
        /// constructors.
        /// </summary>
        internal MapiContact(string displayName, string mobileTelephoneNumber, string homeTelephoneNumber, string emailAddress, string companyName, string title)
        {
            NameInfo.DisplayName = displayName;
            Telephones.MobileTelephoneNumber = mobileTelephoneNumber;
            Telephones.HomeTelephoneNumber = homeTelephoneNumber;
            ElectronicAddresses.Email1.EmailAddress = emailAddress;
            ProfessionalInfo.CompanyName = companyName;
            ProfessionalInfo.Title = title;
        }

        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();

        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();

        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();

        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();

        /// <summary>
        /// The format argument is ignored here, and vCard text is always written.
        /// </summary>
        public void Save(string path, ContactSaveFormat format)
        {
            StringBuilder card = new StringBuilder("BEGIN:VCARD\r\nVERSION:3.0\r\n");
            card.Append("N:;" + Escape(NameInfo.DisplayName) + ";;;\r\n");
            card.Append("FN:" + Escape(NameInfo.DisplayName) + "\r\n");
            card.Append("TEL;TYPE=CELL:" + Escape(Telephones.MobileTelephoneNumber) + "\r\n");
            card.Append("TEL;TYPE=HOME:" + Escape(Telephones.HomeTelephoneNumber) + "\r\n");
            card.Append("EMAIL;TYPE=INTERNET:" + Escape(ElectronicAddresses.Email1.EmailAddress) + "\r\n");
            card.Append("END:VCARD\r\n");
            File.WriteAllText(path, card.ToString());
        }

        internal static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        internal XElement ToElement()
        {
            return new XElement("Message", new XAttribute("MessageClass", "IPM.Contact"),
                new XAttribute("DisplayName", NameInfo.DisplayName),
                new XAttribute("MobileTelephoneNumber", Telephones.MobileTelephoneNumber),
                new XAttribute("HomeTelephoneNumber", Telephones.HomeTelephoneNumber),
                new XAttribute("EmailAddress", ElectronicAddresses.Email1.EmailAddress),
                new XAttribute("CompanyName", ProfessionalInfo.CompanyName),
                new XAttribute("Title", ProfessionalInfo.Title));
        }
    }
}

namespace Aspose.Email.PersonalInfo
{
    public class Contact
    {
        internal readonly Mapi.MapiContact mapiContact;

        private Contact(Mapi.MapiContact mapiContact)
        {
            this.mapiContact = mapiContact;
        }

        public static explicit operator Contact(Mapi.MapiContact mapiContact)
        {
            return new Contact(mapiContact);
        }
    }
}
