/*
 * Saves, deletes and loads templates stored as nodes of type 21, together with their information
 * lists, language dependent information and sub-node links. Every call resolves the structure
 * repository from the Locator and passes it the caller's transaction flag, so this class only
 * orders the node and link operations. Listing runs one query for matching node IDs and then loads
 * each template in full.
 */
namespace Structure.Repositories
{
    using Dial.Data.OleDatabases;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;

    internal class TemplateRepository : DataRepository
    {
        public TemplateRepository(DBI dbi) : base(dbi)
        {

        }

        public int SaveTemplate(Structure.Template template, bool transaction)
        {
            var structureRepo = Locator.Resolve<Structure.Repositories.StructureRepository>();

            // An ID of -1 marks an unsaved template. A new node is created and its ID is written
            // back into the template before any information or links are saved, because they refer
            // to that ID.
            if (template.ID == -1)
            {
                if (template.NodeSubType == 0)
                    template.NodeSubType = 27;
                template.ID = structureRepo.CreateNewNode(21, template.NodeSubType, String.Empty, transaction);
                structureRepo.SaveInformationList(template, transaction);
                structureRepo.SaveLangDepInfoList(template, transaction);
                foreach (Node node in template.SubNodes)
                    structureRepo.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.Node, node.Id, StructureEnums.TableNames.Node);
                structureRepo.CreateLinkIfNotExists(3, StructureEnums.TableNames.Node, template.ID, StructureEnums.TableNames.Node);
            }
            else
            {
                // Updating replaces rather than merges. All info, language dependent and node
                // links are deleted first, and then the current lists and sub-node links are saved
                // again, so entries removed from the template do not linger.
                structureRepo.DeleteAllInfoLinks(template.ID, transaction);
                structureRepo.DeleteAllLangDepInfoLinks(template.ID, transaction);
                structureRepo.DeleteAllNodeLinks(template.ID, transaction);
                structureRepo.SaveInformationList(template, transaction);
                structureRepo.SaveLangDepInfoList(template, transaction);
                foreach (Node node in template.SubNodes)
                    structureRepo.CreateLinkIfNotExists(template.ID, StructureEnums.TableNames.Node, node.Id, StructureEnums.TableNames.Node);
            }

            return template.ID;
        }

        public void DeleteTemplate(int nodeID, bool transaction)
        {
            var structureRepo = Locator.Resolve<Structure.Repositories.StructureRepository>();

            structureRepo.DeleteAllInfoLinks(nodeID, transaction);
            structureRepo.DeleteAllLangDepInfoLinks(nodeID, transaction);
            structureRepo.DeleteAllNodeLinks(nodeID, transaction);
            // The links are removed before the node itself is deleted.
            structureRepo.DeleteNodeLinks(nodeID, transaction);
            structureRepo.DeleteNode(nodeID, transaction);
        }

        public Template GetTemplate(int nodeID, bool transaction)
        {
            var structureRepo = Locator.Resolve<Structure.Repositories.StructureRepository>();
            Template template = new Template();

            // For a node of any other type, the template is still returned, with its fields left
            // as a new Template sets them rather than null.
            if (structureRepo.GetNodeTypeId(nodeID, transaction) == 21)
            {
                template.ID = nodeID;
                template.NodeSubType = structureRepo.GetNodeSubTypeId(nodeID, transaction);
                template.Infos = structureRepo.GetInformationList(nodeID, transaction);
                template.LangDepInfos = structureRepo.GetLanguageDependentInformationList(nodeID, 0, transaction);
                template.SubNodes = structureRepo.GetSubNodes(nodeID, transaction);
            }

            return template;
        }

        public List<Template> GetTemplateList(int nodeSubType, bool transaction)
        {
            List<Template> templates = new List<Template>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 21));
            parameters.Add(new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, nodeSubType));
            using (DataTable temp = this.ExecuteDBQuery("SELECT Node.ID FROM Node\n" +
                                                       "            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:]", parameters, transaction))
            {
                foreach (DataRow row in temp.Rows)
                {
                    Int32 nodeID = Convert.ToInt32(row["ID"]);
                    // Each row triggers a full GetTemplate load, so one listing costs one query
                    // plus several lookups per template.
                    templates.Add(GetTemplate(nodeID, transaction));
                }

                return templates;
            }
        }
    }
}
