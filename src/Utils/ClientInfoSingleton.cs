using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace Ixvira.SmartRevit.Utils
{
    /// <summary>
    /// The client's details, edited by the client-info forms and sent with trial requests and
    /// activations. Name, Company and a well-formed Email are required; Phone and Country are
    /// optional. The details are kept per user in %APPDATA%\Ixvira\SmartRevit\ClientInfo.xml,
    /// read once when the class is first used and written by Persist.
    /// WPF binds to these static properties through StaticPropertyChanged.
    /// </summary>
    public static class ClientInfoSingleton
    {
        private static string name = String.Empty;
        private static string company = String.Empty;
        private static string email = String.Empty;
        private static string phone = String.Empty;
        private static string country = String.Empty;
        private static bool supressErrors = true;

        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Raised with the name of the changed property; an empty name means all of them.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        static ClientInfoSingleton()
        {
            try
            {
                ClientInfoData data = XmlSerializerUtils.DeserializeXmlFromPath(typeof(ClientInfoData), GetFilePath()) as ClientInfoData;
                if (data != null)
                {
                    name = data.Name ?? String.Empty;
                    company = data.Company ?? String.Empty;
                    email = data.Email ?? String.Empty;
                    phone = data.Phone ?? String.Empty;
                    country = data.Country ?? String.Empty;
                }
            }
            catch
            {
            }
        }

        public static string Name
        {
            get { return name; }
            set { name = value ?? String.Empty; OnDetailChanged("Name"); }
        }

        public static string Company
        {
            get { return company; }
            set { company = value ?? String.Empty; OnDetailChanged("Company"); }
        }

        public static string Email
        {
            get { return email; }
            set { email = value ?? String.Empty; OnDetailChanged("Email"); }
        }

        public static string Phone
        {
            get { return phone; }
            set { phone = value ?? String.Empty; OnDetailChanged("Phone"); }
        }

        public static string Country
        {
            get { return country; }
            set { country = value ?? String.Empty; OnDetailChanged("Country"); }
        }

        /// <summary>
        /// While true (the default) ErrorMessage stays empty, so a form opens without error text.
        /// The forms set it to false when the user submits.
        /// </summary>
        public static bool SupressErrors
        {
            get { return supressErrors; }
            set { supressErrors = value; OnPropertyChanged("SupressErrors"); OnPropertyChanged("ErrorMessage"); }
        }

        /// <summary>
        /// One localized line per missing or invalid detail; empty while SupressErrors is true or
        /// when nothing is wrong.
        /// </summary>
        public static string ErrorMessage
        {
            get
            {
                if (SupressErrors)
                {
                    return String.Empty;
                }
                return String.Join("\n", GetErrors());
            }
        }

        /// <summary>
        /// Checks the details whatever SupressErrors says.
        /// </summary>
        public static bool HasErrors()
        {
            return GetErrors().Count > 0;
        }

        /// <summary>
        /// Writes the current details to the user's ClientInfo.xml. A failed write is ignored;
        /// the details stay in memory.
        /// </summary>
        public static void Persist()
        {
            try
            {
                string path = GetFilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                ClientInfoData data = new ClientInfoData
                {
                    Name = name,
                    Company = company,
                    Email = email,
                    Phone = phone,
                    Country = country
                };
                XmlSerializerUtils.SerializeXml(data, path);
            }
            catch
            {
            }
        }

        public static void OnPropertyChanged(string propertyName)
        {
            EventHandler<PropertyChangedEventArgs> handler = StaticPropertyChanged;
            if (handler != null)
            {
                handler(null, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static void OnDetailChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
            // The error text depends on every detail.
            OnPropertyChanged("ErrorMessage");
        }

        private static List<string> GetErrors()
        {
            List<string> errors = new List<string>();
            if (String.IsNullOrWhiteSpace(name))
            {
                errors.Add(Ac.Mui.Localization.GetString("messageClientInfoNameRequired", "Name is required."));
            }
            if (String.IsNullOrWhiteSpace(company))
            {
                errors.Add(Ac.Mui.Localization.GetString("messageClientInfoCompanyRequired", "Company is required."));
            }
            if (String.IsNullOrWhiteSpace(email))
            {
                errors.Add(Ac.Mui.Localization.GetString("messageClientInfoEmailRequired", "E-mail is required."));
            }
            else if (!emailPattern.IsMatch(email.Trim()))
            {
                errors.Add(Ac.Mui.Localization.GetString("messageClientInfoEmailInvalid", "E-mail address is not valid."));
            }
            return errors;
        }

        /// <summary>
        /// %APPDATA%\Ixvira\SmartRevit\ClientInfo.xml.
        /// </summary>
        private static string GetFilePath()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            return Path.Combine(Path.Combine(Path.Combine(appData, "Ixvira"), "SmartRevit"), "ClientInfo.xml");
        }
    }

    /// <summary>
    /// The stored form of the client details (ClientInfo.xml). Public only because
    /// XmlSerializer needs it.
    /// </summary>
    public class ClientInfoData
    {
        public string Name { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Country { get; set; }
    }
}
