/*
 * Fills in a missing IK rating, appliance class and IP design category for each luminaire, using
 * rows from LS_AttributeValues. FixIssue opens the database and calls InitRequiredData, which
 * loads the attribute rows and the design category list into fields once. It then reads every
 * luminaire row, fetches its article through the file cache and runs the three Fix methods on it.
 * An article is saved only when at least one Fix method reports a change. The GetLS methods scan
 * the whole attribute table for each article, swallow conversion errors and fall back to null or
 * empty when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Structure;
using StructureEnums;

namespace Structure.FixTools;

internal class LUMsearchInfoToStructureFixer : IIssueFixer
{
	private DBA _dba;

	private List<DesignCategory> _designCategoryList;

	private DataTable _lsAttributesTable;

	private string _pathToDatabase;

	[Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
	public void FixIssue(string pathToDatabaseToUpdate)
	{
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
		{
			return;
		}
		_pathToDatabase = pathToDatabaseToUpdate;
		_dba = new DBA(_pathToDatabase, syncWithDatafile: false);
		_dba.OpenDBConnection();
		// Every fix reads _lsAttributesTable, so the method stops here without changes when that
		// table failed to load or has no rows.
		if (!InitRequiredData())
		{
			return;
		}
		using DataTable luminaireTable = _dba.GetLuminaireTable(forceRefresh: false);
		foreach (DataRow row in luminaireTable.Rows)
		{
			// Column 0 of the luminaire table is taken as the article ID, and the cast throws
			// unless the value is boxed as an int.
			int articleId = (int)row[0];
			Article article = _dba.GetLuminaireUsingFileCache(articleId);
			// All three fixes are assigned to flags before the check, so each one always runs and
			// one save can carry several filled fields.
			bool flag = FixIKRating(article);
			bool flag2 = FixApplianceClass(article);
			bool flag3 = FixIPRating(article);
			if (flag || flag2 || flag3)
			{
				_dba.SaveSimpleLuminaire(article, forceRefresh: false);
			}
		}
	}

	public bool UpdateRequired()
	{
		if (!Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.2.1"))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Loads the two shared fields that the Fix methods depend on. It returns false on any
	/// exception or when the attribute query yields no rows.
	/// </summary>
	private bool InitRequiredData()
	{
		try
		{
			string text = "SELECT * FROM LS_AttributeValues;";
			_lsAttributesTable = _dba.ExecuteDBQuery(text, null, true);
			_designCategoryList = _dba.GetDesignCategoryList(2);
			DataRowCollection rows = _lsAttributesTable?.Rows;
			if (rows == null || rows.Count <= 0)
			{
				return false;
			}
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Articles that already have a category with NodeSubType 25 are left alone. Otherwise the
	/// combined attribute string picks a DCIP category to add.
	/// </summary>
	private bool FixIPRating(Article article)
	{
		if (ArticleHasIPValues(article))
		{
			return false;
		}
		string lSIPValue = GetLSIPValue(article);
		if (lSIPValue == null)
		{
			return false;
		}
		return SetIPValuesForArticle(article, lSIPValue);
	}

	/// <summary>
	/// Reports true whenever the lookup completes without throwing, whether or not a category was
	/// added, so the caller saves the article in both cases.
	/// </summary>
	private bool SetIPValuesForArticle(Article article, string lsIpValues)
	{
		try
		{
			if (GetSearchCriterion("DCIP", lsIpValues, out var category))
			{
				article.DesignCategories.Add(category);
			}
		}
		catch
		{
			return false;
		}
		return true;
	}

	private bool ArticleHasIPValues(Article article)
	{
		if (article.DesignCategories == null || article.DesignCategories.Count <= 0)
		{
			return false;
		}
		foreach (DesignCategory designCategory in article.DesignCategories)
		{
			if (designCategory.NodeSubType.Equals(25))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Enum.Parse throws on an unknown criterion name. The method returns the first category of
	/// that subtype whose language info has Content equal to criterionValue ignoring case,
	/// InformationTypeID 10 and DialDefined 1. The matched object is the one held in
	/// _designCategoryList, so LinkOnly is set on the shared instance.
	/// </summary>
	private bool GetSearchCriterion(string criterionName, string criterionValue, out DesignCategory category)
	{
		NodeSubTypes nodeSubTypes = (NodeSubTypes)Enum.Parse(typeof(NodeSubTypes), criterionName, ignoreCase: true);
		category = null;
		foreach (DesignCategory designCategory in _designCategoryList)
		{
			if (designCategory.NodeSubType != (int)nodeSubTypes)
			{
				continue;
			}
			foreach (LanguageDependentInformation langDepInfo in designCategory.LangDepInfos)
			{
				if (string.Equals(langDepInfo.Content, criterionValue, StringComparison.InvariantCultureIgnoreCase) && langDepInfo.InformationTypeID == 10 && langDepInfo.DialDefined == 1)
				{
					category = designCategory;
					category.LinkOnly = true;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Concatenates the SingleValue of attribute 1034 and then 1035 (for example 6 and 5 give "65")
	/// and returns null if either is absent. A later row overwrites an earlier one, and a
	/// conversion error ends the scan with whatever was found so far.
	/// </summary>
	private string GetLSIPValue(Article article)
	{
		int num = -1;
		int num2 = -1;
		try
		{
			foreach (DataRow row in _lsAttributesTable.Rows)
			{
				if (Convert.ToInt32(row["ArticleNodeID"]) == article.ID)
				{
					if (Convert.ToInt32(row["AttributeID"]) == 1034)
					{
						num = Convert.ToInt32(row["SingleValue"]);
					}
					if (Convert.ToInt32(row["AttributeID"]) == 1035)
					{
						num2 = Convert.ToInt32(row["SingleValue"]);
					}
				}
			}
		}
		catch
		{
		}
		if (num != -1 && num2 != -1)
		{
			return num.ToString() + num2;
		}
		return null;
	}

	/// <summary>
	/// Returns the label for the first row of this article whose AttributeID appears in the switch.
	/// Rows with other IDs are skipped, and the result is empty when nothing matches or a row fails
	/// to convert.
	/// </summary>
	private string GetLSIKValue(Article article)
	{
		string result = string.Empty;
		try
		{
			foreach (DataRow row in _lsAttributesTable.Rows)
			{
				if (Convert.ToInt32(row["ArticleNodeID"]) != article.ID || Convert.ToInt32(row["ArticleNodeID"]) != article.ID)
				{
					continue;
				}
				switch (Convert.ToInt32(row["AttributeID"]))
				{
				case 962:
					return "IK00";
				case 953:
					return "IK01";
				case 955:
					return "IK02";
				case 954:
					return "IK03";
				case 956:
					return "IK04";
				case 957:
					return "IK05";
				case 958:
					return "IK06";
				case 959:
					return "IK07";
				case 960:
					return "IK08";
				case 961:
					return "IK09";
				case 963:
					return "IK10";
				}
			}
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Writes ApplianceClass only when it is null or empty, and returns true only if a value was
	/// actually written.
	/// </summary>
	private bool FixApplianceClass(Article article)
	{
		if (!string.IsNullOrEmpty(article.ApplianceClass))
		{
			return false;
		}
		string lSApplianceClassValue = GetLSApplianceClassValue(article);
		if (!string.IsNullOrEmpty(lSApplianceClassValue))
		{
			article.ApplianceClass = lSApplianceClassValue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps the first matching attribute ID of the article to a class digit, for example 858 gives
	/// "2". Returns empty when none matches or a conversion throws.
	/// </summary>
	private string GetLSApplianceClassValue(Article article)
	{
		try
		{
			foreach (DataRow row in _lsAttributesTable.Rows)
			{
				if (Convert.ToInt32(row["ArticleNodeID"]) != article.ID)
				{
					continue;
				}
				switch (Convert.ToInt32(row["AttributeID"]))
				{
				case 857:
					return "3";
				case 858:
					return "2";
				case 859:
					return "0";
				case 860:
					return "1";
				}
			}
		}
		catch
		{
		}
		return string.Empty;
	}

	/// <summary>
	/// Same pattern as FixApplianceClass: an existing IK rating is kept and true means a value was
	/// written.
	/// </summary>
	private bool FixIKRating(Article article)
	{
		if (!string.IsNullOrEmpty(article.IkRating))
		{
			return false;
		}
		string lSIKValue = GetLSIKValue(article);
		if (!string.IsNullOrEmpty(lSIKValue))
		{
			article.IkRating = lSIKValue;
			return true;
		}
		return false;
	}
}
