/*
 * Adds to the product database each template lamp type that the product lacks, comparing texts
 * case-insensitively. For every missing type it copies the template's language-dependent
 * information under a new product ID and creates a lamp type node. It links that node to the new
 * information and places it under the DcLampType node. All of this runs on connections held open
 * by the two DbaConnectionScope instances.
 */
using System;
using System.Linq;
using StructureEnums;

namespace Structure.FixTools
{
	internal class DcLampTypesFixer : IIssueFixer
	{
		private readonly string _pathToTemplateDatabase;

		public DcLampTypesFixer(string pathToTemplateDatabase)
		{
			this._pathToTemplateDatabase = pathToTemplateDatabase;
		}

	    public void FixIssue(string pathToDatabaseToUpdate)
	    {
	        using (var productDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
	        using (var templateDbaConnectionScope = new DbaConnectionScope(new DBA(this._pathToTemplateDatabase)))
	        {
	            DBA productDba = productDbaConnectionScope.Dba;
	            DBA templateDba = templateDbaConnectionScope.Dba;

	            var templateLampTypes = templateDba.GetLampTypeList(0);
	            var productLampTypes = productDba.GetLampTypeList(0);

	            // When the product already has every lamp type of the template, nothing is
	            // added.
	            if (templateLampTypes.All(t => productLampTypes.Any(x => x.Content.ToLower().Equals(t.Content.ToLower()))))
	            {
	                return;
	            }

	            foreach (var lampType in templateLampTypes)
	            {
	                // productLampTypes is not reloaded inside the loop, so every check compares
	                // against the product's lamp types as they were before this run.
	                if (!productLampTypes.Any(x => x.Content.ToLower().Equals(lampType.Content.ToLower())))
	                {
	                    // create new id
	                    int nextId = productDba.GetNextFreeID("LanguageDependentInfo");
	                    int oldId = lampType.ID;

	                    var info = templateDba.GetLanguageDependentInformation(oldId, 0);
	                    // The copy keeps the template's content but takes the product's next free
	                    // ID, so it does not reuse an ID already present in the product table.
	                    info.ID = nextId;
	                    info.SaveTranslations = true;

	                    productDba.SaveLanguageDependentInformation(info);

	                    // create a node
	                    var newNodeId = productDba.CreateNewNode(20,
	                        (int) CommonNodeSubTypes.LampType, "DCLampType");

	                    // link to lang dependant information
	                    productDba.CreateLink(newNodeId, TableNames.NODE, nextId, TableNames.LANG_DEPENDENT_INFO);

	                    // link to parent
	                    productDba.CreateLink((int) CommonDataTypeIds.DcLampType, TableNames.NODE, newNodeId,
	                        TableNames.NODE);
	                }
	            }
	        }
	    }

		public bool UpdateRequired()
		{
			return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
		}
	}
}
