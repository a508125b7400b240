/*
 * Stores a manufacturer's data on the inherited file, info and language-dependent info lists.
 * Images live in the inherited m_Files list. They all share the CompanyLogo file category and are
 * told apart by node subtype (BinaryData for the logo, Screenshot to Screenshot5 for the five
 * pictures) and by language id. Text fields such as name, address, contact numbers and release
 * note are dial-defined language-dependent strings. Each is keyed by a LanguageDependentInfoTypes
 * value and is read and written through the base class helpers. InternalName is a dial-defined
 * info value instead.
 */
using System;

namespace Structure
{
	#region ManufacturerInfo

	/// <summary>
	/// Stores information about manufacturers
	/// </summary>
	[Serializable]
	public class ManufacturerInfo : BasicFilesObject
	{
		#region c'tor

		/// <summary>
		/// Sets the node type and subtype at construction, so callers do not set them.
		/// </summary>
		public ManufacturerInfo()
		{
			NodeType = (int)StructureEnums.NodeTypes.Manufacturer;
			NodeSubType = (int)StructureEnums.NodeSubTypesManufacturer.Default;
		}

		#endregion

		#region Internal Name

		/// <summary>
		/// Gets or sets the InternalName which is normally the same for "Manufacturer" names in spelling 
		/// and possibly different in the Case of Chars which are written big, like "E" or "A".
		/// The InternalName is normally used for unsorted selectors.
		/// </summary>
		public string InternalName
		{
            // Reads the dial-defined InternalName info and passes String.Empty as the default
            // value.
            get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.InternalName, String.Empty); }
            set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.InternalName, value); }
		}
		#endregion

		#region Logo

		/// <summary>
		/// Linear scan that returns the first non-null file with the CompanyLogo category, the
		/// BinaryData subtype and the requested language, or null if none matches. With logos for
		/// languages 0 and 1 and langID 1, the second one is returned.
		/// </summary>
		public File GetLogo(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.BinaryData &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Overwrites every file that GetLogo's test would match for langID, or appends the file if
		/// none matched. The file's own properties are not set here, so GetLogo finds an appended
		/// file only if its FileCategory, NodeSubType and LanguageID already match.
		/// </summary>
		public void SetLogo(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.BinaryData &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		#endregion

		#region Picture1

		/// <summary>
		/// Same lookup as GetLogo but for the Screenshot subtype. The logo and all five pictures
		/// share the CompanyLogo category, so only the subtype separates them.
		/// </summary>
		public File GetPicture(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}

		#endregion

		#region Picture2
		
		/// <summary>
		/// Looks up the Screenshot2 subtype in the requested language and returns the first match
		/// or null.
		/// </summary>
		public File GetPicture2(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot2 &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}

		#endregion

		#region Picture3
		
		/// <summary>
		/// Same lookup for the Screenshot3 subtype.
		/// </summary>
		public File GetPicture3(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot3 &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}
		#endregion

		#region Picture4
		
		/// <summary>
		/// Same lookup for the Screenshot4 subtype.
		/// </summary>
		public File GetPicture4(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot4 &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}
		#endregion

		#region Picture5

		/// <summary>
		/// Same lookup for the Screenshot5 subtype.
		/// </summary>
		public File GetPicture5(int langID)
		{
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot5 &&
					m_Files[i].LanguageID == langID)
				{
					return m_Files[i];
				}
			}
			return null;
		}
		#endregion

		#region Mutator methods
		/// <summary>
		/// Replace-or-append for the Screenshot subtype, as in SetLogo: every matching entry for
		/// langID is overwritten, and the file is added at the end only when none matched.
		/// </summary>
		public void SetPicture(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		/// <summary>
		/// Replace-or-append for Screenshot2. The appended file must already carry the CompanyLogo
		/// category, the Screenshot2 subtype and langID for GetPicture2 to find it.
		/// </summary>
		public void SetPicture2(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot2 &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		/// <summary>
		/// Replace-or-append for the Screenshot3 subtype, with the same matching rules.
		/// </summary>
		public void SetPicture3(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot3 &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		/// <summary>
		/// Replace-or-append for the Screenshot4 subtype, with the same matching rules.
		/// </summary>
		public void SetPicture4(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot4 &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		/// <summary>
		/// Replace-or-append for the Screenshot5 subtype, with the same matching rules.
		/// </summary>
		public void SetPicture5(int langID, File file)
		{
			bool bAlreadyContains = false;
			for (int i = 0; i < m_Files.Count; ++i)
			{
				if (m_Files[i] != null &&
					(int)m_Files[i].FileCategory == (int)StructureEnums.FileCategories.CompanyLogo &&
					(int)m_Files[i].NodeSubType == (int)StructureEnums.NodeSubTypesFile.Screenshot5 &&
					m_Files[i].LanguageID == langID)
				{
					m_Files[i] = file;
					bAlreadyContains = true;
				}
			}
			if (!bAlreadyContains)
			{
				m_Files.Add(file);
			}
		}
		#endregion

		#region Adress

		/// <summary>
		/// Stores the address as the dial-defined LDI string of type Address for langID. The text
		/// accessors below follow the same pattern, each with its own type.
		/// </summary>
		public void SetAdress(int langID, string address)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Address,
				langID,
				address);
		}

		public string GetAdress(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Address,
				langID);
		}

		#endregion

		#region Name

		public string GetName(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Name,
				langID);
		}

		public void SetName(int langID, string name)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Name,
				langID,
				name);
		}
		#endregion

		#region Database Version

		/// <summary>
		/// The database version is a per-language VersionNo LDI string, not a single value.
		/// </summary>
		public string GetDBVersion(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.VersionNo,
				langID);
		}

		public void SetDBVersion(int langID, string databaseVersion)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.VersionNo,
				langID,
				databaseVersion);
		}
		#endregion

		#region Description

		public string GetDescription(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Description,
				langID);
		}

		public void SetDescription(int langID, string description)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.Description,
				langID,
				description);
		}
		#endregion

		#region Email Adress

		/// <summary>
		/// EmailAddress and EMailAddress2 are separate LDI types, so the two addresses are stored
		/// independently for each language.
		/// </summary>
		public string GetEmailAdress(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.EmailAddress,
				langID);
		}

		public void SetEmailAdress(int langID, string emailAdress)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.EmailAddress,
				langID,
				emailAdress);
		}
		#endregion

		#region Email Adress 2

		public string GetEmailAdress2(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.EMailAddress2,
				langID);
		}

		public void SetEmailAdress2(int langID, string emailAdress)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.EMailAddress2,
				langID,
				emailAdress);
		}
		#endregion

        #region Phone number

        /// <summary>
        /// Phone, Phone2, Mobile and Mobile2 each have their own LDI type, so each number is kept
        /// per language independently of the others.
        /// </summary>
        public string GetPhoneNumber(int langID)
        {
            return GetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Phone,
                langID);
        }

        public void SetPhoneNumber(int langID, string emailAdress)
        {
            SetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Phone,
                langID,
                emailAdress);
        }
        #endregion

        #region Phone number 2

        public string GetPhoneNumber2(int langID)
        {
            return GetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Phone2,
                langID);
        }

        public void SetPhoneNumber2(int langID, string emailAdress)
        {
            SetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Phone2,
                langID,
                emailAdress);
        }
        #endregion

        #region Mobile number

        public string GetMobileNumber(int langID)
        {
            return GetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Mobile,
                langID);
        }

        public void SetMobileNumber(int langID, string emailAdress)
        {
            SetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Mobile,
                langID,
                emailAdress);
        }
        #endregion

        #region Mobile number 2

        public string GetMobileNumber2(int langID)
        {
            return GetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Mobile2,
                langID);
        }

        public void SetMobileNumber2(int langID, string emailAdress)
        {
            SetDialDefinedLDIString(
                StructureEnums.LanguageDependentInfoTypes.Mobile2,
                langID,
                emailAdress);
        }
        #endregion

        #region URL

        /// <summary>
        /// Reads the URL LDI string for langID.
        /// </summary>
        public string GetURL(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.URL,
				langID);
		}

		public void SetURL(int langID, string url)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.URL,
				langID,
				url);
		}
		#endregion

		#region Releasenote

		/// <summary>
		/// Reads the ReleaseNote LDI string for langID.
		/// </summary>
		public string GetReleaseNote(int langID)
		{
			return GetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.ReleaseNote,
				langID);
		}

		public void SetReleaseNote(int langID, string text)
		{
			SetDialDefinedLDIString(
				StructureEnums.LanguageDependentInfoTypes.ReleaseNote,
				langID,
				text);
		}
		#endregion
	}
	#endregion
}
