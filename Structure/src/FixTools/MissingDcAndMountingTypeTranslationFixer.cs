/*
 * Copies translations from a template database into the productive one for design criteria of
 * eight DC subtypes and for mounting types, and adds two DCShape nodes when they are absent.
 * FixIssue opens both databases and runs SyncDesignCriteria once per subtype. It then checks the
 * criteria of subtype 23 for DxID 6 and 7 and creates any that are missing. Finally it matches
 * mounting types by Tag and replaces their texts with the template's, then closes both
 * connections. TakeoverTranslations is the shared step that every path uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Dial.Data.OleDatabases;
using Structure;
using StructureEnums;

namespace Structure.FixTools;

internal class MissingDcAndMountingTypeTranslationFixer : IIssueFixer
{
	private readonly string _pathToTemplateDatabase;

	/// <summary>
	/// The template path is only stored here, and FixIssue opens it without checking that the file
	/// exists.
	/// </summary>
	public MissingDcAndMountingTypeTranslationFixer(string pathToTemplateDatabase)
	{
		_pathToTemplateDatabase = pathToTemplateDatabase;
	}

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
		{
			return;
		}
		DBA productiveDba = new DBA(pathToDatabaseToUpdate, syncWithDatafile: false);
		productiveDba.OpenDBConnection();
		DBA templateDba = new DBA(_pathToTemplateDatabase, syncWithDatafile: false);
		templateDba.OpenDBConnection();
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCApplication);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCCertification);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCDaylighting);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCEnergyEfficiency);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCShape);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCIK);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCIP);
		SyncDesignCriteria(productiveDba, templateDba, NodeSubTypes.DCPowerSupply);
		// Subtype 23 is the same value AddNewDcShape passes to CreateNewNode. A DxID missing from
		// this list triggers creating it from template record 547 or 548.
		List<DesignCategory> searchCriteriaList = productiveDba.GetSearchCriteriaList(0, 23);
		if (searchCriteriaList.All((DesignCategory x) => x.DxID != 6))
		{
			AddNewDcShape(productiveDba, templateDba, 547, 6);
		}
		if (searchCriteriaList.All((DesignCategory x) => x.DxID != 7))
		{
			AddNewDcShape(productiveDba, templateDba, 548, 7);
		}
		List<Item> mountingTypeList = productiveDba.GetMountingTypeList();
		List<Item> mountingTypeList2 = templateDba.GetMountingTypeList();
		foreach (Item productiveMountingType in mountingTypeList)
		{
			// Uses the first template item with an equal Tag. Productive mounting types with no
			// template counterpart keep their texts.
			Item item = mountingTypeList2.FirstOrDefault((Item x) => x.Tag.Equals(productiveMountingType.Tag));
			if (item != null)
			{
				LanguageDependentInformation fullLdi = GetFullLdi(productiveDba, productiveMountingType.Key);
				LanguageDependentInformation fullLdi2 = GetFullLdi(templateDba, item.Key);
				TakeoverTranslations(fullLdi, fullLdi2);
				productiveDba.UpdateLanguageDependentInfo(fullLdi);
			}
		}
		templateDba.CloseDBConnection();
		productiveDba.CloseDBConnection();
	}

	/// <summary>
	/// Looks up the language info ID of the mounting type and reloads the full record. A null
	/// lookup is passed on as ID 0.
	/// </summary>
	private LanguageDependentInformation GetFullLdi(DBA dba, int mountingTypeId)
	{
		int id = dba.GetMountingTypeLanguageDependentInfo(mountingTypeId)?.ID ?? 0;
		return dba.GetLanguageDependentInformation(id);
	}

	/// <summary>
	/// Pairs each productive criterion with a template one, by DxID when DxID is positive and
	/// otherwise by its name in language 0. Unpaired criteria are left unchanged. Criteria paired
	/// by name also get a link from their node to the template's InformationTypeID 10 Information
	/// ID, and that ID is used as is in the productive database.
	/// </summary>
	private void SyncDesignCriteria(DBA productiveDba, DBA templateDba, NodeSubTypes dcType)
	{
		List<DesignCategory> searchCriteriaList = productiveDba.GetSearchCriteriaList(0, (int)dcType);
		List<DesignCategory> searchCriteriaList2 = templateDba.GetSearchCriteriaList(0, (int)dcType);
		foreach (DesignCategory productiveDc in searchCriteriaList)
		{
			DesignCategory designCategory = ((productiveDc.DxID <= 0) ? searchCriteriaList2.FirstOrDefault((DesignCategory x) => x.GetName(0) == productiveDc.GetName(0)) : searchCriteriaList2.FirstOrDefault((DesignCategory x) => x.DxID == productiveDc.DxID));
			if (designCategory != null)
			{
				LanguageDependentInformation nameLDI = productiveDc.GetNameLDI();
				LanguageDependentInformation nameLDI2 = designCategory.GetNameLDI();
				TakeoverTranslations(nameLDI, nameLDI2);
				productiveDba.UpdateLanguageDependentInfo(nameLDI, true);
				if (productiveDc.DxID <= 0)
				{
					Information information = designCategory.Infos.FirstOrDefault((Information x) => x.InformationTypeID == 10);
					if (information != null)
					{
						productiveDba.CreateLinkIfNotExists(productiveDc.ID, TableNames.Node, information.ID, TableNames.Information);
					}
				}
			}
		}
	}

	/// <summary>
	/// Replaces the productive Content and every language key present in the template. Languages
	/// that exist only in the productive dictionary are kept.
	/// </summary>
	private static void TakeoverTranslations(LanguageDependentInformation production, LanguageDependentInformation template)
	{
		production.Content = template.Content;
		foreach (KeyValuePair<int, string> translation in template.Translations)
		{
			int key = translation.Key;
			string value = translation.Value;
			production.Translations[key] = value;
		}
		production.SaveTranslations = true;
	}

	/// <summary>
	/// Reserves the next free LanguageDependentInfo ID and creates a DCShape node. It then builds a
	/// text record from the template rows of idWithinTemplateDatabase and saves it. Last, it links
	/// the node to that text, parent node 2 to the node, and the node to Information infoId. For
	/// example, template rows for languages 0 and 7 give Content plus one translation under key 7.
	/// </summary>
	private void AddNewDcShape(DBA productiveDba, DBA templateDba, int idWithinTemplateDatabase, int infoId)
	{
		int nextFreeID = productiveDba.GetNextFreeID("LanguageDependentInfo");
		int num = productiveDba.CreateNewNode(20, 23, "DCShape");
		LanguageDependentInformation languageDependentInformation = new LanguageDependentInformation();
		languageDependentInformation.ID = nextFreeID;
		languageDependentInformation.InformationTypeID = 10;
		languageDependentInformation.Translations = new Dictionary<int, string>();
		languageDependentInformation.SaveTranslations = true;
		// [DcId:] is filled by the DcId parameter added below.
		string sqlQuery = "SELECT LanguageID, Content FROM LanguageDependentInfo WHERE ID = [DcId:]";
		DBA dba = templateDba;
		string commandText = sqlQuery;
		OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> oleDatabaseCommandParameterCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
		oleDatabaseCommandParameterCollection.Add(new OleDatabaseCommandParameter("DcId", OleDbType.Integer, idWithinTemplateDatabase));
		using DataTable dataTable = dba.ExecuteDBQuery(commandText, oleDatabaseCommandParameterCollection);
		foreach (DataRow row in dataTable.Rows)
		{
			int num2 = Convert.ToInt32(row["LanguageID"]);
			string text = Convert.ToString(row["Content"]);
			// LanguageID 0 becomes the base Content. Any other language becomes a translation, and
			// a repeated LanguageID makes Dictionary.Add throw.
			if (num2 == 0)
			{
				languageDependentInformation.Content = text;
			}
			else
			{
				languageDependentInformation.Translations.Add(num2, text);
			}
		}
		productiveDba.SaveLanguageDependentInformation(languageDependentInformation);
		productiveDba.CreateLink(num, TableNames.Node, languageDependentInformation.ID, TableNames.LanguageDependentInfo);
		productiveDba.CreateLink(2, TableNames.Node, num, TableNames.Node);
		productiveDba.CreateLink(num, TableNames.Node, infoId, TableNames.Information);
	}

	/// <summary>
	/// Unlike most fixers here, this one is gated on PreviousDatabaseVersion being below 24, not on
	/// the DMS version string.
	/// </summary>
	public bool UpdateRequired()
	{
		return Helper.PreviousDatabaseVersion < 24;
	}
}
